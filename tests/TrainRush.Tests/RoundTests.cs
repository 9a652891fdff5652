/*
 * Plays single rounds built straight from LevelFactory, not through the menus. Round steps the
 * environment with its own clock and feeds InputManager the mouse for each step, so tests can
 * click and drag trains. Its spawn delays are raised so that trains after the first come only when
 * a test pulses, and the tests then follow one or two trains at a time. Most tests run inside
 * GameHost.Run on the game's thread. The end-message test instead plays through the real screens
 * and finishes with GameHost.Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AppManager;
using AppManager.Helpers;
using Xunit;

namespace TrainRush.Tests
{
    /// <summary>
    /// A round as the level select builds it, played through InputManager. Trains come when the test
    /// pulses the round's spawn controller, so that a test deals with one or two at a time.
    /// </summary>
    class Round
    {
        public TrainGameEnvironment Environment;
        public SpawnController Spawner;
        /// <summary>
        /// Simulated time for this round alone, separate from GameHost's frame clock.
        /// </summary>
        private TimeSpan total;

        public Round(int rails, LevelFactory.GameMode mode)
        {
            // Set here so every round sees the same drag setting, whatever an earlier test left in
            // Settings.
            Settings.Get.GoOnDrag = true;
            // The level id passed is rails - 3, matching the level select, where three tracks is
            // level 0.
            Environment = LevelFactory.Create(rails, rails - 3, mode);
            Spawner = Environment.GetWorldObject<SpawnController>("spawnController");
            // A delay this large never runs out within a test, so apart from the first train,
            // which the round brings itself, trains come only from Pulse.
            Spawner.MinDelay = Spawner.MaxDelay = 1e6;
        }

        public IEnumerable<Locomotive> Locos { get { return Environment.Parts.OfType<Locomotive>(); } }

        public IEnumerable<TrainFactory> Factories
        {
            // Both private factory lists, left side then right, read fresh on each call.
            get { return GameHost.Private<List<TrainFactory>>(Environment, "leftFactories").Concat(GameHost.Private<List<TrainFactory>>(Environment, "rightFactories")); }
        }

        /// <summary>
        /// Input is updated before the environment, so this step's update already sees the given
        /// mouse.
        /// </summary>
        public void Step(MouseState mouse, double milliseconds = 20)
        {
            total += TimeSpan.FromMilliseconds(milliseconds);
            InputManager.Update(new KeyboardState(), mouse);
            // Total and elapsed time advance together, so the environment's clock matches the sum
            // of all steps.
            Environment.Update(new GameTime(total, TimeSpan.FromMilliseconds(milliseconds)));
        }

        public void Step(double milliseconds = 20)
        {
            // Parks the mouse at the corner with no button down.
            Step(GameHost.Mouse(0, 0), milliseconds);
        }

        public bool RunUntil(Func<bool> condition, double seconds, double milliseconds = 20)
        {
            // Steps until the condition holds or the simulated seconds are used up; for example,
            // 10 seconds at 20 ms is at most 500 steps.
            for (double t = 0; t < seconds * 1000 && !condition(); t += milliseconds)
                Step(milliseconds);
            // Checked once more, so a condition met on the final step still counts as success.
            return condition();
        }

        /// <summary>
        /// Pulses until a factory counts down: one where a train has just left ignores the pulse.
        /// </summary>
        public void Pulse()
        {
            do
            {
                // The spawner's handler is called directly, with the spawner as sender, as a timer
                // tick would call it.
                Spawner.Pulse(Spawner, EventArgs.Empty);
                Step();
            }
            while (!Factories.Any(f => f.IsSpawning));
        }

        /// <summary>
        /// Runs until a locomotive that was not there shows up on a track.
        /// </summary>
        public Locomotive NextLoco()
        {
            // Except compares references, so only locomotive objects that did not exist before
            // this call count as new.
            List<Locomotive> before = Locos.ToList();
            Assert.True(RunUntil(() => Locos.Except(before).Any(), 10));
            return Locos.Except(before).First();
        }

        /// <summary>
        /// Hover, press and release at one point over three steps, so InputManager sees a full
        /// click.
        /// </summary>
        public void Click(Vector2 at)
        {
            Step(GameHost.Mouse(at));
            Step(GameHost.Mouse(at, true));
            Step(GameHost.Mouse(at));
        }

        /// <summary>
        /// A press at the start, a move while held, and a release at the end, one step each.
        /// </summary>
        public void Drag(Vector2 from, Vector2 to)
        {
            Step(GameHost.Mouse(from));
            Step(GameHost.Mouse(from, true));
            Step(GameHost.Mouse(to, true));
            Step(GameHost.Mouse(to));
        }

        public static bool Exits(Locomotive loco)
        {
            // A train heading right leaves by its rail's End node and one heading left by its
            // Start node; the train is on course when that node is its destination.
            return (loco.LeftToRight ? loco.Rail.End : loco.Rail.Start) == loco.Destination;
        }

        /// <summary>
        /// Runs the train out of the round and gives how many parts it had.
        /// </summary>
        public int RunOut(Locomotive loco)
        {
            // Parts leave one by one, so every part seen on any step is gathered into the set, and
            // each part is counted once.
            HashSet<TrainPart> parts = new HashSet<TrainPart>();
            Assert.True(RunUntil(() =>
            {
                parts.UnionWith(Environment.Parts.Where(p => p.Loco == loco));
                // Done only when no part of the train remains in the round, with up to 20
                // simulated seconds allowed.
                return !Environment.Parts.Any(p => p.Loco == loco);
            }, 20));
            return parts.Count;
        }
    }

    public class RoundTests
    {
        [Fact]
        public void TrainsScoreAtTheirDestinationAndCostAtAWrongEnd()
        {
            GameHost.Run(() =>
            {
                // On one track a train's exit is always its destination.
                Round round = new Round(1, LevelFactory.GameMode.NORMAL);
                Locomotive loco = round.NextLoco();
                Assert.True(Round.Exits(loco));
                // Each part that arrives adds BaseScore, so the score equals parts times
                // BaseScore.
                Assert.Equal(round.RunOut(loco) * TrainPart.BaseScore, round.Environment.Score);

                // On two tracks most trains head for a wrong end; one that does costs its parts.
                round = new Round(2, LevelFactory.GameMode.NORMAL);
                // A starting score of 1000 leaves room for the loss below to show.
                round.Environment.IncreaseScore(1000);
                // Trains are tried one at a time, at most 20, until one heads for a wrong end.
                for (int tries = 0; ; tries++)
                {
                    Assert.True(tries < 20);
                    // The round's own first pulse brings the first train.
                    if (tries > 0)
                        round.Pulse();
                    loco = round.NextLoco();
                    int score = round.Environment.Score;
                    bool right = Round.Exits(loco);
                    int parts = round.RunOut(loco);
                    if (!right)
                    {
                        // The wrong end takes off BaseScore for each part of the train.
                        Assert.Equal(score - parts * TrainPart.BaseScore, round.Environment.Score);
                        break;
                    }
                }

                // Survival counts trains.
                round = new Round(1, LevelFactory.GameMode.SURVIVAL);
                round.RunOut(round.NextLoco());
                // In survival the one train that left adds exactly 1, however many parts it had.
                Assert.Equal(1, round.Environment.Score);
            });
        }

        [Fact]
        public void DraggingATrainToTheNextTrackLaysARailItsWagonsTakeToo()
        {
            GameHost.Run(() =>
            {
                Round round = new Round(3, LevelFactory.GameMode.NORMAL);
                Locomotive loco = round.NextLoco();
                // Two and a half seconds lets at least one wagon come out behind the locomotive.
                round.RunUntil(() => false, 2.5);
                List<TrainPart> train = round.Environment.Parts.Where(p => p.Loco == loco).ToList();
                Assert.True(train.Count >= 2);

                Rail from = loco.Rail;
                // The target track lies 70 below or 70 above the current one, depending on which
                // side of Y 270 the current track starts.
                float nextY = from.StartPosition.Y + (from.StartPosition.Y < 270 ? 70 : -70);
                // The drop point is 150 ahead in the direction of travel.
                int ahead = loco.LeftToRight ? 150 : -150;
                round.Drag(loco.Position, new Vector2(loco.Position.X + ahead, nextY));
                // The rail just laid is looked up by the counter's last value; doing this before
                // any further step finds it while it still exists.
                string key = "temprail" + (TemporaryRail.Counter - 1);
                TemporaryRail laid = round.Environment.GetWorldObject<TemporaryRail>(key);

                // Done once every part of the train, not only the locomotive, has moved onto the
                // permanent track at the new height.
                Assert.True(round.RunUntil(() => train.All(p => p.Rail is PermanentRail && p.Rail.StartPosition.Y == nextY), 10));
                Assert.Equal(nextY, loco.Position.Y, 1);
                // Once the train has crossed, the laid rail is no longer among the world objects,
                // though it was found right after the drag.
                Assert.Throws<KeyNotFoundException>(() => round.Environment.GetWorldObject<TemporaryRail>(key));
                Assert.NotNull(laid);
            });
        }

        [Fact]
        public void ClickingATrainHaltsItAndAgainStartsIt()
        {
            GameHost.Run(() =>
            {
                Round round = new Round(1, LevelFactory.GameMode.NORMAL);
                Locomotive loco = round.NextLoco();
                round.RunUntil(() => false, 1);
                // Hovering a step before the click checks the hit test on its own.
                round.Step(GameHost.Mouse(loco.Position));
                Assert.True(loco.IsHoveredOn);

                round.Click(loco.Position);
                // One second lets the train come to rest before its position is taken.
                round.RunUntil(() => false, 1);
                float halted = loco.RailPosition;
                round.RunUntil(() => false, 1);
                // Over another second it moves less than half a unit.
                Assert.Equal(halted, loco.RailPosition, 0.5);

                round.Click(loco.Position);
                round.RunUntil(() => false, 1);
                // A second click sets it going again, more than 20 units within a second.
                Assert.True(Math.Abs(loco.RailPosition - halted) > 20);
            });
        }

        [Fact]
        public void TrainsMeetingEndTheRoundAndAClearTimeUpCompletesIt()
        {
            GameHost.Run(() =>
            {
                // Reset first, because the crash below brings up a message that would stay over
                // later tests.
                GameHost.Reset();
                Round round = new Round(2, LevelFactory.GameMode.NORMAL);
                round.Step();
                // Pulse would stop after one factory counts down; here pulses go on until two
                // factories count down, so two trains come.
                while (round.Factories.Count(f => f.IsSpawning) < 2)
                    round.Spawner.Pulse(round.Spawner, EventArgs.Empty);
                Assert.True(round.RunUntil(() => round.Locos.Count() == 2, 10));
                round.RunUntil(() => false, 0.5);
                Locomotive a = round.Locos.First(), b = round.Locos.Last();

                // Trains on one track head for each other. Otherwise: halt b, let a get ahead of it,
                // halt a and lay b a rail into it.
                if (a.Rail != b.Rail)
                {
                    round.Click(b.Position);
                    float direction = b.LeftToRight ? 1 : -1;
                    // The gap is measured along b's direction of travel and must fall between 150
                    // and 400 before a is halted.
                    Assert.True(round.RunUntil(() => (a.Position.X - b.Position.X) * direction is > 150 and < 400, 10));
                    round.Click(a.Position);
                    round.RunUntil(() => false, 0.5);
                    // b's rail ends 20 past a's position, on a's track, so b runs into a, which is
                    // standing still.
                    round.Drag(b.Position, new Vector2(a.Position.X + direction * 20, a.Position.Y));
                }
                // A collision must end the round in the KABOOM state within 15 seconds.
                Assert.True(round.RunUntil(() => round.Environment.State == TrainGameEnvironment.GameState.KABOOM, 15));
                Assert.True(MessageScreen.Visible);
                GameHost.Reset();

                round = new Round(1, LevelFactory.GameMode.NORMAL);
                // Left alone on one track, the round should run out its time and end in YAY. Steps
                // of 100 ms, up to 160 seconds, keep this short.
                Assert.True(round.RunUntil(() => round.Environment.State == TrainGameEnvironment.GameState.YAY, 160, 100));
                // A round completed this way has its time at zero and no trains left.
                Assert.Equal(TimeSpan.Zero, round.Environment.Time);
                Assert.Empty(round.Environment.Parts);
                Assert.True(MessageScreen.Visible);
                GameHost.Reset();
            });
        }

        [Fact]
        public void WhenTheEndMessageGoesARoundWithAScoreAsksForANameAndOneWithoutLeaves()
        {
            GameHost.Run(() =>
            {
                Settings.Get.ShowTutorial = false;
                Settings.Get.OnlineScores = false;
                foreach (int score in new[] { 30, 0 })
                {
                    GameHost.Reset();
                    // Play Game, then Easy
                    GameHost.Choose(0);
                    GameHost.Choose(1);
                    GameScreen game = Assert.IsType<GameScreen>(GameHost.Top);
                    TrainGameEnvironment environment = GameHost.Private<TrainGameEnvironment>(game, "environment");
                    // Frames of 100 ms until the first train shows, at most 100 of them.
                    for (int frame = 0; !environment.Parts.Any(); frame++)
                    {
                        Assert.True(frame < 100);
                        GameHost.Frame(new KeyboardState(), new MouseState(), 100);
                    }
                    // Ended as a crash ends it; the crash itself is the test above.
                    environment.IncreaseScore(score);
                    environment.GoGameOver(environment.Parts.First());
                    // One long frame lets the end run its course; the round's screen is still what
                    // receives input.
                    GameHost.Frame(new KeyboardState(), new MouseState(), 1100);
                    Assert.Same(game, GameHost.Top);

                    // Escape closes the message and does not also pause the round.
                    GameHost.Press(Keys.Escape);
                    // With a score of 30 the name entry opens over the kept round. With 0 the
                    // round goes and the level select shows.
                    if (score > 0)
                    {
                        Assert.IsType<EnterHighScoreScreen>(GameHost.Top);
                        Assert.Contains(game, GameHost.Stack);
                    }
                    else
                    {
                        Assert.IsType<LevelSelectScreen>(GameHost.Top);
                        Assert.DoesNotContain(game, GameHost.Stack);
                    }
                }
                GameHost.Reset();
            });
        }

        [Fact]
        public void RoundRules()
        {
            // Rectangles overlap or not once turned.
            RotatedRectangle bar = new RotatedRectangle(new Rectangle(0, 0, 100, 10), MathHelper.PiOver4);
            Assert.True(bar.Intersects(new RotatedRectangle(new Rectangle(75, 30, 10, 10), 0)));
            Assert.False(bar.Intersects(new RotatedRectangle(new Rectangle(85, 0, 10, 10), 0)));
            // Tested from both sides, so the check does not depend on which rectangle calls it.
            Assert.False(new RotatedRectangle(new Rectangle(85, 0, 10, 10), 0).Intersects(bar));

            GameHost.Run(() =>
            {
                // The combo rises after 4 hits, then after twice as many; a miss resets it.
                TrainGameEnvironment environment = LevelFactory.Create(2, 0, LevelFactory.GameMode.NORMAL);
                int[] combos = Enumerable.Range(0, 12).Select(i => { environment.AddComboHit(); return environment.Combo; }).ToArray();
                // The 4th hit raises the combo to 2, and the 12th, eight hits later, raises it to
                // 3.
                Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 2, 2, 2, 2, 2, 3 }, combos);
                environment.ResetCombo();
                Assert.Equal(1, environment.Combo);

                // A switch from a track onto a sloped rail: the curve runs from r before the switch
                // to r along the new rail, and its length is that of the path.
                PermanentRail top = environment.GetWorldObject<PermanentRail>("rail235");
                PermanentRail bottom = environment.GetWorldObject<PermanentRail>("rail305");
                // A temporary rail from 200 along the top track to 300 along the bottom one.
                TemporaryRail slope = new TemporaryRail(environment, "slope", new RailNode(top, 200), new RailNode(bottom, 300));
                BezierCurve curve = BezierCurve.FromSwitch(new Switch(top, slope, 200, 0), 40);
                // The curve starts r = 40 before the switch at 200, so at X 160 on the top track,
                // whose Y is 235.
                Assert.Equal(new Vector2(160, 235), curve.PositionOnCurve(0));
                Vector2 end = curve.PositionOnCurve(curve.Length);
                Assert.Equal(slope.PositionOnRail(40).X, end.X, 2);
                Assert.Equal(slope.PositionOnRail(40).Y, end.Y, 2);
                double path = 0;
                // The path is summed as 1000 straight chords; it must match Length to within 0.1.
                for (int i = 0; i < 1000; i++)
                    path += (curve.PositionOnCurve(curve.Length * (i + 1) / 1000) - curve.PositionOnCurve(curve.Length * i / 1000)).Length();
                Assert.Equal(path, curve.Length, 1);
            });
        }
    }
}
