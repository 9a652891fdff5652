/*
 * Builds a quadratic Bezier curve from three control points, such as the bend at a Switch, and
 * works out its arc length once in the constructor. Callers address the curve by a distance along
 * it, from 0 to Length. PositionOnCurve and RotationOnCurve turn that distance into the parameter
 * t by dividing by the cached length, so 0 gives p0 and Length gives p2.
 */
using System;
using Microsoft.Xna.Framework;
using AppManager.Helpers;

namespace TrainRush
{
    internal class BezierCurve
    {
        public const float TrainCurveRadius = 40;

        private double length;
        public double Length
        {
            get { return length; }
        }

        private Vector2 p0;
        private Vector2 p1;
        private Vector2 p2;

        public BezierCurve(Vector2 p0, Vector2 p1, Vector2 p2)
        {
            this.p0 = p0;
            this.p1 = p1;
            this.p2 = p2;

            calculateLength();
        }

        /// <summary>
        /// p0 is r units before the switch point on the In rail, p1 is the switch point on the In
        /// rail, and p2 is r units past the switch point on the Out rail. Setting inversed swaps
        /// the two rails, so the curve runs from Out to In.
        /// </summary>
        public static BezierCurve FromSwitch(Switch s, float r, bool inversed = false)
        {
            Vector2 p0, p1, p2;

            if (!inversed)
            {
                p0 = (s.In.PositionOnRail(s.InRailPosition - r));
                p1 = (s.In.PositionOnRail(s.InRailPosition));
                p2 = (s.Out.PositionOnRail(s.OutRailPosition + r));

                return new BezierCurve(p0, p1, p2);
            }
            else
            {
                p0 = (s.Out.PositionOnRail(s.OutRailPosition - r));
                p1 = (s.Out.PositionOnRail(s.OutRailPosition));
                p2 = (s.In.PositionOnRail(s.InRailPosition + r));

                return new BezierCurve(p0, p1, p2);
            }
        }

        public Vector2 PositionOnCurve(double pos)
        {
            float t = (float)(pos / length);

            return (1 - t) * ((1 - t) * p0 + t * p1) + t * ((1 - t) * p1 + t * p2);
        }

        public float RotationOnCurve(double pos)
        {
            float t = (float)(pos / length);

            Vector2 a = (1 - t) * p0 + t * p1;
            Vector2 b = (1 - t) * p1 + t * p2;

            // a and b are the two de Casteljau interpolations at t, and the line from a to b is
            // the tangent there, so Atan2 gives the heading in radians.
            return (float)Math.Atan2((b - a).Y, (b - a).X);
        }

        private void calculateLength()
        {
            Vector2 a = p0 - 2 * p1 + p2;
            Vector2 b = 2 * p1 - 2 * p0;
            float A = 4 * ((a.X * a.X) + (a.Y * a.Y));
            float B = 4 * (a.X * b.X + a.Y * b.Y);
            float C = (b.X * b.X + b.Y * b.Y);

            double Sabc = 2 * Math.Sqrt(A + B + C);
            double A_2 = Math.Sqrt(A);
            double A_32 = 2 * A * A_2;
            double C_2 = 2 * Math.Sqrt(C);
            double BA = B / A_2;

            // Closed-form integral from t = 0 to 1 of the speed sqrt(A t² + B t + C). A, B and C
            // are the coefficients of the squared length of the derivative 2a t + b.
            length = ((A_32 * Sabc) + (A_2 * B * (Sabc - C_2)) + (((4 * C * A) - (B * B)) * Math.Log((2 * A_2 + BA + Sabc) / (BA + C_2)))) / (4 * A_32);
        }

        public void DebugDraw()
        {
            GraphicsHelper.DrawLine(p0, p1, 1, Color.LightGreen);
            GraphicsHelper.DrawLine(p1, p2, 1, Color.LightGreen);

            for (int i = 0; i < 10; i++)
            {
                // Samples the curve at tenths of Length and joins the samples with straight
                // segments.
                GraphicsHelper.DrawLine(PositionOnCurve(length * i * 0.1), PositionOnCurve(length * (i + 1) * 0.1), 1, Color.LightBlue);
            }
        }
    }
}
