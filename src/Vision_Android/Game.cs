using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Vision_Android
{
    /// <summary>
    /// The game: a 480x800 portrait screen with the screen manager, starting on the main menu.
    /// </summary>
    class Game : Microsoft.Xna.Framework.Game
    {
        private GraphicsDeviceManager mGraphics;
        private ScreenManager mScreenManager;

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
