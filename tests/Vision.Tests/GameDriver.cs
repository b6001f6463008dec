using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Vision.Tests
{
    /// <summary>
    /// Runs a real game of either program a frame (1/60 s) at a time, on the one thread that
    /// owns the graphics device, and hands its top screen the input a user would give. Each
    /// program's game is made once and set back on its first screens for every test.
    /// </summary>
    class GameDriver
    {
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        private static readonly MethodInfo UpdateMethod = typeof(Microsoft.Xna.Framework.Game).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo DrawMethod = typeof(Microsoft.Xna.Framework.Game).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance);

        private static readonly Dictionary<Type, GameDriver> Drivers = new Dictionary<Type, GameDriver>();

        private TimeSpan mTotalTime;

        static GameDriver()
        {
            // Statistics go to a folder of the test run's own.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Directory.CreateTempSubdirectory("vision-tests").FullName, "share"));

            new Thread(() =>
            {
                foreach (Action action in Work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs a test's body on the game thread.
        /// </summary>
        public static void Run(Action body)
        {
            ExceptionDispatchInfo error = null;

            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            error?.Throw();
        }

        private GameDriver(Microsoft.Xna.Framework.Game game)
        {
            Game = game;
            Game.RunOneFrame();
            MakeContextCurrent();
            ScreenManager = Game.Components.Single(component => component.GetType().Name == "ScreenManager");
        }

        /// <summary>
        /// The program's game on its first screens, as its start leaves it.
        /// </summary>
        public static GameDriver Start<TGame>(Func<TGame> create, params object[] firstScreens) where TGame : Microsoft.Xna.Framework.Game
        {
            GameDriver driver;

            if (!Drivers.TryGetValue(typeof(TGame), out driver))
            {
                driver = Drivers[typeof(TGame)] = new GameDriver(create());
            }
            else
            {
                driver.MakeContextCurrent();

                foreach (object screen in driver.Screens)
                {
                    driver.ScreenManager.RemoveScreen((dynamic)screen);
                }

                foreach (object screen in firstScreens)
                {
                    driver.ScreenManager.AddScreen((dynamic)screen, null);
                }
            }

            return driver;
        }

        public Microsoft.Xna.Framework.Game Game { get; private set; }

        public dynamic ScreenManager { get; private set; }

        public object[] Screens
        {
            get { return ScreenManager.GetScreens(); }
        }

        /// <summary>
        /// Each game draws through its own OpenGL context, which must be the current one; the
        /// tests run several games on one thread.
        /// </summary>
        private void MakeContextCurrent()
        {
            Assembly monoGame = typeof(GraphicsDevice).Assembly;
            object context = typeof(GraphicsDevice).GetProperty("Context", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.GraphicsDevice);
            object window = Activator.CreateInstance(monoGame.GetType("MonoGame.OpenGL.WindowInfo"), Game.Window.Handle);

            context.GetType().GetMethod("MakeCurrent").Invoke(context, new[] { window });
        }

        public void Step(int frames = 1)
        {
            MakeContextCurrent();

            for (int i = 0; i < frames; i++)
            {
                TimeSpan elapsed = TimeSpan.FromSeconds(1 / 60.0);
                GameTime gameTime = new GameTime(mTotalTime += elapsed, elapsed);

                UpdateMethod.Invoke(Game, new object[] { gameTime });
                DrawMethod.Invoke(Game, new object[] { gameTime });
                Game.GraphicsDevice.Present();
            }
        }

        /// <summary>
        /// The colour of one pixel of a frame that is drawn and not yet presented.
        /// </summary>
        public Color PixelAt(int x, int y)
        {
            Color[] pixel = new Color[1];
            MakeContextCurrent();
            DrawMethod.Invoke(Game, new object[] { new GameTime(mTotalTime, TimeSpan.Zero) });
            Game.GraphicsDevice.GetBackBufferData(new Rectangle(x, y, 1, 1), pixel, 0, 1);
            return pixel[0];
        }

        public void StepUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Step();
            }
        }

        public void Seconds(double seconds)
        {
            Step((int)Math.Round(seconds * 60));
        }

        /// <summary>
        /// Steps until a screen of the type has the focus and has come on, or has had the focus
        /// for a second and a half (the instructions never finish coming on).
        /// </summary>
        public T WaitFor<T>(int maxFrames = 600)
        {
            int framesOnTop = 0;

            for (int i = 0; i < maxFrames; i++)
            {
                object screen = Top();
                framesOnTop = screen is T ? framesOnTop + 1 : 0;

                if (screen is T && (((dynamic)screen).ScreenState.ToString() == "Active" || framesOnTop > 90))
                {
                    return (T)screen;
                }

                Step();
            }

            throw new TimeoutException(String.Format("No {0}; the screens are {1}", typeof(T).Name,
                String.Join(", ", Screens.Select(screen => screen.GetType().Name))));
        }

        /// <summary>
        /// The topmost screen that is on or coming on, the one that gets the input.
        /// </summary>
        public object Top()
        {
            return Screens.LastOrDefault(screen =>
            {
                string state = ((dynamic)screen).ScreenState.ToString();
                return state == "TransitionOn" || state == "Active";
            });
        }

        public string[] MenuTexts()
        {
            dynamic menu = Top();
            return Enumerable.Range(0, (int)menu.MenuItems.Count).Select(i => (string)menu.MenuItems[i].Text).ToArray();
        }

        /// <summary>
        /// A finger lifted from the middle of the top menu's item with this text.
        /// </summary>
        public void Tap(string text)
        {
            int index = Array.IndexOf(MenuTexts(), text);
            Assert(index >= 0, text + " is not on " + Top().GetType().Name);

            Rectangle bounds = ((dynamic)Top()).GetMenuItemBounds(index);
            Touch(TouchLocationState.Released, bounds.Center.ToVector2());
        }

        public void Touch(TouchLocationState state, Vector2 position)
        {
            dynamic input = NewInput();
            input.TouchState = new TouchCollection(new[] { new TouchLocation(1, state, position) });
            ((dynamic)Top()).HandleInput(input);
            Step();
        }

        /// <summary>
        /// A finger pressed anywhere on a level and lifted again.
        /// </summary>
        public void Flip()
        {
            Touch(TouchLocationState.Pressed, new Vector2(240, 400));
            ((dynamic)Top()).HandleInput((dynamic)NewInput());
        }

        /// <summary>
        /// Back on the phone: Escape pressed on the keyboard.
        /// </summary>
        public void Back()
        {
            dynamic input = NewInput();
            for (int i = 0; i < 4; i++)
            {
                input.CurrentKeyboardStates[i] = new KeyboardState(Keys.Escape);
            }

            ((dynamic)Top()).HandleInput(input);
            Step();
        }

        /// <summary>
        /// Plays the level as a user would: a tap whenever an obstacle lies just ahead on the
        /// player's path, until the condition holds.
        /// </summary>
        public void Play(dynamic level, Func<bool> until, int maxFrames = 60 * 60)
        {
            for (int i = 0; i < maxFrames && !until(); i++)
            {
                if (level.Player.IsAlive && level.Player.IsOnSurface && IsObstacleAhead(level))
                {
                    Flip();
                }

                Step();
            }
        }

        /// <summary>
        /// Tiles are 50 pixels square on the 480x800 screen.
        /// </summary>
        private static bool IsObstacleAhead(dynamic level)
        {
            Rectangle bounds = level.Player.GetPlayerBounds();
            string direction = level.ScrollDirection.ToString();

            for (int distance = 0; distance <= 150; distance += 10)
            {
                Rectangle ahead = bounds;
                ahead.Offset(direction == "Right" ? distance : direction == "Left" ? -distance : 0,
                    direction == "Down" ? distance : direction == "Up" ? -distance : 0);

                for (int y = ahead.Top / 50; y <= (ahead.Bottom - 1) / 50; y++)
                {
                    for (int x = ahead.Left / 50; x <= (ahead.Right - 1) / 50; x++)
                    {
                        if (level.GetTileCollision(x, y).ToString() == "Obstacle")
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A private field of one of the programs' objects.
        /// </summary>
        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        private object NewInput()
        {
            Type inputType = ScreenManager.GetType().Assembly.GetType("Vision_Android.InputState");
            return Activator.CreateInstance(inputType, true);
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }
    }
}
