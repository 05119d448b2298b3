/*
 * Tells a normal area, value 0, from a wide one, value 1.
 */
namespace LorviZa.Model
{
    public enum AreaTypes
    {
        Normal = 0,
        Wide = 1
    }
}
