/*
 * Tests whether two rectangles overlap when either may be turned, using the separating axis test.
 * The constructor works out the four corners once. Intersects projects both sets of corners onto
 * edge directions and reports overlap only when no direction leaves a gap between them.
 */
using Microsoft.Xna.Framework;

namespace AppManager.Helpers
{
    /// <summary>
    /// A rectangle turned by a rotation in radians about its centre.
    /// </summary>
    public class RotatedRectangle
    {
        private Vector2[] corners = new Vector2[4];

        public RotatedRectangle(Rectangle rectangle, float rotation)
        {
            Vector2 centre = new Vector2(rectangle.X + rectangle.Width * 0.5f, rectangle.Y + rectangle.Height * 0.5f);
            Vector2 half = new Vector2(rectangle.Width * 0.5f, rectangle.Height * 0.5f);
            Matrix turn = Matrix.CreateRotationZ(rotation);

            // Corners go round in order, top-left, top-right, bottom-right, then bottom-left
            // before turning, so each pair of neighbouring corners shares an edge.
            corners[0] = centre + Vector2.Transform(new Vector2(-half.X, -half.Y), turn);
            corners[1] = centre + Vector2.Transform(new Vector2(half.X, -half.Y), turn);
            corners[2] = centre + Vector2.Transform(new Vector2(half.X, half.Y), turn);
            corners[3] = centre + Vector2.Transform(new Vector2(-half.X, half.Y), turn);
        }

        /// <summary>
        /// Separating axes: the two overlap unless an edge direction of either one parts them.
        /// </summary>
        public bool Intersects(RotatedRectangle other)
        {
            return !hasSeparatingAxis(this, other) && !hasSeparatingAxis(other, this);
        }

        private static bool hasSeparatingAxis(RotatedRectangle a, RotatedRectangle b)
        {
            // Two edges per rectangle are enough, because the other two are parallel to them and
            // give the same axes.
            for (int i = 0; i < 2; i++)
            {
                Vector2 axis = a.corners[i + 1] - a.corners[i];
                float minA, maxA, minB, maxB;
                project(a, axis, out minA, out maxA);
                project(b, axis, out minB, out maxB);
                // A strict gap is needed to separate them, so rectangles whose edges only touch
                // count as overlapping.
                if (maxA < minB || maxB < minA)
                    return true;
            }
            return false;
        }

        private static void project(RotatedRectangle rectangle, Vector2 axis, out float min, out float max)
        {
            // The axis is not normalised. This scales every projection by the same factor, so it
            // does not change whether the ranges overlap.
            min = max = Vector2.Dot(rectangle.corners[0], axis);
            for (int i = 1; i < 4; i++)
            {
                float p = Vector2.Dot(rectangle.corners[i], axis);
                min = MathHelper.Min(min, p);
                max = MathHelper.Max(max, p);
            }
        }
    }
}
