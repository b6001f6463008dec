using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Vision_Android
{
    /// <summary>
    /// A screen with a title at the top and its items stacked upward from the bottom. A touch
    /// released on an item selects it; Back cancels the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        private List<MenuItem> mMenuItems = new List<MenuItem>();
        private string mMenuTitle;

        protected internal IList<MenuItem> MenuItems
        {
            get { return mMenuItems; }
        }

        public MenuScreen()
            : this("")
        {
        }

        public MenuScreen(string menuTitle)
        {
            mMenuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// The items' content comes from the game's own content manager, which outlives every
        /// screen, so the menu below keeps valid textures when this one is removed.
        /// </summary>
        public override void LoadContent()
        {
            MenuItem.LoadContent(ScreenManager.Game.Content);
        }

        public override void HandleInput(InputState input)
        {
            foreach (TouchLocation touch in input.TouchState)
            {
                if (touch.State != TouchLocationState.Released)
                {
                    continue;
                }

                for (int i = 0; i < mMenuItems.Count; i++)
                {
                    if (GetMenuItemBounds(i).Contains(touch.Position))
                    {
                        AudioManager.PlaySound("menu_select", false, 0.8f);
                        mMenuItems[i].OnSelectEntry(ControllingPlayer ?? PlayerIndex.One);
                        return;
                    }
                }
            }

            PlayerIndex playerIndex;

            if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Escape, ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Item i of n sits n - i places above the bottom margin, so a longer menu reaches higher.
        /// </summary>
        protected internal Rectangle GetMenuItemBounds(int index)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 size = MenuItem.Size;
            float spacing = 64 * DisplayUtils.VerticalResolutionDifferential;
            float top = viewport.Height - 30 * DisplayUtils.VerticalResolutionDifferential - (mMenuItems.Count - index) * spacing;

            return new Rectangle((int)((viewport.Width - size.X) / 2), (int)top, (int)size.X, (int)size.Y);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = MenuItem.Font;
            float scale = DisplayUtils.VerticalResolutionDifferential;

            if (scale >= 1.5)
            {
                scale *= 0.5f;
            }

            spriteBatch.Begin();

            for (int i = 0; i < mMenuItems.Count; i++)
            {
                mMenuItems[i].Draw(spriteBatch, GetMenuItemBounds(i), scale, TransitionAlpha);
            }

            Vector2 titleSize = font.MeasureString(mMenuTitle) * scale * 1.5f;
            Vector2 titlePosition = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width - titleSize.X) / 2, 60 * DisplayUtils.VerticalResolutionDifferential);
            spriteBatch.DrawString(font, mMenuTitle, titlePosition, Color.White * TransitionAlpha, 0, Vector2.Zero, scale * 1.5f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
