using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Vision_Android
{
    /// <summary>
    /// A button of a menu screen, or a line that shows a value such as "SCORE: 67%".
    /// </summary>
    class MenuItem
    {
        private static Texture2D mPlateTexture;
        private static SpriteFont mFont;

        private string mText;

        public event EventHandler<PlayerIndexEventArgs> Selected;

        public MenuItem(string text)
        {
            mText = text;
        }

        public MenuItem(string label, int value, bool isPercentage)
        {
            mText = String.Format("{0} {1}{2}", label, value, isPercentage ? "%" : "");
        }

        public string Text
        {
            get { return mText; }
        }

        /// <summary>
        /// Loads the plate and the font that every item shares.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            mPlateTexture = content.Load<Texture2D>("Overlays/menu_btn_inactive");

            if (DisplayUtils.VerticalResolutionDifferential < 1.5)
            {
                mFont = content.Load<SpriteFont>("Fonts/futura_18");
            }
            else
            {
                mFont = content.Load<SpriteFont>("Fonts/futura_28");
            }
        }

        public static SpriteFont Font
        {
            get { return mFont; }
        }

        /// <summary>
        /// The plate's size, scaled as the loading screen scales it.
        /// </summary>
        public static Vector2 Size
        {
            get
            {
                return new Vector2(mPlateTexture.Width * DisplayUtils.HorizontalResolutionDifferential * 0.66666f,
                    mPlateTexture.Height * DisplayUtils.VerticalResolutionDifferential * 0.625f);
            }
        }

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
            {
                Selected(this, new PlayerIndexEventArgs(playerIndex));
            }
        }

        /// <summary>
        /// Draws the plate over the bounds and the text centred on it.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Rectangle bounds, float scale, float alpha)
        {
            Vector2 textSize = mFont.MeasureString(mText) * scale;
            Vector2 textPosition = new Vector2(bounds.Center.X - textSize.X / 2, bounds.Center.Y - textSize.Y / 2);

            spriteBatch.Draw(mPlateTexture, bounds, Color.White * alpha);
            spriteBatch.DrawString(mFont, mText, textPosition, new Color(102, 232, 255) * alpha, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }
    }
}
