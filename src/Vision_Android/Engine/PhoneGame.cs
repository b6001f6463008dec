using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Vision_Android
{
    /// <summary>
    /// What both games share: a 480x800 portrait screen, the mouse as the finger, and the screen
    /// manager, starting on the game's first screens.
    /// </summary>
    abstract class PhoneGame : Microsoft.Xna.Framework.Game
    {
        private GraphicsDeviceManager mGraphics;
        private ScreenManager mScreenManager;

        /// <summary>
        /// Set while a level is paused; the gameplay screen shows the pause menu.
        /// </summary>
        public static bool IsPaused { get; set; }

        public static bool IsOnGameplayScreen { get; set; }

        protected PhoneGame(params GameScreen[] firstScreens)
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

            foreach (GameScreen screen in firstScreens)
            {
                mScreenManager.AddScreen(screen, null);
            }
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
