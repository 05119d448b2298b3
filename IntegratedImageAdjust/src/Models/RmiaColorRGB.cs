/*
 * Holds four color channel integers exposed as R1, G1, B1 and A1; despite deriving from
 * ObservableObject, the setters raise no notification and no range is checked.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.Models;

/// <summary>
/// M-65:IInformation  M-67:RGBFrame存在検出使用のModel
/// </summary>
public class RmiaColorRGB : ObservableObject
{
    private int R;
    public int R1
    {
        get => R;
        set { R = value; }
    }

    private int G;
    public int G1
    {
        get => G;
        set { G = value; }
    }

    private int B;
    public int B1
    {
        get => B;
        set { B = value; }
    }

    private int A;
    public int A1
    {
        get => A;
        set { A = value; }
    }
}
