/*
 * Pairs an integer cursor index with a 2D position, as a plain data holder with no behaviour.
 */
using UnityEngine;

internal class CursorPos
{
    public int CursorIndex;
    public Vector2 CursorPosition;
}
