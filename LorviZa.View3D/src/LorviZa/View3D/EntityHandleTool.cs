/*
 * Names the handle tools passed to IView.OnMouseHandle and mapped from RuntimeTool; None is zero.
 */
namespace LorviZa.View3D
{
    public enum EntityHandleTool
    {
        None = 0,
        GeneralMove,
        GeneraRotate,
        GeneraScale,
        StructureSize,
        StructureSizeXY,
        GeneraRect,
        ContentsOutLineRect,
        Cube,
        Cylinder,
    }
}
