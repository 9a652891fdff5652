/*
 * Wraps a particle system as a world object, so the environment updates and draws it at a draw
 * priority chosen by the caller. It has no texture of its own and passes Update and Draw straight
 * to the particles.
 */
using AppManager.Environment;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Particles;

namespace TrainRush
{
    class ParticleWorldObject : DrawableWorldObject<TrainGameEnvironment>
    {
        public override int DrawPriority { get { return drawPriority; } }

        private ParticleSystem particles;
        private int drawPriority;

        public ParticleWorldObject(TrainGameEnvironment environment, ParticleSystem particles, int drawPriority) : base(environment, null)
        {
            this.particles = particles;
            this.drawPriority = drawPriority;
        }

        public override void Update(GameTime gameTime)
        {
            particles.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            particles.Draw(gameTime, spriteBatch);
        }
    }
}
