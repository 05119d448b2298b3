// Geometry mode index sent with SetGeometoryMode (valueIdx): 0 is no correction, as the
// auto zoom/shift page sends it ("補正無しに移行"); saved slots are 3 + slot index.
namespace LorviZa.Views.Pages.Projector
{
    public enum GEOMETORY_MODE
    {
        DISABLE = 0,
    }
}
