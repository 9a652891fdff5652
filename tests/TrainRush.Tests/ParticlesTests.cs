/*
 * Drives particles without the game host. A system with one emitter is stepped by fixed frame
 * times, and its private particle list is read back to follow births, ageing, removal and the stop
 * events. A probe subclass exposes a particle's colour as it moves along a three-colour gradient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Particles;
using Xunit;

namespace TrainRush.Tests
{
    public class ParticlesTests
    {
        /// <summary>
        /// Only the elapsed time is set; total time stays zero in every step.
        /// </summary>
        private static GameTime step(double milliseconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));
        }

        private static List<double> lifeTimes(ParticleEmitter emitter)
        {
            // Reads the emitter's private linked list, in list order, giving each particle's
            // remaining life in milliseconds.
            return GameHost.Private<LinkedList<Particle>>(emitter, "particles").Select(p => p.RemainingLifeTime).ToList();
        }

        [Fact]
        public void EmitterSpawnsAgesAndDropsParticlesThenStops()
        {
            ParticleSystem system = new ParticleSystem(Vector2.Zero);
            // The exact lifetimes asserted below show that this factory gives each particle
            // exactly its average of 100 ms.
            ParticleFactory factory = new ParticleFactory { AverageLifeSpan = 100 };
            ParticleEmitter emitter = system.AddEmitter(factory);
            int emitterStopped = 0, systemStopped = 0;
            emitter.OnStopped += (o, e) => emitterStopped++;
            system.OnStopped += (o, e) => systemStopped++;

            // One particle every 5 ms, the first at once; each ages by the frame it was born in.
            system.Update(step(20));
            // Five particles born in the first 20 ms frame each lose that frame's 20 ms: 100 - 20
            // = 80.
            Assert.Equal(new double[] { 80, 80, 80, 80, 80 }, lifeTimes(emitter));
            system.Update(step(20));
            Assert.Equal(9, lifeTimes(emitter).Count);
            // The first five have aged again to 60, and the four born in this frame stand at 80,
            // giving 9 in all.
            Assert.Equal(new double[] { 60, 80 }, lifeTimes(emitter).Distinct());

            // Particles that die out of order go, and the ones behind them still age.
            factory.AverageLifeSpan = 30;
            // The four born in this frame get 30 and age to 10, while the older particles reach 40
            // and 60.
            system.Update(step(20));
            factory.AverageLifeSpan = 100;
            system.Update(step(20));
            // After the next 20 ms step the 30 ms batch is at -10 and goes, though it sat between
            // older and newer particles. The rest stand at 20, 40 and a new 80, so 5 + 4 + 4
            // remain.
            Assert.Equal(new double[] { 20, 40, 80 }, lifeTimes(emitter).Distinct());
            Assert.Equal(5 + 4 + 4, lifeTimes(emitter).Count);

            // After Stop nothing new comes; the last particle's end stops the emitter, then the system.
            system.Stop();
            int count = lifeTimes(emitter).Count;
            system.Update(step(20));
            // The first batch ages from 20 to exactly 0 here and is still counted.
            Assert.Equal(count, lifeTimes(emitter).Count);
            system.Update(step(20));
            // One step later those five, now below zero, are removed, yet the system has not
            // stopped because particles remain.
            Assert.Equal(count - 5, lifeTimes(emitter).Count);
            Assert.Equal(0, systemStopped);
            // Ten more steps of 20 ms outlast the 40 and 80 ms that the remaining batches had
            // left.
            for (int i = 0; i < 10; i++)
                system.Update(step(20));
            Assert.Empty(lifeTimes(emitter));
            // The emitter reports its stop exactly once; the system is only required to have
            // reported at least once.
            Assert.Equal(1, emitterStopped);
            Assert.True(systemStopped > 0);
        }

        /// <summary>
        /// Gives a 100 ms particle with no motion, so that its protected colour can be read as it
        /// ages.
        /// </summary>
        private class Probe : Particle
        {
            public Probe(Color[] colors)
                : base(Vector2.Zero, Vector2.Zero, Vector2.Zero, null, 100, colors)
            {
            }

            public Color Colour { get { return color; } }
        }

        [Fact]
        public void ColourBlendsAlongTheGradient()
        {
            Color grey = Color.Lerp(Color.Black, Color.White, 0.5f);
            Probe particle = new Probe(new[] { Color.Black, Color.White, Color.Black });
            // A quarter of 100 ms through the black, white, black gradient is halfway along its
            // first segment, so black and white blend to grey.
            particle.Update(step(25));
            Assert.Equal(grey, particle.Colour);
            // At 75 ms the particle is halfway along the second segment, from white back to black,
            // so it is grey again.
            particle.Update(step(50));
            Assert.Equal(grey, particle.Colour);
            // At 100 ms the end of the gradient is reached, giving black.
            particle.Update(step(25));
            Assert.Equal(Color.Black, particle.Colour);

            // A factory's gradient left unset draws nothing.
            Assert.Equal(Color.Transparent, new Probe(null).Colour);
        }
    }
}
