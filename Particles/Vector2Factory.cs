/*
 * Builds random 2D vectors from polar values, a direction in radians and a length, each spread by
 * its own RandomMode before conversion through cosine and sine. By default the direction is
 * uniform over the full circle and the length is 0, so the factory yields zero vectors until
 * AverageLength is set.
 */
using Microsoft.Xna.Framework;

namespace Particles
{
    public class Vector2Factory
    {
        public double AverageDirection = 0.0;
        public double DirectionDeviation = 2*MathHelper.Pi;

        public RandomMode DirectionRandomMode = RandomMode.UNIFORM;

        public float AverageLength = 0.0f;
        public float LengthDeviation = 0.0f;

        /// <summary>
        /// Has no initializer, so it takes the enum default UNIFORM, its first member.
        /// </summary>
        public RandomMode LengthRandomMode;

        public Vector2Factory()
        {
        }

        public Vector2 Create()
        {
            double dir = AverageDirection;
            float length = AverageLength;

            switch( DirectionRandomMode )
            {
                case RandomMode.UNIFORM:
                {
                    // The default deviation of 2π gives AverageDirection ± π, so any direction is
                    // possible.
                    dir = AverageDirection + GlobalRandom.NextDouble(-DirectionDeviation*0.5, DirectionDeviation*0.5);
                    break;
                }
                case RandomMode.NORMAL:
                {
                    dir = GlobalRandom.NormalDouble(AverageDirection, DirectionDeviation);
                    break;
                }
            }

            switch( LengthRandomMode )
            {
                case RandomMode.UNIFORM:
                {
                    length = AverageLength + (float)GlobalRandom.NextDouble(-LengthDeviation*0.5, LengthDeviation*0.5);
                    break;
                }
                case RandomMode.NORMAL:
                {
                    // A negative length flips the vector to point opposite dir.
                    length = (float)GlobalRandom.NormalDouble(AverageLength, LengthDeviation);
                    break;
                }
            }

            // Direction 0 with length 2 gives (2, 0); direction π/2 gives about (0, 2).
            return length * new Vector2((float)System.Math.Cos(dir), (float)System.Math.Sin(dir));
        }
    }
}
