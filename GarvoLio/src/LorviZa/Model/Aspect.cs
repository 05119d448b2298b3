/*
 * Holds a pair of integers, X and Y, both starting at 0, with no checks and no link between them.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class Aspect
    {
        int _x = 0;
        public int X
        {
            get { return _x; }
            set { _x = value; }
        }

        int _y = 0;
        public int Y
        {
            get { return _y; }
            set { _y = value; }
        }
    }
}
