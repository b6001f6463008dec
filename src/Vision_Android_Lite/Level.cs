/*
 * Runs one scrolling level: it builds a tile grid from a text stream, tracks the player's attempts
 * and moves the camera, and draws both the world and a moving attempt counter. The constructor
 * works in a fixed order. It sizes the shared static tile dimensions, picks per-level start
 * settings, then parses the map, where the single 'S' tile creates the camera and player and each
 * '+' adds an orb. Each frame, Update either advances play (player, corner look-ahead, camera,
 * text, orbs, timer) or runs the death delay and then resets all per-attempt state. When the exit
 * is reached, it sets LevelFinished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using Vision_Android;

namespace Vision_Android_Lite
{
    /// <summary>
    /// Disposing a level unloads its content manager, so every texture and font this level loaded
    /// goes with it.
    /// </summary>
    class Level : IDisposable
    {
        ContentManager mContentManager;
        public ContentManager ContentManager { get { return mContentManager; } }

        /// <summary>
        /// Indexed [x, y], column first, so Width is GetLength(0) and Height is GetLength(1).
        /// </summary>
        Tile[,] tiles;
        /// <summary>
        /// Subtracted from the start tile's column (and row, for levels 1 and 2) so the camera
        /// begins one tile before the start point.
        /// </summary>
        public const int mLevelBorder = 1;

        public Viewport mViewport;
        /// <summary>
        /// How many tiles fit the viewport, rounded up: an 850-pixel-wide viewport with 100-pixel
        /// tiles gives 9, because a partial tile still needs drawing.
        /// </summary>
        public Vector2 mViewportTiles;
        Player mPlayer;
        
        public Player Player
        {
            get { return mPlayer; }
        }

        /// <summary>
        /// Player start position in screen space, chosen per level in LoadStartTile and reused on
        /// every reset.
        /// </summary>
        Vector2 mStart;
        
        Camera mCamera;
        public Camera Camera
        {
            get { return mCamera; }
        }

        ScrollDirection mScrollDirection;
        public ScrollDirection ScrollDirection
        {
            get { return mScrollDirection; }
            set { mScrollDirection = value; }
        }

        /// <summary>
        /// Cleared by CheckPlayerPosition once a direction-change tile reaches the edge of the
        /// screen, which stops MoveCamera; set again on each reset.
        /// </summary>
        public bool IsCameraAllowedToMove
        {
            get;
            set;
        }

        int mLevelIndex;
        public int Index
        {
            get { return mLevelIndex; }
            set { mLevelIndex = value; }
        }

        int mAttemptCounter;
        public int Attempts
        {
            get { return mAttemptCounter; }
            set { mAttemptCounter = value; }
        }

        /// <summary>
        /// Grows only while the player is alive and has not reached the exit; set back to zero on
        /// each death reset.
        /// </summary>
        TimeSpan mLevelTimer;
        public TimeSpan LevelTimer
        {
            get { return mLevelTimer; }
        }

        public bool LevelFinished
        {
            get;
            set;
        }

        SpriteFont mLevelFont;
        Vector2 mTextPosition;
        /// <summary>
        /// Where the attempt text returns to on each reset: 0 for level 3, the viewport height for
        /// the other levels.
        /// </summary>
        float mTextStartingYPosition;

        float mScrollSpeed;
        public float ScrollSpeed
        {
            get { return mScrollSpeed; }
            set { mScrollSpeed = value; }
        }

        float mDefaultScrollSpeed;
        public float DefaultScrollSpeed
        {
            get { return mDefaultScrollSpeed; }
            set { mDefaultScrollSpeed = value; }
        }

        int mBackgroundSpeed;
        public int BackgroundSpeed
        {
            get { return mBackgroundSpeed; }
            set { mBackgroundSpeed = value; }
        }

        int mDefaultBackgroundSpeed;
        public int DefaultBackgroundSpeed
        {
            get { return mDefaultBackgroundSpeed; }
            set { mDefaultBackgroundSpeed = value; }
        }

        /// <summary>
        /// Filled while the map is parsed, one orb for each '+' character; their Collected flags
        /// are cleared on every reset.
        /// </summary>
        List<Orb> mOrbs = new List<Orb>();
        /// <summary>
        /// Pixels per second before resolution scaling. MoveCamera multiplies it by the frame time,
        /// so at a differential of 1 and 60 fps the camera moves round(735/60) = 12 pixels a frame.
        /// </summary>
        float baseScrollSpeed = 735;

        /// <summary>
        /// Zero means no death delay is running. HandleDeath uses this to act once on the first
        /// frame after a death.
        /// </summary>
        TimeSpan mResetDelayTimer = TimeSpan.Zero;
        /// <summary>
        /// Seconds the dead player waits before the level resets; set in the constructor.
        /// </summary>
        double mResetDelay;

        ScrollDirection mStartingScrollDirection;
        public ScrollDirection StartingScrollDirection
        {
            get { return mStartingScrollDirection; }
        }

        /// <summary>
        /// Surface the player starts against, passed to the Player when it is created and again on
        /// each reset.
        /// </summary>
        ContactSurface mStartingContactSurface;

        TimeSpan mLevelDuration;
        public TimeSpan LevelDuration
        {
            get { return mLevelDuration; }
            set { mLevelDuration = value; }
        }

        /// <summary>
        /// Grows by the elapsed seconds each frame, so the attempt text speeds up the longer it
        /// moves; set back to 0 on reset.
        /// </summary>
        double mTextVelocity;

        float mTextSpeed;
        float mTextScale;
        int mTextOffset;

        /// <summary>
        /// The order below matters. Tile sizes must exist before the viewport is measured in tiles,
        /// start parameters must exist before parsing creates the player, and parsing must create
        /// the camera before its bounds are set.
        /// </summary>
        public Level(ContentManager contentManager, Viewport viewport, Stream fileStream, int levelIndex, string levelPath)
        {
            mContentManager = contentManager;
            mViewport = viewport;
            // Tile.Width and Tile.Height are static, so they are shared with every other user of
            // Tile and must be set before mViewportTiles is computed.
            SetTileDimensions();

            mViewportTiles = new Vector2((float)Math.Ceiling(mViewport.Width / (double)Tile.Width),
                                         (float)Math.Ceiling(mViewport.Height / (double)Tile.Height));

            Index = levelIndex;
            mAttemptCounter = 1;

            // Must run before LoadTiles, because LoadStartTile hands mStartingContactSurface to
            // the new Player, and before SetScrollSpeed, which reads mStartingScrollDirection.
            SetLevelStartParameters();

            mScrollDirection = mStartingScrollDirection;

            // The map must contain an 'S' tile, because the camera is created only there and is
            // used on the next lines.
            LoadTiles(fileStream);

            IsCameraAllowedToMove = true;

            // Bounds are the whole map in pixels: a 40 by 20 map of 100 by 50 tiles gives 4000 by
            // 1000.
            Rectangle cameraBounds = new Rectangle(0, 0, Width * Tile.Width, Height * Tile.Height);
            mCamera.Bounds = cameraBounds;

            mLevelTimer = TimeSpan.Zero;

            LevelFinished = false;

            LoadFont();

            // Level 3 text starts at the top and moves down; every other level's text starts at
            // the bottom and moves up (see MoveText).
            if (Index == 3)
            {
                mTextStartingYPosition = 0;
            }
            else
            {
                mTextStartingYPosition = viewport.Height;
            }
            mTextPosition.Y = mTextStartingYPosition;

            SetScrollSpeed();

            // Level 0 plays "credits"; other levels play "level_N", for example "level_2".
            if (Index == 0)
            {
                AudioManager.PlaySong("credits");
            }
            else
            {
                AudioManager.PlaySong(String.Format("level_{0}", Index));
            }

            mResetDelay = 0.666;
        }

        /// <summary>
        /// Indices outside 0 to 3 match no case, so both start fields keep their default enum
        /// values.
        /// </summary>
        private void SetLevelStartParameters()
        {
            switch (Index)
            {
                case 0:
                    mStartingScrollDirection = ScrollDirection.Right;
                    mStartingContactSurface = ContactSurface.Bottom;
                    break;
                case 1:
                    mStartingScrollDirection = ScrollDirection.Down;
                    mStartingContactSurface = ContactSurface.Left;
                    break;
                case 2:
                    mStartingScrollDirection = ScrollDirection.Down;
                    mStartingContactSurface = ContactSurface.Left;
                    break;
                case 3:
                    mStartingScrollDirection = ScrollDirection.Up;
                    mStartingContactSurface = ContactSurface.Left;
                    break;
            }
        }

        /// <summary>
        /// Width is the display width divided by 9.6, and height also uses the viewport aspect
        /// ratio. A 960 by 540 display with a 16:9 viewport gives 100 for the width and 540 / (9.6
        /// / 1.778) ≈ 100 for the height.
        /// </summary>
        private void SetTileDimensions()
        {
            Tile.Width = Convert.ToInt32(DisplayUtils.DisplayWidth / 9.6);
            Tile.Height = Convert.ToInt32(DisplayUtils.DisplayHeight / (9.6 / mViewport.AspectRatio));

            Tile.Size = new Vector2(Tile.Width, Tile.Height);
        }

        /// <summary>
        /// Reads every line, taking the map width from the first one. The stream must hold at least
        /// one line, and any line of a different length throws with its 1-based line number.
        /// </summary>
        private void LoadTiles(Stream fileStream)
        {
            int width;
            List<String> lines = new List<string>();
            using (StreamReader reader = new StreamReader(fileStream))
            {
                string line = reader.ReadLine();
                width = line.Length;
                while (line != null)
                {
                    lines.Add(line);
                    if (line.Length != width)
                    {
                        throw new Exception(String.Format("The length of line {0} is different from all preceeding lines.", lines.Count));
                    }
                    line = reader.ReadLine();
                }
            }

            // Sized [columns, rows] so the Width and Height properties are valid for the loops
            // below.
            tiles = new Tile[width, lines.Count];

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // Text row y and character x become tiles[x, y], so the file reads like the
                    // map as seen on screen.
                    tiles[x, y] = LoadTile(lines[y][x], x, y);
                }
            }
        }

        /// <summary>
        /// Turns one map character into a tile. Textureless tiles such as '.', 'J', 'C', '!', 'E'
        /// and 'G' are skipped by DrawTiles. '+' and 'S' also create an orb or the player and
        /// camera, and an unknown character throws NotSupportedException.
        /// </summary>
        private Tile LoadTile(char tileType, int x, int y)
        {

            switch (tileType)
            {
                // Blank space.
                case '.':
                    return new Tile(null, TileCollision.Passable);

                // Impassable walls.
                case '1':
                    return LoadTile("Walls/left", TileCollision.Impassable);
                case '2':
                    return LoadTile("Walls/right", TileCollision.Impassable);
                case '3':
                    return LoadTile("Walls/top", TileCollision.Impassable);
                case '4':
                    return LoadTile("Walls/bottom", TileCollision.Impassable);

                // Passable walls.
                case 'h':
                    return LoadTile("Walls/Borders/left", TileCollision.Passable);
                case 'j':
                    return LoadTile("Walls/Borders/right", TileCollision.Passable);
                case 'u':
                    return LoadTile("Walls/Borders/top", TileCollision.Passable);
                case 'n':
                    return LoadTile("Walls/Borders/bottom", TileCollision.Passable);

                // Inside impassable corners.
                case '(':
                    return LoadTile("Walls/Corners/Inside/top_left", TileCollision.Impassable);
                case ')':
                    return LoadTile("Walls/Corners/Inside/top_right", TileCollision.Impassable);
                case '<':
                    return LoadTile("Walls/Corners/Inside/bottom_left", TileCollision.Impassable);
                case '>':
                    return LoadTile("Walls/Corners/Inside/bottom_right", TileCollision.Impassable);

                // Inside passable corners.
                case 'q':
                    return LoadTile("Walls/Corners/Inside/Borders/bottom_left_left", TileCollision.Passable);
                case 'Q':
                    return LoadTile("Walls/Corners/Inside/Borders/bottom_left_bottom", TileCollision.Passable);

                case 'w':
                    return LoadTile("Walls/Corners/Inside/Borders/top_left_left", TileCollision.Passable);
                case 'W':
                    return LoadTile("Walls/Corners/Inside/Borders/top_left_top", TileCollision.Passable);

                case 'm':
                    return LoadTile("Walls/Corners/Inside/Borders/bottom_right_right", TileCollision.Passable);
                case 'M':
                    return LoadTile("Walls/Corners/Inside/Borders/bottom_right_bottom", TileCollision.Passable);

                case 'o':
                    return LoadTile("Walls/Corners/Inside/Borders/top_right_right", TileCollision.Passable);
                case 'O':
                    return LoadTile("Walls/Corners/Inside/Borders/top_right_top", TileCollision.Passable);

                // Change direction walls.
                case '&':
                    // These reuse the plain wall textures but carry a direction-change collision,
                    // so they look like walls while CheckPlayerPosition watches for them.
                    return LoadTile("Walls/bottom", TileCollision.ChangeDirectionLeft);
                case '%':
                    return LoadTile("Walls/right", TileCollision.ChangeDirectionLeft);
                case '*':
                    return LoadTile("Walls/top", TileCollision.ChangeDirectionLeft);
                case '/':
                    return LoadTile("Walls/left", TileCollision.ChangeDirectionLeft);

                case '$':
                    return LoadTile("Walls/right", TileCollision.ChangeDirectionRight);
                case '?':
                    return LoadTile("Walls/bottom", TileCollision.ChangeDirectionRight);
                case 'F':
                    return LoadTile("Walls/top", TileCollision.ChangeDirectionRight);
                case 'P':
                    return LoadTile("Walls/left", TileCollision.ChangeDirectionRight);

                // Invisible direction-change markers.
                case 'J':
                    return new Tile(null, TileCollision.ChangeDirectionLeft);
                case 'C':
                    return new Tile(null, TileCollision.ChangeDirectionRight);

                // Harmful edges.
                case '!':
                    return new Tile(null, TileCollision.Edge);

                // Large obstacles.
                case 'L':
                    return LoadTile("Obstacles/Large/left", TileCollision.Obstacle);
                case 'R':
                    return LoadTile("Obstacles/Large/right", TileCollision.Obstacle);
                case 'T':
                    return LoadTile("Obstacles/Large/top", TileCollision.Obstacle);
                case 'B':
                    return LoadTile("Obstacles/Large/bottom", TileCollision.Obstacle);

                // Small obstacles.
                case 'l':
                    return LoadTile("Obstacles/Small/left", TileCollision.Obstacle);
                case 'r':
                    return LoadTile("Obstacles/Small/right", TileCollision.Obstacle);
                case 't':
                    return LoadTile("Obstacles/Small/top", TileCollision.Obstacle);
                case 'b':
                    return LoadTile("Obstacles/Small/bottom", TileCollision.Obstacle);

                // Platforms.
                case '0':
                    return LoadTile("Platforms/platform", TileCollision.Platform);

                // Ramps.
                case '9':
                    return LoadTile("Platforms/Ramps/top_left", TileCollision.TopLeftRamp); 
                case '8':
                    return LoadTile("Platforms/Ramps/top_right", TileCollision.TopRightRamp);
                case '7':
                    return LoadTile("Platforms/Ramps/bottom_left", TileCollision.BottomLeftRamp);
                case '6':
                    return LoadTile("Platforms/Ramps/bottom_right", TileCollision.BottomRightRamp);

                // Outside impassable corners.               
                case '{':
                    return LoadTile("Walls/Corners/Outside/top_left", TileCollision.Impassable);
                case '}':
                    return LoadTile("Walls/Corners/Outside/top_right", TileCollision.Impassable);
                case '[':
                    return LoadTile("Walls/Corners/Outside/bottom_left", TileCollision.Impassable);
                case ']':
                    return LoadTile("Walls/Corners/Outside/bottom_right", TileCollision.Impassable);

                // Outside passable corners.
                case '@':
                    return LoadTile("Walls/Corners/Outside/Borders/top_left", TileCollision.Passable);
                case '~':
                    return LoadTile("Walls/Corners/Outside/Borders/top_right", TileCollision.Passable);
                case '_':
                    return LoadTile("Walls/Corners/Outside/Borders/bottom_left", TileCollision.Passable);
                case '#':
                    return LoadTile("Walls/Corners/Outside/Borders/bottom_right", TileCollision.Passable);

                // Orb.
                case '+':
                    return LoadOrb(x, y);

                // Speed Boost
                case '=':
                    return LoadTile("SpeedBoosts/up", TileCollision.SpeedBoost);
                case 'A':
                    return LoadTile("SpeedBoosts/right", TileCollision.SpeedBoost);
                case 'a':
                    return LoadTile("SpeedBoosts/down", TileCollision.SpeedBoost);
                case 'i':
                    return LoadTile("SpeedBoosts/left", TileCollision.SpeedBoost);

                // Player starting point.
                case 'S':
                    return LoadStartTile(x, y);

                // Exit.
                case 'E':
                    return new Tile(null, TileCollision.Exit);

                // Jump.
                case 'G':
                    return new Tile(null, TileCollision.Jump);

                // Unknown tile type character.
                default:
                    throw new NotSupportedException(String.Format("Unsupported tile type character '{0}'.", tileType));
            }
        }

        /// <summary>
        /// Builds "Tiles/" + asset name. In level 3, assets whose names contain neither "Borders"
        /// nor "Obstacles" get a "_dark" suffix, so "Walls/left" loads "Tiles/Walls/left_dark".
        /// </summary>
        private Tile LoadTile(string assetName, TileCollision tileCollision)
        {
            if (Index == 3)
            {
                if (assetName.Contains("Borders") || assetName.Contains("Obstacles"))
                {
                    return new Tile(ContentManager.Load<Texture2D>(String.Format("Tiles/{0}", assetName)), tileCollision);
                }
                else
                {
                    return new Tile(ContentManager.Load<Texture2D>(String.Format("Tiles/{0}_dark", assetName)), tileCollision);
                }
            }
            else
            {
                return new Tile(ContentManager.Load<Texture2D>(String.Format("Tiles/{0}", assetName)), tileCollision);
            }
        }

        /// <summary>
        /// The orb sits at the tile's pixel position in the world, for example (3, 2) with 100 by
        /// 50 tiles gives (300, 100); the tile itself stays passable and has no texture.
        /// </summary>
        private Tile LoadOrb(int x, int y)
        {
            Vector2 orbPosition = new Vector2(x * Tile.Width, y * Tile.Height);
            mOrbs.Add(new Orb(this, orbPosition));

            return new Tile(null, TileCollision.Passable);
        }

        /// <summary>
        /// Only one 'S' is allowed; a second one throws because the player already exists. The
        /// camera and start position are chosen per level.
        /// </summary>
        private Tile LoadStartTile(int x, int y)
        {
            if (mPlayer != null)
            {
                throw new NotSupportedException("A level may only have one starting point.");
            }

            Vector2 cameraPosition;

            switch (Index)
            {
                case 0:
                    // Camera sits one column left and four rows above the start tile, and the
                    // player appears four rows down on screen, so camera plus start lands on the
                    // 'S' tile.
                    cameraPosition = new Vector2((x - mLevelBorder) * Tile.Width, (y - 4) * Tile.Height);
                    mStart = new Vector2(Tile.Width, 4 * Tile.Height);
                    break;
                case 1:
                case 2:
                    // For 'S' at (5, 3) with 100-pixel tiles, the camera is at (400, 200) and the
                    // player at (100, 100) on screen, so the player is at world (500, 300), which
                    // is tile (5, 3).
                    cameraPosition = new Vector2((x - mLevelBorder) * Tile.Width, (y - mLevelBorder) * Tile.Height);
                    mStart = new Vector2(Tile.Width, Tile.Height);
                    break;
                case 3:
                    cameraPosition = new Vector2((x - mLevelBorder) * Tile.Width, (y - 14) * Tile.Height);
                    // The player is placed three tiles above the bottom of the viewport, measured
                    // in whole tiles.
                    mStart = new Vector2(Tile.Width, (mViewportTiles.Y - 3) * Tile.Height);
                    break;
                default:
                    // Other indices put the camera at the origin and leave mStart at its default.
                    cameraPosition = Vector2.Zero;
                    break;
            }

            mCamera = new Camera(mViewport, cameraPosition);

            if (mPlayer == null)
            {
                mPlayer = new Player(this, mStart, mStartingContactSurface);
            }

            return new Tile(null, TileCollision.Passable);
        }

        /// <summary>
        /// Displays with a vertical differential under 1.5 use the 20 font, others use the 24 font.
        /// Speed, scale and per-character offset all scale with the differential: at 2 they become
        /// 21, 1.5 and 34.
        /// </summary>
        private void LoadFont()
        {
            if (DisplayUtils.VerticalResolutionDifferential < 1.5)
            {
                mLevelFont = ContentManager.Load<SpriteFont>("Fonts/vision_20");
            }
            else
            {
                mLevelFont = ContentManager.Load<SpriteFont>("Fonts/vision_24");
            }

            mTextSpeed = 10.5f * DisplayUtils.VerticalResolutionDifferential;
            mTextScale = 0.75f * DisplayUtils.VerticalResolutionDifferential;
            mTextOffset = Convert.ToInt32(17 * DisplayUtils.VerticalResolutionDifferential);
        }

        public void Dispose()
        {
            ContentManager.Unload();
        }

        /// <summary>
        /// Sets the current and default speeds together so they can be restored later. The scroll
        /// speed is 735 times the horizontal differential whichever axis is used. The background
        /// speed is that differential rounded to an int by Convert.ToInt32, which rounds half to
        /// even: 1.5 becomes 2 and 2.5 becomes 2.
        /// </summary>
        private void SetScrollSpeed()
        {
            if (mStartingScrollDirection == ScrollDirection.Left || mStartingScrollDirection == ScrollDirection.Right)
            {
                mScrollSpeed = baseScrollSpeed * DisplayUtils.HorizontalResolutionDifferential;
            }
            else
            {
                mScrollSpeed = baseScrollSpeed * DisplayUtils.HorizontalResolutionDifferential;
            }

            mBackgroundSpeed = Convert.ToInt32(DisplayUtils.HorizontalResolutionDifferential);

            mDefaultScrollSpeed = mScrollSpeed;
            mDefaultBackgroundSpeed = mBackgroundSpeed;
        }

        /// <summary>
        /// Unlike GetTileCollision this does no range check, so coordinates outside the map throw
        /// IndexOutOfRangeException.
        /// </summary>
        public Tile GetTile(int x, int y)
        {
            return tiles[x, y];
        }

        /// <summary>
        /// Two passes. Tiles, player and orbs are drawn with the camera's view matrix so they
        /// scroll. The attempt text is then drawn in a second batch with no matrix, so it stays
        /// fixed to the screen. Level 0 draws no text.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, 
                              DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, mCamera.GetViewMatrix());
            DrawTiles(spriteBatch);
            mPlayer.Draw(gameTime, spriteBatch);

            foreach (Orb orb in mOrbs)
            {
                orb.Draw(gameTime, spriteBatch);
            }

            spriteBatch.End();
  
            if (Index > 0)
            {
                if (Index == 3)
                {
                    // The text is drawn only while it is still on screen; MoveText stops moving it
                    // at the same bound, so once it leaves it stays hidden until reset.
                    if (mTextPosition.Y <= DisplayUtils.DisplayHeight)
                    {
                        String attemptText;
                        if (Attempts > 9999)
                        {
                            attemptText = "ATTEMPT: " + (Attempts - 9999);
                        }
                        else if (Attempts > 999)
                        {
                            attemptText = "ATTEMPT: " + (Attempts - 999);
                        }
                        else
                        {
                            attemptText = "ATTEMPT: " + (Attempts);
                        }

                        // Roughly right-aligns the text by allowing mTextOffset pixels per
                        // character: "ATTEMPT: 12" is 11 characters, so with offset 17 on an
                        // 800-wide viewport X is 800 - 187 = 613.
                        mTextPosition.X = mViewport.Width - (mTextOffset * attemptText.Length);

                        // Origin at half the line height centres the text vertically on
                        // mTextPosition.Y.
                        Vector2 origin = new Vector2(0, mLevelFont.LineSpacing / 2);

                        spriteBatch.Begin();
                        spriteBatch.DrawString(mLevelFont, attemptText, mTextPosition, Color.White, 0, origin, 
                            mTextScale, SpriteEffects.None, 0);
                        spriteBatch.End();
                    }
                }
                else
                {
                    // Other levels' text moves upward, so it is drawn until Y drops below zero.
                    if (mTextPosition.Y >= 0)
                    {
                        String attemptText;
                        if (Attempts > 9999)
                        {
                            attemptText = "ATTEMPT: " + (Attempts - 9999);
                        }
                        else if (Attempts > 999)
                        {
                            attemptText = "ATTEMPT: " + (Attempts - 999);
                        }
                        else
                        {
                            attemptText = "ATTEMPT: " + (Attempts);
                        }

                        mTextPosition.X = mViewport.Width - (mTextOffset * attemptText.Length);

                        Vector2 origin = new Vector2(0, mLevelFont.LineSpacing / 2);

                        spriteBatch.Begin();
                        spriteBatch.DrawString(mLevelFont, attemptText, mTextPosition, Color.White, 0, origin, 
                            mTextScale, SpriteEffects.None, 0);
                        spriteBatch.End();
                    } 
                }
            }
        }

        /// <summary>
        /// Draws only the tiles the camera can see. The first row and column come from the camera
        /// position in tiles, and the last ones are clamped to the array's upper bounds. With the
        /// camera at x = 250 and 100-pixel tiles, columns 2 to 2 + viewport width are drawn.
        /// Positions are in world pixels, and the camera matrix from Draw maps them to the screen.
        /// </summary>
        public void DrawTiles(SpriteBatch spriteBatch)
        {
            int top = (int)Math.Floor((mCamera.Position.Y / Tile.Height));
            int bottom = (int)Math.Min(top + mViewportTiles.Y, tiles.GetUpperBound(1));

            int left = (int)Math.Floor((mCamera.Position.X / Tile.Width));
            int right = (int)Math.Min(left + mViewportTiles.X, tiles.GetUpperBound(0));

            for (int y = top; y <= bottom; y++)
            {
                for (int x = left; x <= right; x++)
                {
                    // If there is a visible tile in that position.
                    Texture2D texture = tiles[x,y].Texture;
                    if (texture != null)
                    {
                        // Draw it in screen space.
                        Vector2 position = new Vector2(x, y) * Tile.Size;
                        Rectangle tileRectangle = new Rectangle(Convert.ToInt32(position.X), Convert.ToInt32(position.Y), Tile.Width, Tile.Height);
                        spriteBatch.Draw(texture, tileRectangle, Color.White);
                    }
                }
            }
        }

        /// <summary>
        /// Only one branch runs per frame. While playing, the player moves first so the corner
        /// check and orb check see its new position. After a death, HandleDeath runs every frame
        /// until its delay ends. After reaching the exit, OnExitReached runs on each call.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (mPlayer.IsAlive && !mPlayer.ExitReached)
            {
                mPlayer.Update(gameTime);
                CheckPlayerPosition();
                MoveCamera(gameTime);
                if (Index > 0)
                {
                    MoveText(gameTime);
                }
                CheckOrbs();

                // The timer advances only during live play, so the death delay and finish time are
                // not counted.
                mLevelTimer += gameTime.ElapsedGameTime;
            }
            else if (!mPlayer.IsAlive)
            {
                HandleDeath(gameTime);
            }
            else if (mPlayer.ExitReached)
            {
                OnExitReached();
            }
        }

        /// <summary>
        /// Moves the camera one step along the current scroll direction. The step is rounded to
        /// whole pixels so the camera stays on pixel boundaries.
        /// </summary>
        private void MoveCamera(GameTime gameTime)
        {
            if (IsCameraAllowedToMove)
            {
                // Move the camera according to the player's direction.
                Vector2 velocity = Vector2.Zero;
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (mScrollDirection == ScrollDirection.Up)
                {
                    velocity.Y -= (float)Math.Round(mScrollSpeed * elapsed);
                }
                else if (mScrollDirection == ScrollDirection.Right)
                {
                    velocity.X += (float)Math.Round(mScrollSpeed * elapsed);
                }
                else if (mScrollDirection == ScrollDirection.Down)
                {
                    velocity.Y += (float)Math.Round(mScrollSpeed * elapsed);
                }
                else if (mScrollDirection == ScrollDirection.Left)
                {
                    velocity.X -= (float)Math.Round(mScrollSpeed * elapsed);
                }

                mCamera.Move(velocity);
            }
        }

        /// <summary>
        /// Two-stage look-ahead for direction-change tiles. The player's tile comes from its screen
        /// position plus the camera position, divided by the tile size and rounded. First the tile
        /// at the leading screen edge is tested, and a match marks the player as approaching a
        /// corner. After that, the tile one step closer is tested, and a match stops the camera.
        /// </summary>
        private void CheckPlayerPosition()
        {
            float playerXIndex = (float)Math.Round((mPlayer.Position.X + mCamera.Position.X) / Tile.Width);
            float playerYIndex = (float)Math.Round((mPlayer.Position.Y + mCamera.Position.Y) / Tile.Height);

            Vector2 currentTile = new Vector2(playerXIndex, playerYIndex);

            if (mScrollDirection == ScrollDirection.Up)
            {
                if (!mPlayer.IsApproachingCorner)
                {
                    // Rows from the player up to the top edge of the screen: a player at Y 250
                    // with 100-pixel tiles looks 3 rows up.
                    int offsetToTopTile = (int)Math.Ceiling(mPlayer.Position.Y / Tile.Height);

                    TileCollision tile = GetTileCollision((int)currentTile.X, (int)currentTile.Y - offsetToTopTile);

                    if (tile == TileCollision.ChangeDirectionLeft | tile == TileCollision.ChangeDirectionRight)
                    {
                        mPlayer.IsApproachingCorner = true;
                    }
                }
                else if (mPlayer.IsApproachingCorner && IsCameraAllowedToMove)
                {
                    int offsetToTopTile = (int)Math.Ceiling(mPlayer.Position.Y / Tile.Height) - 1;

                    TileCollision tile = GetTileCollision((int)currentTile.X, (int)currentTile.Y - offsetToTopTile);

                    if (tile == TileCollision.ChangeDirectionLeft | tile == TileCollision.ChangeDirectionRight)
                    {
                        IsCameraAllowedToMove = false;
                    }
                }
            }
            else if (mScrollDirection == ScrollDirection.Right)
            {
                if (!mPlayer.IsApproachingCorner)
                {
                    // Columns from the player to the right edge: with 9 tiles across and the
                    // player at X 150, it looks 9 - 2 = 7 columns right.
                    int offsetToRightTile = (int)mViewportTiles.X - (int)Math.Ceiling(mPlayer.Position.X / Tile.Width);

                    TileCollision tile = GetTileCollision((int)currentTile.X + offsetToRightTile, (int)currentTile.Y);

                    if (tile == TileCollision.ChangeDirectionLeft | tile == TileCollision.ChangeDirectionRight)
                    {
                        mPlayer.IsApproachingCorner = true;
                    }
                }
                else if (mPlayer.IsApproachingCorner && IsCameraAllowedToMove)
                {
                    int offsetToRightTile = ((int)mViewportTiles.X - 1) - (int)Math.Ceiling(mPlayer.Position.X / Tile.Width);

                    TileCollision tile = GetTileCollision((int)currentTile.X + offsetToRightTile, (int)currentTile.Y);

                    if (tile == TileCollision.ChangeDirectionLeft | tile == TileCollision.ChangeDirectionRight)
                    {
                        IsCameraAllowedToMove = false;
                    }
                }
            }
            else if (mScrollDirection == ScrollDirection.Down)
            {
                if (!mPlayer.IsApproachingCorner)
                {
                    // With 11 tiles down and the player at Y 100, it looks 11 - 1 = 10 rows below
                    // the player's tile; the second stage below uses 9.
                    int offsetToBottomTile = (int)mViewportTiles.Y - (int)Math.Ceiling(mPlayer.Position.Y / Tile.Height);

                    TileCollision tile = GetTileCollision((int)currentTile.X, (int)currentTile.Y + offsetToBottomTile);

                    if (tile == TileCollision.ChangeDirectionLeft | tile == TileCollision.ChangeDirectionRight)
                    {
                        mPlayer.IsApproachingCorner = true;
                    }
                }
                else if (mPlayer.IsApproachingCorner && IsCameraAllowedToMove)
                {
                    int offsetToBottomTile = ((int)mViewportTiles.Y - 1) - (int)Math.Ceiling(mPlayer.Position.Y / Tile.Height);

                    TileCollision tile = GetTileCollision((int)currentTile.X, (int)currentTile.Y + offsetToBottomTile);

                    if (tile == TileCollision.ChangeDirectionLeft | tile == TileCollision.ChangeDirectionRight)
                    {
                        IsCameraAllowedToMove = false;
                    }
                }
            }
            else if (mScrollDirection == ScrollDirection.Left)
            {
                if (!mPlayer.IsApproachingCorner)
                {
                    // Columns from the player to the left edge of the screen, mirroring the Up
                    // case.
                    int offsetToLeftTile = (int)Math.Ceiling(mPlayer.Position.X / Tile.Width);

                    TileCollision tile = GetTileCollision((int)currentTile.X - offsetToLeftTile, (int)currentTile.Y);

                    if (tile == TileCollision.ChangeDirectionLeft | tile == TileCollision.ChangeDirectionRight)
                    {
                        mPlayer.IsApproachingCorner = true;
                    }
                }
                else if (mPlayer.IsApproachingCorner && IsCameraAllowedToMove)
                {
                    int offsetToLeftTile = (int)Math.Ceiling(mPlayer.Position.X / Tile.Width) - 1;

                    TileCollision tile = GetTileCollision((int)currentTile.X - offsetToLeftTile, (int)currentTile.Y);

                    if (tile == TileCollision.ChangeDirectionLeft | tile == TileCollision.ChangeDirectionRight)
                    {
                        IsCameraAllowedToMove = false;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the text by speed times velocity, then grows the velocity, so the first frame
        /// after a reset moves it 0 and later frames move it faster. Level 3 text moves down until
        /// it passes the viewport height; other levels' text moves up until it passes 0.
        /// </summary>
        private void MoveText(GameTime gameTime)
        {
            if (Index == 3)
            {
                if (mTextPosition.Y <= mViewport.Height)
                {
                    mTextPosition.Y += mTextSpeed * (float)mTextVelocity;
                    mTextVelocity += gameTime.ElapsedGameTime.TotalSeconds;
                }
            }
            else
            {
                if (mTextPosition.Y >= 0)
                {
                    mTextPosition.Y -= mTextSpeed * (float)mTextVelocity;
                    mTextVelocity += gameTime.ElapsedGameTime.TotalSeconds;
                }
            }
        }

        /// <summary>
        /// Orbs already collected are skipped, so each orb plays its sound once per attempt. Only
        /// the width and height are reduced, so the player's box shrinks from its right and bottom
        /// edges.
        /// </summary>
        private void CheckOrbs()
        {
            foreach (var orb in mOrbs)
            {
                if (!orb.Collected)
                {
                    // The player isn't the full size of the tile so it's only fair that
                    // the collectables aren't full sized either.
                    Rectangle playerBounds = Player.GetPlayerBounds();
                    playerBounds.Width = playerBounds.Width - (Tile.Width / 10);
                    playerBounds.Height = playerBounds.Height - (Tile.Height / 10);

                    if (orb.BoundingRectangle.Intersects(playerBounds))
                    {
                        AudioManager.PlaySound("orb_collected");
                        orb.Collected = true;
                    }
                }
            }
        }

        public int Width
        {
            get { return tiles.GetLength(0); }
        }


        public int Height
        {
            get { return tiles.GetLength(1); }
        }

        /// <summary>
        /// Coordinates outside the map count as Impassable, so look-ahead probes past the edge
        /// return a value instead of throwing.
        /// </summary>
        public TileCollision GetTileCollision(int x, int y)
        {
            if (x < 0 || x >= Width)
            {
                return TileCollision.Impassable;
            }
            if (y < 0 || y >= Height)
            {
                return TileCollision.Impassable;
            }

            return tiles[x, y].Collision;
        }

        /// <summary>
        /// Pixel rectangle of tile (x, y) in world space, for example (2, 3) with 100 by 50 tiles
        /// gives X 200, Y 150, 100 by 50.
        /// </summary>
        public Rectangle GetTileBounds(int x, int y)
        {
            return new Rectangle(x * Tile.Width, y * Tile.Height, Tile.Width, Tile.Height);
        }

        /// <summary>
        /// Runs every frame while the player is dead. On the first frame after a death, an
        /// interstitial ad is shown when the attempt count is a multiple of 5, so at attempts 5, 10
        /// and so on. After 0.666 seconds (40 frames at 60 fps), all per-attempt state is reset.
        /// </summary>
        private void HandleDeath(GameTime gameTime)
        {
            if (mResetDelayTimer == TimeSpan.Zero)
            {
                if (Attempts % 5 == 0)
                {
                    AdManager.DisplayInterstitialAd();
                }
            }

            mResetDelayTimer += gameTime.ElapsedGameTime;

            if (mResetDelayTimer.TotalSeconds >= mResetDelay)
            {
                // Adds to the number of times the player has attempted the level.
                mAttemptCounter++;

                Camera.Reset();

                foreach (Orb orb in mOrbs)
                {
                    orb.Collected = false;
                }

                // Called before mPlayer.Reset, so the player is told of the direction change
                // first; the speed it sets is replaced by SetScrollSpeed further down.
                SetScrollDirection(mStartingScrollDirection);

                mPlayer.Reset(mStart, mStartingContactSurface);
                mTextPosition.Y = mTextStartingYPosition;

                // Levels 1 and 2 put the ad view at the bottom and level 3 puts it at the top;
                // level 0 leaves it where it is.
                if (Index == 1 || Index == 2)
                {
                    AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Bottom);
                }
                else if (Index == 3)
                {
                    AdManager.ChangeAdViewPosition((int)AdManager.AdPositions.Top);
                }

                mLevelTimer = TimeSpan.Zero;

                if (Index > 0)
                {
                    AudioManager.PlaySong(String.Format("level_{0}", mLevelIndex));
                }

                // Returning to zero re-arms the first-frame ad check for the next death.
                mResetDelayTimer = TimeSpan.Zero;

                // Restores the base scroll and background speeds, replacing the multiplier-based
                // speed from SetScrollDirection.
                SetScrollSpeed();

                mTextVelocity = 0;
                IsCameraAllowedToMove = true;
            }
        }

        /// <summary>
        /// Stops all audio, plays the completion song for every level except 0, and sets
        /// LevelFinished.
        /// </summary>
        private void OnExitReached()
        {
            AudioManager.StopSong();
            AudioManager.StopSounds();

            if (Index > 0)
            {
                AudioManager.PlaySong("level_completed");
            }

            LevelFinished = true;
        }

        /// <summary>
        /// Sets the direction and speed together, then lets the player react. The speed is the
        /// scaled base speed rounded to a whole number and multiplied by the player's
        /// ScrollMultiplier: a differential of 1.25 gives 918.75 → 919, and a multiplier of 1.5
        /// makes it 1378.5.
        /// </summary>
        public void SetScrollDirection(ScrollDirection direction)
        {
            mScrollDirection = direction;
            if (mScrollDirection == ScrollDirection.Left || mScrollDirection == ScrollDirection.Right)
            {
                mScrollSpeed = (float)(Math.Round(baseScrollSpeed * DisplayUtils.HorizontalResolutionDifferential) * mPlayer.ScrollMultiplier);
            }
            if (mScrollDirection == ScrollDirection.Up || mScrollDirection == ScrollDirection.Down)
            {
                mScrollSpeed = (float)(Math.Round(baseScrollSpeed * DisplayUtils.HorizontalResolutionDifferential) * mPlayer.ScrollMultiplier);
            }

            mPlayer.ChangeScrollDirection();
        }
    }
}
