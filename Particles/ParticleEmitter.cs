/*
 * Spawns particles from a factory at the owning system's position plus an offset, keeps them in a
 * linked list in creation order, and removes them as they expire. Update first spawns one particle
 * for every 5 ms of elapsed time, then culls particles that would expire within this frame, then
 * updates the survivors. Stop ends spawning only. Once stopping and empty, the emitter raises
 * OnStopped, which ParticleSystem uses to drop it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    public class ParticleEmitter
    {
        private ParticleSystem particleSystem;
        private ParticleFactory factory;
        private Vector2 offset;
        private LinkedList<Particle> particles = new LinkedList<Particle>();

        /// <summary>
        /// Starts at 0, so the first Update always spawns at least one particle.
        /// </summary>
        private double timeUntilNextSpawn;

        private bool stopping;
        public bool IsStopping { get { return stopping; } }
        public EventHandler OnStopped;

        /// <summary>
        /// Read at spawn time, so moving the system moves where new particles appear but not the
        /// existing ones.
        /// </summary>
        private Vector2 position { get { return particleSystem.Position + offset; } }

        public ParticleEmitter( ParticleSystem system, ParticleFactory factory )
            : this( system, factory, Vector2.Zero )
        {
        }

        public ParticleEmitter( ParticleSystem system, ParticleFactory factory, Vector2 offset )
        {
            this.particleSystem = system;
            this.factory = factory;
            this.offset = offset;
        }

        public void Update( GameTime gameTime )
        {
            timeUntilNextSpawn -= gameTime.ElapsedGameTime.TotalMilliseconds;
            // Leftover time carries over. From 0 with a 16 ms frame the value is -16; four spawns
            // bring it to 4, which is then owed to the next frame.
            while(timeUntilNextSpawn <= 0.0 && !IsStopping)
            {
                addParticle();
                timeUntilNextSpawn += 5;
            }

            // A particle whose remaining life is shorter than this frame's elapsed time is dropped
            // before it is updated. Lifespans are random, so the list is not sorted by expiry, and
            // the loop below checks the rest.
            while(particles.First != null && particles.First.Value.RemainingLifeTime < gameTime.ElapsedGameTime.TotalMilliseconds)
                particles.RemoveFirst();

            // Raised on every Update while this holds, not only once.
            if(IsStopping && particles.Count == 0 && OnStopped != null)
                OnStopped(this, EventArgs.Empty);
            if( particles.Count == 0 )
                return;
            // The head is updated on its own because the loop below looks ahead through node.Next,
            // which lets it unlink the next node without losing its place.
            LinkedListNode<Particle> node = particles.First;
            node.Value.Update(gameTime);
            while(node.Next != null)
            {
                if( node.Next.Value.RemainingLifeTime < gameTime.ElapsedGameTime.TotalMilliseconds )
                {
                    particles.Remove(node.Next);
                    // node.Next is now the following particle, checked on the next pass.
                    continue;
                }
                node.Next.Value.Update(gameTime);
                node = node.Next;
            }
        }

        public void Draw( GameTime gameTime, SpriteBatch spriteBatch )
        {
            foreach( Particle particle in particles )
                particle.Draw(gameTime, spriteBatch);
        }

        public void Stop()
        {
            stopping = true;
        }

        private void addParticle()
        {
            particles.AddLast(factory.Create(position));
        }
    }
}
