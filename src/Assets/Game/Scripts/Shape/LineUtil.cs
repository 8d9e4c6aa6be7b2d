/*
 * Tests whether two 2D segments intersect. It first rejects pairs whose x, then y, extents do not
 * overlap, and then solves the two lines' parameters with cross products. Touching endpoints count
 * as intersecting, while parallel or collinear segments always return false.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Shape
{
    public class LineUtil
    {
        public LineUtil()
        {
        }

        // Returns true if line segment 'p1p2' 
        // and 'p3p4' intersect. 
        public static bool LineIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            // Bx is taken as p3 minus p4, the reverse of Ax, and the later formulas rely on that
            // sign.
            var Ax = p2.x - p1.x;
            var Bx = p3.x - p4.x;

            // X bound box test
            float upper_x1, lower_x1, upper_y1, lower_y1;
            if (Ax < 0)
            {
                lower_x1 = p2.x;
                upper_x1 = p1.x;
            }
            else
            {
                upper_x1 = p2.x;
                lower_x1 = p1.x;
            }

            // With Bx > 0, p4.x is the lower x bound of the second segment and p3.x the upper; the
            // test fails when either range lies entirely past the other.
            if (Bx > 0)
            {
                if (upper_x1 < p4.x || p3.x < lower_x1)
                {
                    return false;
                }
            }
            else if (upper_x1 < p3.x || p4.x < lower_x1)
            {
                return false;
            }

            var Ay = p2.y - p1.y;
            var By = p3.y - p4.y;

            // Y bound box test
            if (Ay < 0)
            {
                lower_y1 = p2.y;
                upper_y1 = p1.y;
            }
            else
            {
                upper_y1 = p2.y;
                lower_y1 = p1.y;
            }

            if (By > 0)
            {
                if (upper_y1 < p4.y || p3.y < lower_y1)
                {
                    return false;
                }
            }
            else if (upper_y1 < p3.y || p4.y < lower_y1)
            {
                return false;
            }

            var Cx = p1.x - p3.x;
            var Cy = p1.y - p3.y;
            // pDEnominator is the first segment's parameter scaled by ADenominator, the cross
            // product of both directions; it must lie between 0 and ADenominator.
            var pDEnominator = By * Cx - Bx * Cy;
            var ADenominator = Ay * Bx - Ax * By;

            // Worked example: p1 (0,0), p2 (2,2), p3 (0,2), p4 (2,0) gives ADenominator -8 and
            // pDEnominator -4, which lies in [-8, 0], so the parameter is 0.5.
            if (ADenominator > 0)
            {
                if (pDEnominator < 0 || pDEnominator > ADenominator)
                {
                    return false;
                }
            }
            else if (pDEnominator > 0 || pDEnominator < ADenominator)
            {
                return false;
            }

            // Same range check for the second segment; in the example pCDenominator is also -4,
            // giving the crossing at (1,1).
            var pCDenominator = Ax * Cy - Ay * Cx;

            if (ADenominator > 0)
            {
                if (pCDenominator < 0 || pCDenominator > ADenominator)
                {
                    return false;
                }
            }
            else if (pCDenominator > 0 || pCDenominator < ADenominator)
            {
                return false;
            }

            // A zero denominator means parallel directions, so such segments are reported as not
            // intersecting even after the range checks pass.
            return ADenominator != 0;
        }

        private static bool same_sign(float a, float b)
        {
            return a * b >= 0;
        }
    }
}
