/*
 * Names three user colour-adjustment slots; USER1 is 0 here.
 */
namespace GarvoLio
{
    public enum ColorUserAdjustmentDataMode
    {
        USER1 = 0,
        USER2 = 1,
        USER3 = 2
    }
}
