/*
 * Extension helpers that snap doubles and WPF points onto a grid of whole numbers or half steps;
 * the Point overload of ToHalfRound applies the double rule to each coordinate independently.
 */
using LorviZa.Controller;
using System.Windows;
using System;

namespace LorviZa.Utilities
{
    public static class CommonFun
    {
        public static Point ToHalfInteger(this Point point)
        {
            // Snaps to the centre of the cell: (2.7, -1.2) becomes (2.5, -1.5).
            return new Point(Math.Floor(point.X) + 0.5, Math.Floor(point.Y) + 0.5);
        }
        public static Point ToInteger(this Point point)
        {
            return point;
        }
        public static Point ToRoundInteger(this Point point)
        {
            return point;
        }

        public static double ToHalfInteger(this double number)
        {
            // Gives the centre of the unit cell, so 3.9 becomes 3.5 and -0.2 becomes -0.5.
            return Math.Floor(number) + 0.5;
        }
        public static double ToInteger(this double number)
        {
            // Math.Floor moves toward negative infinity, so -1.2 gives -2, not -1.
            return Math.Floor(number);
        }
        public static double ToRoundInteger(this double number)
        {
            return number;
        }

        /// <summary>
        /// Works in tenths: 2.34 gives 23.4 % 5 = 3.4, then Math.Round(2.0) = 2; 2.04 gives 20.4 %
        /// 5 = 0.4 (&lt; 1), so (20.4 - 0.4) / 10 = 2. Negative inputs give a negative remainder,
        /// which always takes the first branch.
        /// </summary>
        public static double ToHalfRound(this double number)
        {
            var tenths = number * 10;
            
            var zs = tenths % 5;
            // Removing the remainder leaves a multiple of 0.5, which only the second branch
            // rounds: 2.77 gives 27.7 % 5 = 2.7, then 2.5, then 3, while 2.57 (remainder 0.7)
            // stays 2.5.
            if (zs < 1)
                return (tenths - zs) / 10;
            else
                return Math.Round(((tenths - zs) / 10), 0, MidpointRounding.AwayFromZero);
        }
        public static Point ToHalfRound(this Point point)
        {
            return new Point(point.X.ToHalfRound(), point.Y.ToHalfRound());
        }
        public enum MouseMoveMode
        {
            Left,
            Right
        }
    }
}
