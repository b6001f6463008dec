using System;
using Android.App;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vision_Android;

namespace Vision_Android_Lite
{
    /// <summary>
    /// The Lite game: a 480x800 portrait screen with the screen manager, starting on the main
    /// menu, hosted by the phone's activity.
    /// </summary>
    class Game : Microsoft.Xna.Framework.Game
    {
        private GraphicsDeviceManager mGraphics;
        private ScreenManager mScreenManager;

        /// <summary>
        /// The phone activity that hosts the game.
        /// </summary>
        public static Activity Activity { get; set; }

        /// <summary>
        /// Set while a level is paused; the gameplay screen shows the pause menu.
        /// </summary>
        public static bool IsPaused { get; set; }

        public static bool IsOnGameplayScreen { get; set; }

        public Game()
        {
            mGraphics = new GraphicsDeviceManager(this);
            mGraphics.PreferredBackBufferWidth = 480;
            mGraphics.PreferredBackBufferHeight = 800;
            mGraphics.SupportedOrientations = DisplayOrientation.Portrait;

            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            TouchPanel.EnableMouseTouchPoint = true;

            // The view the activity shows, as the phone's game view is.
            Services.AddService(typeof(Android.Views.View), new Android.Views.View());

            mScreenManager = new ScreenManager(this);
            Components.Add(mScreenManager);

            mScreenManager.AddScreen(new BackgroundScreen(), null);
            mScreenManager.AddScreen(new MainMenuScreen(), null);
        }

        protected override void Initialize()
        {
            DisplayUtils.DisplayWidth = GraphicsDevice.PresentationParameters.BackBufferWidth;
            DisplayUtils.DisplayHeight = GraphicsDevice.PresentationParameters.BackBufferHeight;

            base.Initialize();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }

        /// <summary>
        /// A game that loses the focus during play pauses, and shows the pause menu on return.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs args)
        {
            if (IsOnGameplayScreen && !IsPaused)
            {
                AudioManager.PauseSong();
                IsPaused = true;
            }

            base.OnDeactivated(sender, args);
        }
    }
}
