using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Vision_Android
{
    /// <summary>
    /// The main menu: the logo, the copyright and the way to the levels, the statistics, the
    /// instructions and the credits.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Created on the first LoadContent and reused by later calls; UnloadContent releases
        /// everything it loaded.
        /// </summary>
        private ContentManager mContent;
        private SpriteBatch mSpriteBatch;

        /// <summary>
        /// False until the first Update starts the menu song; it is never set back, so the song is
        /// not restarted by this instance.
        /// </summary>
        private bool mIsSongPlaying;

        private Texture2D mLogoTexture;
        private Texture2D mCopyrightTexture;

        public MainMenuScreen()
        {
            // Items appear in the order they are added, START, STATISTICS, INSTRUCTIONS, CREDITS,
            // which the tests check.
            MenuItem startMenuItem = new MenuItem("START");
            MenuItem statisticsMenuItem = new MenuItem("STATISTICS");
            MenuItem instructionsMenuItem = new MenuItem("INSTRUCTIONS");
            MenuItem creditsMenuItem = new MenuItem("CREDITS");

            startMenuItem.Selected += StartMenuItemSelected;
            statisticsMenuItem.Selected += StatisticsMenuItemSelected;
            instructionsMenuItem.Selected += InstructionsMenuItemSelected;
            creditsMenuItem.Selected += CreditsMenuItemSelected;

            MenuItems.Add(startMenuItem);
            MenuItems.Add(statisticsMenuItem);
            MenuItems.Add(instructionsMenuItem);
            MenuItems.Add(creditsMenuItem);

            mIsSongPlaying = false;
        }

        public override void LoadContent()
        {
            // Only the first load makes the manager, so a second LoadContent reuses it rather than
            // creating another.
            if (mContent == null)
            {
                mContent = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            mSpriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

            mLogoTexture = mContent.Load<Texture2D>("Overlays/menu_logo");

            if (DisplayUtils.VerticalResolutionDifferential < 1.5)
            {
                mCopyrightTexture = mContent.Load<Texture2D>("Overlays/menu_copyright_small");
            }
            else
            {
                mCopyrightTexture = mContent.Load<Texture2D>("Overlays/menu_copyright_large");
            }

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            mContent.Unload();
        }

        /// <summary>
        /// The logo fills about 63% of the height, or the width where that is too wide; the
        /// copyright keeps a 60 pixel border on each side and sits above the bottom edge.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Example: an 800x480 viewport gives h = 480 * 0.634375 = 304.5; a 400x200 logo then
            // gets scale 1.5225 and w = 609, which fits in 800.
            double h = viewport.Height * 0.634375;
            double logoScale = h / mLogoTexture.Height;
            double w = mLogoTexture.Width * logoScale;

            // When the height-based width is wider than the screen, the width becomes the limit:
            // with a 300 pixel wide viewport and that logo, w = 300, scale 0.75, h = 150.
            if (w > viewport.Width)
            {
                w = viewport.Width;
                logoScale = w / mLogoTexture.Width;
                h = mLogoTexture.Height * logoScale;
            }

            // Centred horizontally and pinned to the top; with w = 609 on an 800 wide screen the
            // left edge is (800 - 609) / 2 = 95 by integer division.
            Rectangle textureDestination = new Rectangle((viewport.Width - Convert.ToInt32(w)) / 2, 0, Convert.ToInt32(w), Convert.ToInt32(h));

            float copyrightScale = 1;

            // The 120 is the 60 pixel border on each side; the image shrinks only when image plus
            // borders reach the width, so a 700 pixel image on 800 stays at scale 1, while 760
            // gives 800 / 880, about 0.909.
            if ((mCopyrightTexture.Width + 120) >= viewport.Width)
            {
                copyrightScale = viewport.Width / (mCopyrightTexture.Width + 120f);
            }

            int sizeX = Convert.ToInt32(mCopyrightTexture.Width * copyrightScale);
            int sizeY = Convert.ToInt32(mCopyrightTexture.Height * copyrightScale);
            // Centred, with its bottom edge 6 scaled pixels above the bottom of the screen.
            Rectangle copyRightTexDest = new Rectangle((viewport.Width - sizeX) / 2, viewport.Height - sizeY - Convert.ToInt32(6 * copyrightScale), sizeX, sizeY);
            // Only red, green and blue take TransitionAlpha, so during a transition the images
            // darken toward black instead of turning see-through.
            Color color = new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha);

            mSpriteBatch.Begin();
            mSpriteBatch.Draw(mLogoTexture, textureDestination, color);
            mSpriteBatch.Draw(mCopyrightTexture, copyRightTexDest, color);
            mSpriteBatch.End();

            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!mIsSongPlaying)
            {
                AudioManager.PlaySong("menu");
                mIsSongPlaying = true;
            }
        }

        void StartMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            // START and STATISTICS open the same level list; the SelectionType decides whether a
            // chosen level is played or its statistics are shown.
            ScreenManager.AddScreen(new LevelSelectScreen(SelectionType.Gameplay), e.PlayerIndex);
        }

        void StatisticsMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new LevelSelectScreen(SelectionType.Statistics), e.PlayerIndex);
        }

        void InstructionsMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new InstructionsScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// The credits return to the menu by themselves.
        /// </summary>
        void CreditsMenuItemSelected(object sender, PlayerIndexEventArgs e)
        {
            // The menu song is stopped first because the credits play their own song.
            AudioManager.StopSong();

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new CreditsScreen());
        }

        /// <summary>
        /// Back on the main menu ends the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.Game.Exit();
        }
    }
}
