/*
 * Draws one menu texture stretched over the whole viewport, tinted from black toward full colour
 * as the screen fades on. It loads through its own content manager, so unloading frees only its
 * own texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Vision_Android
{
    /// <summary>
    /// The menu background, drawn behind the menus that lie on it; it does not hide when they
    /// cover it.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        private ContentManager mContent;
        private Texture2D mBackgroundTexture;

        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // The manager is reused when content is loaded again, so one manager serves the
            // screen's whole life.
            if (mContent == null)
            {
                mContent = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            mBackgroundTexture = mContent.Load<Texture2D>("Backgrounds/menu");
        }

        public override void UnloadContent()
        {
            mContent.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Always reporting uncovered keeps its transition heading on, so it stays Active
            // beneath other screens.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            ScreenManager.SpriteBatch.Begin();
            // A TransitionAlpha of 0.5 gives 0.5 on each channel, so the texture shows at half
            // brightness.
            ScreenManager.SpriteBatch.Draw(mBackgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height),
                new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            ScreenManager.SpriteBatch.End();
        }
    }
}
