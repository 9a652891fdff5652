/*
 * Sets up one faint light gray emitter for a locomotive's smoke; it has no Update of its own, and
 * the locomotive moves it by setting Position each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Particles;

namespace TrainRush.Particles
{
    class Steam : ParticleSystem
    {
        public Steam(Vector2 position, Texture2D particle) : base(position)
        {
            ParticleFactory factory = new ParticleFactory();
            {
                factory.Texture = particle;
                factory.AverageLifeSpan = 1500;
                factory.LifeSpanDeviation = 250;

                factory.Colors = new Color[] { Color.LightGray };

                factory.InitialOpacity = 0.1f;
                // Only a starting scale is set, unlike the explosion smoke, which also sets a
                // final scale.
                factory.InitialScale = 0.4f;

                factory.VelocityFactory = new Vector2Factory()
                {
                    AverageLength = 0.02f,
                    LengthDeviation = 0.015f
                };
            };

            AddEmitter(factory);
        }
    }
}
