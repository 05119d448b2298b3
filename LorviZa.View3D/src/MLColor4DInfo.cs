/// <summary>
/// Four float channels r, g, b and a, declared in that order.
/// </summary>
public struct MLColor4DInfo
{
    public float r, g, b, a;
}
