/// <summary>
/// Three float components x, y and z, in declaration order.
/// </summary>
public struct MLVec3DInfo
{
    public float x, y, z;
}
