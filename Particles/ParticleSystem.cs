/*
 * Groups emitters around a shared Position, which each emitter reads when it spawns. Update and
 * Draw pass through to every emitter in the order they were added. Stop stops each emitter and
 * subscribes removeEmitter to its OnStopped. Each emitter therefore leaves the list once its last
 * particle expires. The system then raises its own OnStopped on every Update while it is stopping
 * and has no emitters left.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System.Collections.Generic;


namespace Particles
{
    public class ParticleSystem
    {
        private LinkedList<ParticleEmitter> emitters = new LinkedList<ParticleEmitter>();

        /// <summary>
        /// Public field; changing it shifts where every emitter spawns new particles.
        /// </summary>
        public Vector2 Position;

        private bool stopping;
        public bool IsStopping { get { return stopping; } }
        public EventHandler OnStopped;

        public ParticleSystem( Vector2 position )
        {
            Position = position;
        }

        public ParticleEmitter AddEmitter( ParticleFactory factory )
        {
            return AddEmitter(factory, Vector2.Zero);
        }

        public ParticleEmitter AddEmitter( ParticleFactory factory, Vector2 offset )
        {
            ParticleEmitter emitter = new ParticleEmitter(this, factory, offset);
            emitters.AddLast(emitter);
            // One added after Stop stops at once, and goes like the others.
            if( stopping )
            {
                emitter.Stop();
                emitter.OnStopped += removeEmitter;
            }
            return emitter;
        }

        public virtual void Update( GameTime gameTime )
        {
            // Iterates a copy because emitter.Update can raise OnStopped, which runs
            // removeEmitter. Removing from the live list during foreach would throw
            // InvalidOperationException.
            foreach( ParticleEmitter emitter in new List<ParticleEmitter>(emitters) )
                emitter.Update(gameTime);

            if(IsStopping && emitters.Count == 0 && OnStopped != null)
                OnStopped(this, EventArgs.Empty);
        }

        public virtual void Draw( GameTime gameTime, SpriteBatch spriteBatch )
        {
            foreach( ParticleEmitter emitter in emitters )
                emitter.Draw(gameTime, spriteBatch);
        }

        public void Stop()
        {
            stopping = true;
            // Calling Stop again subscribes removeEmitter a second time; the later Remove finds
            // nothing and returns false.
            foreach( ParticleEmitter emitter in emitters )
            {
                emitter.Stop();
                emitter.OnStopped += removeEmitter;
            }
        }

        private void removeEmitter( object emitter, EventArgs e )
        {
            // The sender is the emitter itself, since ParticleEmitter raises OnStopped with this.
            emitters.Remove((ParticleEmitter)emitter);
        }
    }
}
