/*
 * Plays a fire burst that turns into smoke: during the first second one emitter sprays yellow and
 * orange particles while Update keeps lowering the stored factory's lifespan, deviation and speed,
 * and after that it stops the emitter and adds one gray smoke emitter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Particles;

namespace TrainRush.Particles
{
    class RalvetecKaboom : ParticleSystem
    {
        double lifetime;
        private ParticleEmitter explosion;
        /// <summary>
        /// Kept as a field, unlike the smoke factory, so Update can change its values every frame.
        /// </summary>
        private ParticleFactory factory;
        private Texture2D particle;

        public RalvetecKaboom(Vector2 position, Texture2D particle)
            : base(position)
        {
            this.particle = particle;

            factory = new ParticleFactory();
            {
                factory.Texture = this.particle;
                factory.AverageLifeSpan = 1400;
                factory.LifeSpanDeviation = 600;

                factory.Colors = new Color[] { Color.LightYellow, Color.Yellow, Color.Orange, Color.DarkOrange };

                factory.VelocityFactory = new Vector2Factory()
                    {
                        AverageLength = 0.03f,
                        LengthDeviation = 0.01f
                    };

                factory.InitialScale = 0.8f;
                factory.FinalScale = 1.5f;

                factory.InitialOpacity = 0.5f;
            };

            explosion = AddEmitter(factory);
        }

        public override void Update(GameTime gameTime)
        {
            lifetime += gameTime.ElapsedGameTime.TotalMilliseconds;
            // These reductions run on every update, with no stop or floor; after one second the
            // average lifespan has dropped from 1400 to 700, the deviation from 600 to 300, and
            // the speed from 0.03 to 0.02.
            factory.AverageLifeSpan -= (0.7) * gameTime.ElapsedGameTime.TotalMilliseconds;
            factory.LifeSpanDeviation -= (0.3) * gameTime.ElapsedGameTime.TotalMilliseconds;
            factory.VelocityFactory.AverageLength -= 0.01f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            // Clearing explosion afterwards keeps the smoke emitter from being added twice.
            if (explosion != null && lifetime > 1000)
            {
                explosion.Stop();

                // This local factory hides the field, so the smoke settings stay fixed while the
                // field keeps shrinking.
                ParticleFactory factory = new ParticleFactory();
                {
                    factory.Texture = particle;
                    factory.AverageLifeSpan = 3000;
                    factory.LifeSpanDeviation = 1000;
                    
                    factory.Colors = new Color[] { Color.LightGray, Color.Gray };

                    factory.InitialOpacity = 0.04f;

                    factory.InitialScale = 0.6f;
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
