/*
 * ParticleFactory holds public settings and builds each particle at the given position. Velocity
 * and acceleration come from two Vector2Factory instances, and the lifespan comes from a
 * randomised draw. GlobalRandom supplies every random number through one shared System.Random.
 * RandomMode selects how a deviation is read: UNIFORM treats it as the full width of an interval
 * centred on the average, and NORMAL treats it as a standard deviation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    public class ParticleFactory
    {
        public Texture2D Texture = null;

        /// <summary>
        /// In milliseconds, since Particle subtracts elapsed milliseconds from it.
        /// </summary>
        public double AverageLifeSpan = 0.0;
        public double LifeSpanDeviation = 0.0;

        public RandomMode LifeSpanRandomMode = RandomMode.UNIFORM;

        public Vector2Factory VelocityFactory = new Vector2Factory();
        public Vector2Factory AccelerationFactory = new Vector2Factory();

        public float InitialOpacity = 0.1f;
        public float InitialScale = 1.0f;
        public float FinalScale = 1.0f;
        /// <summary>
        /// The array is passed by reference to every particle created, so later changes to its
        /// elements show in live particles.
        /// </summary>
        public Color[] Colors = null; // gradient

        public ParticleFactory()
        {
        }

        public Particle Create( Vector2 position )
        {
            return new Particle(
                position,
                VelocityFactory.Create(),
                AccelerationFactory.Create(),
                Texture,
                randomLifeSpan(),
                Colors,
                InitialOpacity,
                InitialScale,
                FinalScale
                );
        }

        protected double randomisedProperty( double average, double deviation, RandomMode mode )
        {
            switch( mode )
            {
                case RandomMode.UNIFORM:
                {
                    // Average 1000 with deviation 200 gives a value in [900, 1100).
                    return GlobalRandom.NextDouble(average - deviation*0.5, average + deviation*0.5);
                }
                case RandomMode.NORMAL:
                {
                    // The result is unbounded and can fall below zero when the deviation is large
                    // relative to the average.
                    return GlobalRandom.NormalDouble(average, deviation);
                }
                // Any other RandomMode value gives the average unchanged.
                default:
                    return average;
            }
        }
        /// <summary>
        /// Computes in double and narrows the result.
        /// </summary>
        protected float randomisedProperty( float average, float deviation, RandomMode mode )
        { return (float)randomisedProperty((double)average, (double)deviation, mode); }

        protected double randomLifeSpan()
        {
            return randomisedProperty(AverageLifeSpan, LifeSpanDeviation, LifeSpanRandomMode);
        }
    }

    public static class GlobalRandom
    {
        private static System.Random random = new System.Random();
        public static System.Random Random { get { return random; } }

        public static int Next( int max )
        {
            return random.Next(max);
        }

        public static int Next( int min, int max )
        {
            // min is inclusive and max exclusive.
            return random.Next(min, max);
        }

        public static double NextDouble()
        {
            return random.NextDouble();
        }

        public static double NextDouble( double min, double max )
        {
            // Maps [0, 1) onto [min, max); for example, 0.5 with 900 and 1100 gives 1000.
            return NextDouble() * (max - min) + min;
        }

        public static double NormalDouble()
        {
            var v = NextDouble();
            var u = NextDouble();
            // Box–Muller transform: two uniform draws give one normally distributed value with
            // mean 0 and standard deviation 1.
            return System.Math.Sqrt(-2.0 * System.Math.Log(v))*System.Math.Cos(2.0 * System.Math.PI * u);
        }

        public static double NormalDouble( double mean, double deviation )
        {
            return mean + deviation * NormalDouble();
        }
    }

    public enum RandomMode { UNIFORM, NORMAL }
}
