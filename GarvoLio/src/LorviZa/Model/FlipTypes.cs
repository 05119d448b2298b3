/*
 * FlipXY's value 3 equals FlipX (1) | FlipY (2) as numbers.
 */
using System;
namespace LorviZa.Model
{
    [Serializable]
    public enum FlipTypes
    {
        NoFlip = 0,
        FlipX = 1,
        FlipY = 2,
        FlipXY = 3
    };
}
