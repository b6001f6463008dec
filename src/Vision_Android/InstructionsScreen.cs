/*
 * Shows a five-page instruction slideshow with a title and previous/next arrow buttons.
 * LoadContent must run before Draw, because it builds the content manager, the viewport copy, the
 * font, the button rectangles and the page textures that Draw reads. HandleInput moves the page
 * index, sets which arrows are visible and lights the tapped arrow. Update counts frames while an
 * arrow is lit, and Draw clears the highlight once that count passes two. Back or Escape removes
 * the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace Vision_Android
{
    class InstructionsScreen : GameScreen
    {
        /// <summary>
        /// Exposes the content manager that LoadContent creates; it is null until LoadContent has
        /// run.
        /// </summary>
        public ContentManager Content
        {
            get { return mContent; }
        }

        private ContentManager mContent;

        public Viewport mViewport;
        private SpriteBatch mSpriteBatch;
        const int mNumberOfImages = 5;

        private int mTitlePadding;
        private string mTitleString;
        private SpriteFont mTitleFont;
        private Vector2 mTitlePosition;
        private Vector2 mTitleOrigin;

        private Rectangle mNextButton;
        private Texture2D mNextButtonImage;
        private Texture2D mNextButtonActiveImage;

        private Rectangle mPrevButton;
        private Texture2D mPrevButtonImage;
        private Texture2D mPrevButtonActiveImage;

        private List<Texture2D> mImageTextures;
        /// <summary>
        /// Index into mImageTextures. HandleInput keeps it in the range 0 to 4 and updates the
        /// arrow visibility flags in step with it.
        /// </summary>
        private int mInstructionsImageNumber;

        /// <summary>
        /// True while a single touch is held, so one press changes the page once rather than on
        /// every frame it stays down.
        /// </summary>
        private bool mIsTouched;
        private bool mDisplayPrevButton;
        private bool mDisplayNextButton;

        private bool mNextButtonIsActive;
        private bool mPrevButtonIsActive;
        /// <summary>
        /// Counts Update calls while a highlighted arrow is shown; Draw drops the highlight and
        /// resets the count once it exceeds 2.
        /// </summary>
        private int mActiveButtonTimer;

        public InstructionsScreen()
        {
            // Fades the screen in over 0.8s and out in 0.5s
            this.TransitionOnTime = TimeSpan.FromSeconds(0.8);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);

            mTitleString = "INSTRUCTIONS";

            mInstructionsImageNumber = 0;

            mNextButtonIsActive = false;
            mPrevButtonIsActive = false;

            // The first page starts with only the Next arrow visible.
            mDisplayNextButton = true;
            mDisplayPrevButton = false;

            mActiveButtonTimer = 0;
        }

        public override void LoadContent()
        {
            // Reuses an existing content manager if LoadContent runs more than once.
            if (mContent == null)
                mContent = new ContentManager(ScreenManager.Game.Services, "Content");
            mSpriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);

            // Cached viewport that LoadFont, LoadButtons and Draw all read, so it must be set
            // before those calls.
            mViewport = this.ScreenManager.GraphicsDevice.Viewport;
            LoadFont();

            LoadButtons();

            LoadInstructions();
        }

        private void LoadFont()
        {
            // Below a differential of 1.5 the small font is used and the padding scales with the
            // differential, e.g. 1.2 gives 60 pixels. At 1.5 or above the large font is used with
            // a fixed 80-pixel padding.
            if (DisplayUtils.VerticalResolutionDifferential < 1.5)
            {
                mTitleFont = mContent.Load<SpriteFont>("Fonts/futura_18");
                mTitlePadding = Convert.ToInt32(50.0f * DisplayUtils.VerticalResolutionDifferential);
            }
            else
            {
                mTitleFont = mContent.Load<SpriteFont>("Fonts/futura_28");
                mTitlePadding = 80;
            }
            // Setting the origin to half the measured string size centres the title on
            // mTitlePosition: horizontally in the viewport and mTitlePadding down from the top.
            mTitleOrigin = mTitleFont.MeasureString(mTitleString) / 2;
            mTitlePosition = new Vector2(mViewport.Width / 2, mTitlePadding);
        }

        private void LoadButtons()
        {
            // Square buttons 64 pixels times the horizontal differential, e.g. 96 at 1.5. Next
            // sits against the right edge and Prev against the left, both with their top at the
            // viewport height divided by 1.9.
            int squareSize = Convert.ToInt32(64 * DisplayUtils.HorizontalResolutionDifferential);
            mNextButton = new Rectangle(mViewport.Width - squareSize, (int)(mViewport.Height / 1.9), squareSize, squareSize);
            mPrevButton = new Rectangle(0, (int)(mViewport.Height / 1.9), squareSize, squareSize);

            mNextButtonImage = mContent.Load<Texture2D>("Overlays/next_btn");
            mNextButtonActiveImage = mContent.Load<Texture2D>("Overlays/next_btn_active");

            mPrevButtonImage = mContent.Load<Texture2D>("Overlays/prev_btn");
            mPrevButtonActiveImage = mContent.Load<Texture2D>("Overlays/prev_btn_active");
        }

        private void LoadInstructions()
        {
            mImageTextures = new List<Texture2D>();
            // The order here is the page order; HandleInput's upper bound of 4 relies on exactly
            // these five entries.
            mImageTextures.Add(mContent.Load<Texture2D>("Overlays/instructions_image_1"));
            mImageTextures.Add(mContent.Load<Texture2D>("Overlays/instructions_image_2"));
            mImageTextures.Add(mContent.Load<Texture2D>("Overlays/instructions_image_3"));
            mImageTextures.Add(mContent.Load<Texture2D>("Overlays/instructions_image_4"));
            mImageTextures.Add(mContent.Load<Texture2D>("Overlays/instructions_image_5"));
        }

        public override void Draw(GameTime gameTime)
        {
            // Backgrounds
            //
            Rectangle backgroundFrame;

            // Letter-boxes the page image: it is drawn at 480 by 800 scaled by the smaller
            // differential and centred along the other axis. E.g. with vertical 1.5, horizontal
            // 2.0 and a width of 960, the frame is 720 wide, offset (960-720)/2 = 120 from the
            // left, and full height.
            if (DisplayUtils.VerticalResolutionDifferential < DisplayUtils.HorizontalResolutionDifferential)
            {
                int horizontalAdjustment = (mViewport.Width - Convert.ToInt32(480 * DisplayUtils.VerticalResolutionDifferential)) / 2;
                backgroundFrame = new Rectangle(horizontalAdjustment,
                                                0,
                                                Convert.ToInt32(480 * DisplayUtils.VerticalResolutionDifferential),
                                                mViewport.Height);
            }
            else
            {
                // Here the horizontal differential is the smaller or equal one, so the frame spans
                // the full width and is centred vertically.
                int verticalAdjustment = (mViewport.Height - Convert.ToInt32(800 * DisplayUtils.HorizontalResolutionDifferential)) / 2;

                backgroundFrame = new Rectangle(0,
                                                verticalAdjustment,
                                                mViewport.Width,
                                                Convert.ToInt32(800 * DisplayUtils.HorizontalResolutionDifferential));
            }


            // Draw components
            //
            mSpriteBatch.Begin();

            // The page image is drawn first, so the arrows and the title are painted over it.
            mSpriteBatch.Draw(mImageTextures[mInstructionsImageNumber], backgroundFrame, Color.White);

            // Buttons
            if (mNextButtonIsActive == false)
            {
                // On the first or last page the hidden arrow is not drawn at all.
                if (mDisplayNextButton == true)
                    mSpriteBatch.Draw(mNextButtonImage, mNextButton, Color.White);
            }
            else
            {
                // The highlighted arrow is drawn regardless of its display flag, so Next stays lit
                // briefly even after reaching the last page has hidden it.
                mSpriteBatch.Draw(mNextButtonActiveImage, mNextButton, Color.White);

                // Update advances the timer, so the highlight ends after three Update calls and
                // the timer returns to 0.
                if (mActiveButtonTimer > 2)
                {
                    mNextButtonIsActive = false;
                    mActiveButtonTimer = 0;
                }
            }

            if (mPrevButtonIsActive == false)
            {
                if (mDisplayPrevButton == true)
                    mSpriteBatch.Draw(mPrevButtonImage, mPrevButton, Color.White);
            }
            else
            {
                mSpriteBatch.Draw(mPrevButtonActiveImage, mPrevButton, Color.White);

                if (mActiveButtonTimer > 2)
                {
                    mPrevButtonIsActive = false;
                    mActiveButtonTimer = 0;
                }
            }


            // Text
            float titleScale = 1.85f;
            // The title is drawn at 1.85 times the font size. The width estimate adds a 120-pixel
            // margin before scaling, and if the result reaches the viewport width the scale
            // shrinks in proportion. E.g. a 200-pixel string gives (200+120)*1.85 = 592, so on a
            // 480-wide viewport the scale becomes 1.85*480/592 = 1.5.
            float titleLength = (mTitleFont.MeasureString(mTitleString).X + 120f) * titleScale;
            if (titleLength >= mViewport.Width)
            {
                titleScale = titleScale * mViewport.Width / (titleLength);
            }

            mSpriteBatch.DrawString(mTitleFont, mTitleString, mTitlePosition, Color.White, 0.0f, mTitleOrigin, titleScale, SpriteEffects.None, 0.0f);

            mSpriteBatch.End();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The highlight timer only advances while the screen is active, so a lit arrow stays
            // lit during transitions or while covered.
            if (IsActive == true)
            {
                if ((mNextButtonIsActive == true) || (mPrevButtonIsActive == true))
                {
                    mActiveButtonTimer++;
                }
            }
        }
        
        public override void HandleInput(InputState input)
        {
            PlayerIndex player;

            // Only a single-finger touch can press a button. Two or more fingers neither press nor
            // release, so mIsTouched is cleared only once every finger has lifted.
            if (input.TouchState.Count == 1)
            {
                if (mIsTouched == false)
                {
                    mIsTouched = true;
                    Vector2 touchPosition = input.TouchState[0].Position;

                    // Checking both the page bound and the display flag means a tap on the hidden
                    // Next area on the last page does nothing.
                    if (mNextButton.Contains(touchPosition) && mInstructionsImageNumber < 4 && mDisplayNextButton == true)
                    {
                        AudioManager.PlaySound("menu_select", false, 0.8f);

                        mNextButtonIsActive = true;
                        // After advancing, Prev becomes available, and Next hides once index 4,
                        // the last of the five pages, is reached.
                        mInstructionsImageNumber++;

                        // Restarting the timer lets the newly lit arrow show for the full count.
                        mActiveButtonTimer = 0;
                        
                        mDisplayPrevButton = true;
                        if (mInstructionsImageNumber == 4)
                            mDisplayNextButton = false;
                        else
                            mDisplayNextButton = true;
                    }
                    else if (mPrevButton.Contains(touchPosition) && mInstructionsImageNumber > 0 && mDisplayPrevButton == true)
                    {
                        // Mirrors the Next branch: it steps back one page, always re-enables Next,
                        // and hides Prev on page 0.
                        AudioManager.PlaySound("menu_select", false, 0.8f);

                        mPrevButtonIsActive = true;
                        mInstructionsImageNumber--;

                        mActiveButtonTimer = 0;

                        mDisplayNextButton = true;
                        if (mInstructionsImageNumber == 0)
                            mDisplayPrevButton = false;
                        else
                            mDisplayPrevButton = true;
                    }
                }
            }
            else if (input.TouchState.Count == 0)
            {
                // All fingers have lifted, so the next single touch can press a button again.
                mIsTouched = false;
            }

            // Check for back/escape
            if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out player) ||
                input.IsNewKeyPress(Keys.Escape, ControllingPlayer, out player))
            {
                // Removes only this screen, returning to whatever screen lies beneath it.
                this.ScreenManager.RemoveScreen(this);
            }
        }
    }
}
