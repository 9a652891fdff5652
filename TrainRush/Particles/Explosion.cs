/*
 * Plays a two-phase explosion: for the first half second one emitter throws yellow and orange
 * particles, then Update stops it and adds a single gray smoke emitter whose particles grow and
 * live longer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Particles;

namespace TrainRush.Particles
{
    class Explosion : ParticleSystem
    {
        /// <summary>
        /// Milliseconds since creation, summed from the elapsed game time in each Update.
        /// </summary>
        double lifetime;
        private ParticleEmitter explosion;
        private Texture2D particle;

        public Explosion(Vector2 position, Texture2D particle)
            : base(position)
        {
            this.particle = particle;

            ParticleFactory factory = new ParticleFactory();
            {
                factory.Texture = this.particle;
                factory.AverageLifeSpan = 2000;
                factory.LifeSpanDeviation = 1000;

                factory.Colors = new Color[] { Color.LightYellow, Color.Yellow, Color.Orange, Color.DarkOrange };

                factory.VelocityFactory = new Vector2Factory()
                {
                    AverageLength = 0.025f,
                    LengthDeviation = 0.015f
                };

                factory.InitialOpacity = 0.5f;
            };

            explosion = AddEmitter(factory);
        }

        public override void Update(GameTime gameTime)
        {
            lifetime += gameTime.ElapsedGameTime.TotalMilliseconds;
            
            // Setting explosion to null afterwards makes this switch run only once; at 60 frames a
            // second it fires on the frame where lifetime first passes 500, around the 31st.
            if (explosion != null && lifetime > 500)
            {
                explosion.Stop();

                ParticleFactory factory = new ParticleFactory();
                {
                    factory.Texture = particle;
                    factory.AverageLifeSpan = 3000;
                    factory.LifeSpanDeviation = 1000;
                    
                    factory.Colors = new Color[] { Color.LightGray, Color.Gray };

                    factory.InitialOpacity = 0.04f;

                    factory.InitialScale = 0.6f;
                    // The smoke starts almost transparent and grows from 0.6 to 2.5 times its size
                    // over its life.
                    factory.FinalScale = 2.5f;

                    factory.VelocityFactory = new Vector2Factory()
                    {
                        AverageLength = 0.025f,
                        LengthDeviation = 0.012f
                    };
                };

                AddEmitter(factory);

                explosion = null;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
        }
    }
}
