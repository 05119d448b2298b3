/*
 * Turns a point and a set of Euler angles about a rotation centre by RotationAngle degrees, around
 * the Y, X or Z axis as AngleMode is 0, 1 or anything else. CalcCenterAndRotation takes two 0/1
 * masks from GetSigns and a 3×3 matrix from GetMtks, both chosen by the same AngleMode. It moves
 * the point relative to the centre, multiplies it by the matrix rows and moves it back, then
 * advances and wraps the angle on the rotation axis. Neither helper keeps state.
 */
using LorviZa.Model;
using UnityEngine;

namespace LorviZa.View3D
{
    public static class CalcTranform
    {
        /// <summary>
        /// Returns the rotated point at index 0 and the new angles at index 1. Example with mode 0,
        /// angle 90, centre (1,0,1) and point (2,5,1): removing centre X and Z gives (1,5,0), the
        /// Y-axis rows turn it to about (0,5,-1), and adding the centre back gives about (1,5,0).
        /// </summary>
        public static IIAVector3[] CalcCenterAndRotation(CenteredRotationObject centerRotation,IIAVector3 startPoint, IIAVector3 startAng)
        {
            IIAVector3 resultPoint = new IIAVector3();
            IIAVector3 resultAng = new IIAVector3();

            IIAVector3[] signs = GetSigns(centerRotation);
            IIAVector3[] mtks = GetMtks(centerRotation);
            // signs[0] keeps the centre components across the rotation axis (X and Z for mode 0),
            // so the point is turned about the rotation centre, not about the origin.
            resultPoint.X = startPoint.X - centerRotation.RotationCenter.X*signs[0].X;
            resultPoint.Y = startPoint.Y - centerRotation.RotationCenter.Y * signs[0].Y;
            resultPoint.Z = startPoint.Z - centerRotation.RotationCenter.Z * signs[0].Z;
            IIAVector3 temp = new IIAVector3();
            temp.X = resultPoint.X * mtks[0].X + resultPoint.Y * mtks[0].Y + resultPoint.Z * mtks[0].Z;
            temp.Y = resultPoint.X * mtks[1].X + resultPoint.Y * mtks[1].Y + resultPoint.Z * mtks[1].Z;
            temp.Z = resultPoint.X * mtks[2].X + resultPoint.Y * mtks[2].Y + resultPoint.Z * mtks[2].Z;
            resultPoint.X = temp.X+ centerRotation.RotationCenter.X * signs[0].X;
            resultPoint.Y = temp.Y + centerRotation.RotationCenter.Y * signs[0].Y;
            resultPoint.Z = temp.Z + centerRotation.RotationCenter.Z * signs[0].Z;
            // signs[1] is 1 only on the matrix's axis (Y for mode 0, X for mode 1, Z otherwise),
            // so only that angle component gains RotationAngle.
            resultAng.X = startAng.X + centerRotation.RotationAngle * signs[1].X;
            resultAng.Y = startAng.Y + centerRotation.RotationAngle * signs[1].Y;
            resultAng.Z = startAng.Z + centerRotation.RotationAngle * signs[1].Z;
            // C# % keeps the sign of the dividend, and values over 180 then drop by 360: 200
            // becomes -160, 180 stays, and -270 stays, so results lie in (-360, 180].
            resultAng.X = resultAng.X % 360;
            resultAng.Y = resultAng.Y % 360;
            resultAng.Z = resultAng.Z%360;
            resultAng.X = resultAng.X > 180 ? resultAng.X - 360 : resultAng.X;
            resultAng.Y = resultAng.Y > 180 ? resultAng.Y - 360 : resultAng.Y;
            resultAng.Z = resultAng.Z > 180 ? resultAng.Z - 360 : resultAng.Z;
            return new IIAVector3[2] { resultPoint, resultAng };
        }

        /// <summary>
        /// The first mask marks the two axes across the rotation axis and the second marks the
        /// rotation axis itself, so each pair adds up to (1,1,1).
        /// </summary>
        static IIAVector3[] GetSigns(CenteredRotationObject centerRotation)
        {
            IIAVector3 signAng = new IIAVector3();
            IIAVector3 signPoint = new IIAVector3();
            if (centerRotation.AngleMode == 0)
            {
                signAng.X = 1;
                signAng.Y = 0;
                signAng.Z = 1;

                signPoint.X = 0;
                signPoint.Y = 1;
                signPoint.Z = 0;
            }
            else if (centerRotation.AngleMode == 1) //由于unity转向z轴方向，所以数学原点在x轴东边
            {
                signAng.X = 0;
                signAng.Y = 1;
                signAng.Z = 1;

                signPoint.X = 1;
                signPoint.Y = 0;
                signPoint.Z = 0;
            }
            else
            {
                signAng.X = 1;
                signAng.Y = 1;
                signAng.Z = 0;

                signPoint.X = 0;
                signPoint.Y = 0;
                signPoint.Z = 1;
            }
            return new IIAVector3[2] { signAng, signPoint };

        }

        /// <summary>
        /// Rows of the standard right-handed rotation matrix about Y, X or Z by RotationAngle
        /// degrees. The caller dots each row with the point, so the row order matters.
        /// </summary>
        static IIAVector3[] GetMtks(CenteredRotationObject centerRotation)
        {
            IIAVector3 firstRow = new IIAVector3();
            IIAVector3 secondRow = new IIAVector3();
            IIAVector3 ThirdRow = new IIAVector3();
            var valCos = Mathf.Cos(centerRotation.RotationAngle * Mathf.Deg2Rad);
            var valSin = Mathf.Sin(centerRotation.RotationAngle * Mathf.Deg2Rad);
            if (centerRotation.AngleMode == 0)
            {
                firstRow.X = valCos;
                firstRow.Y = 0;
                firstRow.Z = valSin;

                secondRow.X = 0;
                secondRow.Y = 1;
                secondRow.Z = 0;

                ThirdRow.X = -valSin;
                ThirdRow.Y = 0;
                ThirdRow.Z = valCos;
            }
            else if (centerRotation.AngleMode == 1)//由于unity转向z轴方向，所以数学原点在x轴东边
            {
                firstRow.X = 1;
                firstRow.Y = 0;
                firstRow.Z = 0;

                secondRow.X = 0;
                secondRow.Y = valCos;
                secondRow.Z = -valSin;

                ThirdRow.X = 0;
                ThirdRow.Y = valSin;
                ThirdRow.Z = valCos;
            }
            else
            {
                firstRow.X = valCos;
                firstRow.Y = -valSin;
                firstRow.Z = 0;

                secondRow.X = valSin;
                secondRow.Y = valCos;
                secondRow.Z = 0;

                ThirdRow.X = 0;
                ThirdRow.Y = 0;
                ThirdRow.Z = 1;
            }
            return new IIAVector3[3] { firstRow, secondRow, ThirdRow };

        }


    }
}
