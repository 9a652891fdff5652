using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AppManager;
using AppManager.Helpers;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TrainRush.Tests
{
    /// <summary>
    /// The real game, made once under Xvfb on a thread of its own (MonoGame keeps GL on the thread
    /// that first used it) and driven frame by frame through InputManager, as AppManagerGame does.
    /// settings.ini goes to a folder of the tests' own; the highscore server is looked for through
    /// http_proxy at ProxyPort.
    /// </summary>
    class GameHost : TrainGame
    {
        public static readonly int ProxyPort = freePort();
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static GameHost game;
        private static TimeSpan total;

        static GameHost()
        {
            string folder = Path.Combine(Path.GetTempPath(), "trainrush-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ProxyPort);
            new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
        }

        public static ScreenManager Screens { get { return game.ScreenManager; } }

        public static List<Screen> Stack { get { return Private<List<Screen>>(Screens, "screens"); } }

        /// <summary>
        /// The screen that gets the input: overlays stay above the others.
        /// </summary>
        public static Screen Top { get { return Stack.OfType<Overlay>().LastOrDefault() ?? Stack.Last(); } }

        /// <summary>
        /// Runs the action on the game's thread, making the game first if there is none.
        /// </summary>
        public static void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        if (game == null)
                        {
                            game = new GameHost();
                            game.RunOneFrame();
                        }
                        action();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                error.Throw();
        }

        public static void Frame(KeyboardState keys, MouseState mouse, double milliseconds = 16)
        {
            total += TimeSpan.FromMilliseconds(milliseconds);
            GameTime time = new GameTime(total, TimeSpan.FromMilliseconds(milliseconds));
            InputManager.Update(keys, mouse);
            game.ScreenManager.Update(time);
            game.Draw(time);
        }

        public static void Frame()
        {
            Frame(new KeyboardState(), new MouseState());
        }

        public static void Press(params Keys[] keys)
        {
            Frame();
            Frame(new KeyboardState(keys), new MouseState());
            Frame();
        }

        /// <summary>
        /// Picks the index-th item of the top menu with the arrow keys and Enter.
        /// </summary>
        public static void Choose(int index)
        {
            // Moving the mouse where no item is clears the selection.
            Frame(new KeyboardState(), Mouse(1, 1));
            Frame(new KeyboardState(), Mouse(2, 2));
            for (int i = 0; i <= index; i++)
                Press(Keys.Down);
            Press(Keys.Enter);
        }

        public static MouseState Mouse(Vector2 at, bool pressed = false)
        {
            return Mouse(at.X, at.Y, pressed);
        }

        public static MouseState Mouse(float x, float y, bool pressed = false)
        {
            ButtonState up = ButtonState.Released;
            return new MouseState((int)x, (int)y, 0, pressed ? ButtonState.Pressed : up, up, up, up, up);
        }

        /// <summary>
        /// Back to the title screen alone, with no message up.
        /// </summary>
        public static void Reset()
        {
            while (MessageScreen.Visible)
            {
                Frame();
                Frame(new KeyboardState(Keys.Space), new MouseState());
            }
            foreach (Screen screen in Stack.ToArray())
            {
                if (screen is GameScreen)
                    ((GameScreen)screen).Exit();
                else if (!(screen is TitleScreen))
                    screen.Remove();
            }
            Frame();
        }

        public static T Private<T>(object owner, string field)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
                if (info != null)
                    return (T)info.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        public static bool WaitFor(Func<bool> condition, double seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        private static int freePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
