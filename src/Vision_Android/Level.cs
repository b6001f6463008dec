/*
 * Runs one scrolling tile level: it builds a grid of tiles from a text stream (one character per
 * tile), places the player, orbs and camera, then advances and draws them every frame. The
 * constructor's order matters: tile size is fixed first, start parameters are chosen by level
 * index before the tiles are read, and the 'S' tile creates the camera and player that later steps
 * use. Each Update moves the player, checks whether a direction-change tile has come into view,
 * scrolls the camera and collects orbs. On death it waits briefly and resets the attempt; on exit
 * it records results. Best completion and collection percentages and the attempt count are kept in
 * the LevelData object.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Vision_Android
{
	class Level : IDisposable
	{
		/// <summary>
		/// Player start in screen pixels, relative to the camera; it is set by LoadStartTile and
		/// reused on every reset.
		/// </summary>
		private Vector2 mStart;
        private Camera mCamera;
        private ScrollDirection mScrollDirection;

        /// <summary>
        /// Camera scroll speed in pixels per second before scaling by the display's horizontal
        /// resolution differential.
        /// </summary>
        private float baseScrollSpeed = 735;

        private LevelData mLevelData;
        private TimeSpan mLevelTimer;

        /// <summary>
        /// Number of border tiles kept between the level edge and the view, used to offset the
        /// starting camera position.
        /// </summary>
        public const int mLevelBorder = 1;
        private ContentManager mContentManager;
        /// <summary>
        /// Indexed [column, row]; Width and Height read the two dimensions in that order.
        /// </summary>
        private Tile[,] tiles;

        private SpriteFont mLevelFont;
        private Vector2 mTextPosition;
		private float mTextStartingYPosition;
		private float mScrollSpeed;
		private float mDefaultScrollSpeed;
		private int mBackgroundSpeed;
		private int mDefaultBackgroundSpeed;
		private ScrollDirection mStartingScrollDirection;
		private ContactSurface mStartingContactSurface;
		private TimeSpan mLevelDuration;
		/// <summary>
		/// Accumulated seconds since the attempt-text started moving; it grows each frame, so the
		/// text speeds up.
		/// </summary>
		private double mTextVelocity;
		private float mTextSpeed;
		private float mTextScale;
		private int mTextOffset;
		/// <summary>
		/// Seconds to wait after death before the level resets.
		/// </summary>
		private double mResetDelay;
		private TimeSpan mResetDelayTimer = TimeSpan.Zero;

		public Viewport mViewport;
		/// <summary>
		/// Viewport size in whole tiles, rounded up so a partly visible tile counts as one.
		/// </summary>
		public Vector2 mViewportTiles;

		private Player mPlayer;
		private List<Orb> mOrbs = new List<Orb>();

		public ContentManager ContentManager
		{
			get
			{
				return mContentManager;
			}
		}
		public Player Player
		{
			get
			{
				return mPlayer;
			}
		}
		public Camera Camera
		{
			get
			{
				return mCamera;
			}
		}
		public ScrollDirection ScrollDirection
		{
			get
			{
				return mScrollDirection;
			}
			set
			{
				mScrollDirection = value;
			}
		}
		/// <summary>
		/// When false, MoveCamera leaves the camera still; CheckPlayerPosition clears it at a
		/// corner and HandleDeath sets it again.
		/// </summary>
		public bool IsCameraAllowedToMove
		{
			get;
			set;
		}

		public LevelData LevelData
        {
            get
            {
                return mLevelData;   
            }
            set
            {
                mLevelData = value;
            }
        }

		/// <summary>
		/// Index, Attempts and both percentages read and write the LevelData object, so mLevelData
		/// must be set first.
		/// </summary>
		public int Index
		{
			get
			{
				return mLevelData.Index;
			}
			set
			{
				mLevelData.Index = value;
			}
		}
		public int Attempts
		{
			get
			{
				return mLevelData.Attempts;
			}
			set
			{
				mLevelData.Attempts = value;
			}
		}
		public int PercentComplete
		{
			get
			{
				return mLevelData.PercentComplete;
			}
			set
			{
				mLevelData.PercentComplete = value;
			}
		}
		public int PercentCollected
		{
			get
			{
				return mLevelData.PercentCollected;
			}
			set
			{
				mLevelData.PercentCollected = value;
			}
		}
		/// <summary>
		/// Set by OnExitReached.
		/// </summary>
		public bool LevelFinished
        {
            get;
            set;
        }
		public float ScrollSpeed
		{
			get
			{
				return mScrollSpeed;
				}
			set
			{
				mScrollSpeed = value;
			}
		}
		public float DefaultScrollSpeed
		{
			get
			{
				return mDefaultScrollSpeed;
			}
			set
			{
				mDefaultScrollSpeed = value;
			}
		}
		public int BackgroundSpeed
		{
			get
			{
				return mBackgroundSpeed;
			}
			set
			{
				mBackgroundSpeed = value;
			}
		}
		public int DefaultBackgroundSpeed
		{
			get
			{
				return mDefaultBackgroundSpeed;
			}
			set
			{
				mDefaultBackgroundSpeed = value;
			}
		}
		public ScrollDirection StartingScrollDirection
		{
			get
			{
				return mStartingScrollDirection;
			}
		}
		public TimeSpan LevelDuration
		{
			get
			{
				return mLevelDuration;
			}
			set
			{
				mLevelDuration = value;
			}
		}

		public Level(ContentManager contentManager, Viewport viewport, Stream fileStream, int levelIndex, string levelPath)
		{
			mContentManager = contentManager;
			mViewport = viewport;

			SetTileDimensions();
			// For example, a 1920×1080 viewport on a display of the same size gives tiles of
			// 200×200 and 10 columns by ceil(5.4) = 6 rows.
			mViewportTiles = new Vector2((float)Math.Ceiling((double)mViewport.Width / Tile.Width),
				(float)Math.Ceiling((double)mViewport.Height / Tile.Height));

			mLevelData = new LevelData(levelIndex);
			// The first attempt is counted at load; HandleDeath counts each retry.
			mLevelData.Attempts++;
			// This must run before LoadTiles, because the 'S' tile builds the player with
			// mStartingContactSurface.
			SetLevelStartParameters();
			mScrollDirection = mStartingScrollDirection;
			LoadTiles(fileStream);
			IsCameraAllowedToMove = true;

			// The camera exists only after LoadTiles has read an 'S' tile, so this needs a start
			// tile in the file.
			Rectangle cameraBounds = new Rectangle(0, 0, Width * Tile.Width, Height * Tile.Height);
			mCamera.Bounds = cameraBounds;

			mLevelTimer = TimeSpan.Zero;
			LevelFinished = false;
			LoadFont();
			// Level 3 scrolls upward, so its attempt text starts at the top and moves down; the
			// others start at the bottom and move up.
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
			SetLevelDuration();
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
		/// TimeSpan.Parse reads days.hours:minutes:seconds, so level 1 lasts 81 s, level 2 98 s and
		/// level 3 120 s; index 0 and any other index keep TimeSpan.Zero.
		/// </summary>
		private void SetLevelDuration()
		{
			switch (Index)
			{
				case 0:
				default:
					break;
				case (1):
					mLevelDuration = TimeSpan.Parse("0.00:01:21.00");
					break;
				case (2):
					mLevelDuration = TimeSpan.Parse("0.00:01:38.00");
					break;
				case (3):
					mLevelDuration = TimeSpan.Parse("0.00:02:00.00");
					break;
			}
		}
		/// <summary>
		/// An index outside 0–3 leaves both fields at their enum defaults.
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
		/// Sets static Tile values, so the size is shared by every Level. Width is a tenth of 9.6
		/// across, and height divides the display height by 9.6 over the aspect ratio, which makes
		/// tiles square when the display and viewport match.
		/// </summary>
		private void SetTileDimensions()
		{
			Tile.Width = Convert.ToInt32(DisplayUtils.DisplayWidth / 9.6);
			Tile.Height = Convert.ToInt32(DisplayUtils.DisplayHeight / (9.6 / mViewport.AspectRatio));
			Tile.Size = new Vector2(Tile.Width, Tile.Height);
		}

		private void LoadTiles(Stream fileStream)
		{
			int width;
			List<string> lines = new List<string>();
			// The stream needs at least one line, because the first line's length fixes the width
			// every later line must match.
			using (StreamReader reader = new StreamReader(fileStream))
			{
				string line = reader.ReadLine();
				width = line.Length;
				while (line != null)
				{
					lines.Add(line);
					if (line.Length != width)
					{
						// lines.Count already includes the bad line, so the number it reports
						// counts from one.
						throw new Exception(String.Format("The length of line {0} is different from " +
							"all preceeding lines.", lines.Count));
					}
					line = reader.ReadLine();
				}
			}

			// The array can only be allocated after all lines are read, since the row count is not
			// known before.
			tiles = new Tile[width, lines.Count];
			
			for (int y = 0; y < Height; y++)
			{
				for (int x = 0; x < Width; x++)
				{
					// lines[y][x] reads row y, column x; the array stores it as [x, y].
					tiles[x, y] = LoadTile(lines[y][x], x, y);
				}
			}
		}

		/// <summary>
		/// Maps each map character to a tile; characters also carry side effects ('+' registers an
		/// orb, 'S' creates camera and player), and any unlisted character throws
		/// NotSupportedException.
		/// </summary>
		private Tile LoadTile(char tileType, int x, int y)
		{
			switch (tileType)
			{
				//Blank space
				case '.':
					return new Tile(null, TileCollision.Passable);

                case '1':
					return LoadTile("Walls/left", TileCollision.Impassable);

				// Border variants share art positions with walls but are Passable, so they are
				// drawn without blocking.
				case 'h':
					return LoadTile("Walls/Borders/left", TileCollision.Passable);

				case '2':
					return LoadTile("Walls/right", TileCollision.Impassable);

				case 'j':
					return LoadTile("Walls/Borders/right", TileCollision.Passable);

				case '3':
					return LoadTile("Walls/top", TileCollision.Impassable);

				case 'u':
					return LoadTile("Walls/Borders/top", TileCollision.Passable);

				case '4':
					return LoadTile("Walls/bottom", TileCollision.Impassable);

                case 'n':
					return LoadTile("Walls/Borders/bottom", TileCollision.Passable);

				//Condensed options
				case '(':
					return LoadTile("Walls/Corners/Inside/top_left", TileCollision.Impassable);

				case ')':
					return LoadTile("Walls/Corners/Inside/top_right", TileCollision.Impassable);

				case '<':
					return LoadTile("Walls/Corners/Inside/bottom_left", TileCollision.Impassable);

				case '>':
					return LoadTile("Walls/Corners/Inside/bottom_right", TileCollision.Impassable);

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

				// Wall-textured tiles that turn the scroll direction; 'J' and 'C' below do the
				// same with no texture.
				case '&':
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

				case 'J':
					return new Tile(null, TileCollision.ChangeDirectionLeft);

				case 'C':
					return new Tile(null, TileCollision.ChangeDirectionRight);

				case '!':
					return new Tile(null, TileCollision.Edge);

				//Obstacles
				case 'L':
					return LoadTile("Obstacles/Large/left", TileCollision.Obstacle);

				case 'R':
					return LoadTile("Obstacles/Large/right", TileCollision.Obstacle);

				case 'T':
					return LoadTile("Obstacles/Large/top", TileCollision.Obstacle);

				case 'B':
					return LoadTile("Obstacles/Large/bottom", TileCollision.Obstacle);

				case 'l':
					return LoadTile("Obstacles/Small/left", TileCollision.Obstacle);

				case 'r':
					return LoadTile("Obstacles/Small/right", TileCollision.Obstacle);

				case 't':
					return LoadTile("Obstacles/Small/top", TileCollision.Obstacle);

				case 'b':
					return LoadTile("Obstacles/Small/bottom", TileCollision.Obstacle);

				//Platforms
				case '0':
					return LoadTile("Platforms/platform", TileCollision.Platform);

				case '9':
					return LoadTile("Platforms/Ramps/top_left", TileCollision.TopLeftRamp);

				case '8':
					return LoadTile("Platforms/Ramps/top_right", TileCollision.TopRightRamp);

				case '7':
					return LoadTile("Platforms/Ramps/bottom_left", TileCollision.BottomLeftRamp);

				case '6':
					return LoadTile("Platforms/Ramps/bottom_right", TileCollision.BottomRightRamp);

				//Outside corners
				case '{':
					return LoadTile("Walls/Corners/Outside/top_left", TileCollision.Impassable);

				case '}':
					return LoadTile("Walls/Corners/Outside/top_right", TileCollision.Impassable);

				case '[':
					return LoadTile("Walls/Corners/Outside/bottom_left", TileCollision.Impassable);

				case ']':
					return LoadTile("Walls/Corners/Outside/bottom_right", TileCollision.Impassable);

				case '@':
					return LoadTile("Walls/Corners/Outside/Borders/top_left", TileCollision.Passable);

				case '~':
					return LoadTile("Walls/Corners/Outside/Borders/top_right", TileCollision.Passable);

				case '_':
					return LoadTile("Walls/Corners/Outside/Borders/bottom_left", TileCollision.Passable);

				case '#':
					return LoadTile("Walls/Corners/Outside/Borders/bottom_right", TileCollision.Passable);

				//Orbs
				case '+':
					return LoadOrb(x, y);

				//SpeedBoosts
				case '=':
					return LoadTile("SpeedBoosts/up", TileCollision.SpeedBoost);

				case 'A':
					return LoadTile("SpeedBoosts/right", TileCollision.SpeedBoost);

				case 'a':
					return LoadTile("SpeedBoosts/down", TileCollision.SpeedBoost);

				case 'i':
					return LoadTile("SpeedBoosts/left", TileCollision.SpeedBoost);

				//Starting point
				case 'S':
					return LoadStartTile(x, y);

				//Exit
				case 'E':
					return new Tile(null, TileCollision.Exit);

				case 'G':
					return new Tile(null, TileCollision.Jump);

				default:
					throw new NotSupportedException(String.Format("Unsupported tile type character '{0}'.", tileType));
			}
		}

		/// <summary>
		/// On level 3, assets other than borders and obstacles load a "_dark" variant: "Walls/left"
		/// becomes "Tiles/Walls/left_dark", while "Walls/Borders/left" stays
		/// "Tiles/Walls/Borders/left".
		/// </summary>
		private Tile LoadTile(string assetName, TileCollision tileCollision)
		{
			if (Index == 3)
			{
				if (assetName.Contains("Borders") || assetName.Contains("Obstacles"))
				{
					return new Tile(ContentManager.Load<Texture2D>(String.Format("Tiles/{0}", assetName)), tileCollision);
				}
				return new Tile(ContentManager.Load<Texture2D>(String.Format("Tiles/{0}_dark", assetName)), tileCollision);
			}

			return new Tile(ContentManager.Load<Texture2D>(String.Format("Tiles/{0}", assetName)), tileCollision);
		}

		private Tile LoadOrb(int x, int y)
		{
			// The orb stores a level-space pixel position, and the tile under it stays Passable.
			Vector2 orbPosition = new Vector2(x * Tile.Width, y * Tile.Height);
			mOrbs.Add(new Orb(this, orbPosition));
			return new Tile(null, TileCollision.Passable);
		}

		private Tile LoadStartTile(int x, int y)
		{
			// A second 'S' in the map throws here, because the first one already created the
			// player.
			if (mPlayer != null)
			{
				throw new NotSupportedException("A level may only have one starting point.");
			}

			// The camera's top-left is placed so the start tile shows at mStart. For example, on
			// level 1 with 'S' at column 5, row 7, the camera goes to (4·w, 6·h), one tile in from
			// the corner. Level 0 leaves 4 rows above and level 3 leaves 14.
			Vector2 cameraStart;
			switch (Index)
			{
				case 0:
					cameraStart = new Vector2((x - mLevelBorder) * Tile.Width, (y - 4) * Tile.Height);
					mStart = new Vector2(Tile.Width, 4 * Tile.Height);
				break;
				case 1:
				case 2:
					cameraStart = new Vector2((x - mLevelBorder) * Tile.Width, (y - mLevelBorder) * Tile.Height);
					mStart = new Vector2(Tile.Width, Tile.Height);
				break;
				case 3:
					cameraStart = new Vector2((x - mLevelBorder) * Tile.Width, (y - 14) * Tile.Height);
					mStart = new Vector2(Tile.Width, (mViewportTiles.Y - 3) * Tile.Height);
				break;
				default:
					// For other indices, mStart is never assigned and keeps its zero default.
					cameraStart = Vector2.Zero;
				break;
			}

			mCamera = new Camera(mViewport, cameraStart);

			if (mPlayer == null)
			{
                mPlayer = new Player(this, mStart, mStartingContactSurface);
            }
			return new Tile(null, TileCollision.Passable);
		}

		/// <summary>
		/// Text metrics scale with the vertical resolution differential: at 2.0 the speed is 21,
		/// the scale 1.5 and the offset 34 px per character.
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
			mTextOffset = Convert.ToInt32(17f * DisplayUtils.VerticalResolutionDifferential);
		}

		/// <summary>
		/// ContentManager.Unload releases every asset loaded through this content manager, not only
		/// this level's tiles.
		/// </summary>
		public void Dispose()
		{
			ContentManager.Unload();
		}

		/// <summary>
		/// Both axes use 735 times the horizontal resolution differential (for example, 1.5 gives
		/// 1102.5 px/s). The values are copied to the defaults so they can be restored later.
		/// </summary>
		private void SetScrollSpeed()
		{
			if (mStartingScrollDirection == ScrollDirection.Left ||
				mStartingScrollDirection == ScrollDirection.Right)
			{
				mScrollSpeed = baseScrollSpeed * DisplayUtils.HorizontalResolutionDifferential;
			}
			else
			{
				mScrollSpeed = baseScrollSpeed * DisplayUtils.HorizontalResolutionDifferential;
			}
			// Convert.ToInt32 rounds half to even, so a differential of 1.5 gives 2 and 2.5 gives
			// 2.
			mBackgroundSpeed = Convert.ToInt32(DisplayUtils.HorizontalResolutionDifferential);
			mDefaultScrollSpeed = mScrollSpeed;
			mDefaultBackgroundSpeed = mBackgroundSpeed;
		}

		/// <summary>
		/// Unlike GetTileCollision, this does no bounds check.
		/// </summary>
		public Tile GetTile(int x, int y)
		{
			return tiles[x, y];
		}

		public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// The first pass is drawn in level space through the camera's view matrix. Tiles come
			// first, so the player and orbs draw on top of them.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, 
				DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, mCamera.GetViewMatrix());
			DrawTiles(spriteBatch);
			mPlayer.Draw(gameTime, spriteBatch);
			foreach (Orb orb in mOrbs)
			{
				orb.Draw(gameTime, spriteBatch);
			}
			spriteBatch.End();

			// The attempt counter is drawn in screen space, with no matrix, and only on levels
			// above 0, while the text is still inside the screen.
			if (Index > 0)
			{
				if (Index == 3)
				{
					if (mTextPosition.Y <= DisplayUtils.DisplayHeight)
					{
						string attemptText;
						// Large counts are shown with 9999 or 999 subtracted; for example, 1200
						// attempts displays "ATTEMPT: 201".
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
							attemptText = "ATTEMPT: " + Attempts;
						}
						// Right-aligns by an estimate: "ATTEMPT: 12" has 11 characters, so with a
						// 17 px offset it starts 187 px from the right edge.
						mTextPosition.X = mViewport.Width - mTextOffset * attemptText.Length;
						Vector2 textCenter = new Vector2(0, mLevelFont.LineSpacing / 2);
						spriteBatch.Begin();
						spriteBatch.DrawString(mLevelFont, attemptText, mTextPosition, Color.White, 0,
							textCenter, mTextScale, SpriteEffects.None, 0);
						spriteBatch.End();
					}
				}
				else
				{
					if (mTextPosition.Y >= 0)
					{
						string attemptText;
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
							attemptText = "ATTEMPT: " + Attempts;
						}
						mTextPosition.X = mViewport.Width - (mTextOffset * attemptText.Length);
						Vector2 textCenter = new Vector2(0, mLevelFont.LineSpacing / 2);
						spriteBatch.Begin();
						spriteBatch.DrawString(mLevelFont, attemptText, mTextPosition, Color.White, 0,
							textCenter, mTextScale, SpriteEffects.None, 0);
						spriteBatch.End();
					}
				}
			}
		}

		/// <summary>
		/// Draws only the tiles under the camera. With camera Y = 450 and h = 200, min_row is 2 and
		/// max_row is 2 + 6 = 8 (clamped to the last row). The extra row covers a partly visible
		/// tile at the far edge.
		/// </summary>
		public void DrawTiles(SpriteBatch spriteBatch)
		{
		    int min_row = (int)Math.Floor(mCamera.Position.Y / Tile.Height);
		    int max_row = (int)Math.Min(min_row + mViewportTiles.Y, tiles.GetUpperBound(1));
		    int min_col = (int)Math.Floor(mCamera.Position.X / Tile.Width);
		    int max_col = (int)Math.Min(min_col + mViewportTiles.X, tiles.GetUpperBound(0));

			for (int y = min_row; y <= max_row; ++y)
			{
				for (int x = min_col; x <= max_col; ++x)
				{
					Texture2D texture = tiles[x, y].Texture;
					if (texture != null)
					{
						// The position is rounded to whole pixels so adjacent tiles meet without
						// gaps.
						Vector2 position = new Vector2(x, y) * Tile.Size;
						Rectangle tileRectangle = new Rectangle((int)Math.Round(position.X), (int)Math.Round(position.Y),
							Tile.Width, Tile.Height);
						spriteBatch.Draw(texture, tileRectangle, Color.White);
					}
					else
					{
						continue;
					}
				}
			}
		}

		/// <summary>
		/// A dead player goes to HandleDeath even if ExitReached is set, because the first test
		/// fails and !IsAlive is checked before ExitReached.
		/// </summary>
		public void Update(GameTime gameTime)
		{
			if (mPlayer.IsAlive && !mPlayer.ExitReached)
			{
				mPlayer.Update(gameTime);
				// The corner check runs before MoveCamera, so a stop set this frame takes effect
				// before the camera moves.
				CheckPlayerPosition();
				MoveCamera(gameTime);
				if (Index > 0)
				{
					MoveText(gameTime);
				}
				CheckOrbs();
				// Only time spent playing counts, which is what CalculatePercentageComplete
				// measures.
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
		/// Moves along one axis by a whole number of pixels per frame. At 735 px/s and 1/60 s,
		/// 12.25 rounds to 12.
		/// </summary>
		private void MoveCamera(GameTime gameTime)
		{
            if (IsCameraAllowedToMove)
            {
                Vector2 velocity = Vector2.Zero;
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (mScrollDirection == ScrollDirection.Up)
                {
                    velocity.Y -= (float)Math.Round((mScrollSpeed * elapsed));
                }
                else if (mScrollDirection == ScrollDirection.Right)
                {
                    velocity.X += (float)Math.Round((mScrollSpeed * elapsed));
                }
                else if (mScrollDirection == ScrollDirection.Down)
                {
                    velocity.Y += (float)Math.Round((mScrollSpeed * elapsed));
                }
                else if (mScrollDirection == ScrollDirection.Left)
                {
                    velocity.X -= (float)Math.Round((mScrollSpeed * elapsed));
                }
                mCamera.Move(velocity);
            }
		}

		/// <summary>
		/// Works in two stages. First, it watches the tile at the screen's leading edge in the
		/// scroll direction and flags the player as approaching a corner when a direction-change
		/// tile appears there. Then it watches one tile nearer and stops the camera when that tile
		/// arrives. Out-of-range lookups return Impassable and never trigger either stage.
		/// </summary>
		private void CheckPlayerPosition()
		{
			// Check ahead to see if we are approaching a corner
			float playerXIndex = (float)Math.Round((mPlayer.Position.X + mCamera.Position.X) / Tile.Width);
			float playerYIndex = (float)Math.Round((mPlayer.Position.Y + mCamera.Position.Y) / Tile.Height);
			Vector2 currentTile = new Vector2(playerXIndex, playerYIndex);

			if (mScrollDirection == ScrollDirection.Up)
			{
				if (mPlayer.IsApproachingCorner == false)
				{
					int row = (int)Math.Ceiling(mPlayer.Position.Y / Tile.Height);
					TileCollision tile = GetTileCollision((int)currentTile.X, (int)currentTile.Y - row);
					if (tile == TileCollision.ChangeDirectionRight || tile == TileCollision.ChangeDirectionLeft)
					{
						mPlayer.IsApproachingCorner = true;
					}
				}
				else if(mPlayer.IsApproachingCorner && IsCameraAllowedToMove)
				{
					int row = ((int)Math.Ceiling(mPlayer.Position.Y / Tile.Height)) -1;
					TileCollision tile = GetTileCollision((int)currentTile.X, (int)currentTile.Y - row);
					if(tile == TileCollision.ChangeDirectionRight || tile == TileCollision.ChangeDirectionLeft)
					{
						//Find the tile at the top of the screen and stop camera from moving
						IsCameraAllowedToMove = false;
					}
				}
			}
			else if (mScrollDirection == ScrollDirection.Right)
			{
				if (mPlayer.IsApproachingCorner == false)
				{
					int column = (int)mViewportTiles.X - (int)Math.Ceiling(mPlayer.Position.X / Tile.Width);

					TileCollision tile = GetTileCollision((int)currentTile.X + column, (int)currentTile.Y);
					if (tile == TileCollision.ChangeDirectionRight || 
						tile == TileCollision.ChangeDirectionLeft)
					{
						mPlayer.IsApproachingCorner = true;
					}
				}
				else if(mPlayer.IsApproachingCorner && IsCameraAllowedToMove)
				{
					int column = ((int)mViewportTiles.X - 1) - (int)Math.Ceiling(mPlayer.Position.X / Tile.Width);

					TileCollision tile = GetTileCollision((int)currentTile.X + column, (int)currentTile.Y);
					if (tile == TileCollision.ChangeDirectionRight || 
                        tile == TileCollision.ChangeDirectionLeft)
					{
						//Find the tile at the right of the screen and stop camera from moving
						IsCameraAllowedToMove = false;
					}
				}
			}
			else if (mScrollDirection == ScrollDirection.Down)
			{
				if (mPlayer.IsApproachingCorner == false)
				{
					// Counts rows from the player down to the bottom edge. With 6 viewport rows
					// and the player at Y = 200 with h = 200, row = 6 − 1 = 5.
					int row = (int)mViewportTiles.Y - (int)Math.Ceiling(mPlayer.Position.Y / Tile.Height);
					TileCollision tile = GetTileCollision((int)currentTile.X, (int)currentTile.Y + row);
					if (tile == TileCollision.ChangeDirectionRight || tile == TileCollision.ChangeDirectionLeft)
					{
						mPlayer.IsApproachingCorner = true;
					}
				}
				else if(mPlayer.IsApproachingCorner && IsCameraAllowedToMove)
				{
					// One row fewer than the first stage, so the camera stops as the direction
					// tile reaches the last full row.
					int row = ((int)mViewportTiles.Y -1) - (int)Math.Ceiling(mPlayer.Position.Y / Tile.Height);
					TileCollision tile = GetTileCollision((int)currentTile.X, (int)currentTile.Y + row);
					if (tile == TileCollision.ChangeDirectionRight || tile == TileCollision.ChangeDirectionLeft)
					{
						//Find the tile at the bottom of the screen and stop camera from moving
						IsCameraAllowedToMove = false;
					}
				}
			}
			else if (mScrollDirection == ScrollDirection.Left)
			{
				if (mPlayer.IsApproachingCorner == false)
				{
					int column = (int)Math.Ceiling(mPlayer.Position.X / Tile.Width);
					TileCollision tile = GetTileCollision((int)currentTile.X - column, (int)currentTile.Y);
					if (tile == TileCollision.ChangeDirectionRight ||
						tile == TileCollision.ChangeDirectionLeft)
					{
						mPlayer.IsApproachingCorner = true;
					}
				}
				else if (mPlayer.IsApproachingCorner && IsCameraAllowedToMove)
				{
					int column = (int)Math.Ceiling(mPlayer.Position.X / Tile.Width) - 1;
					TileCollision tile = GetTileCollision((int)currentTile.X - column, (int)currentTile.Y);
					if (tile == TileCollision.ChangeDirectionRight ||
						tile == TileCollision.ChangeDirectionLeft)
					{
						//Find the tile at the left of the screen and stop the camera from moving
						IsCameraAllowedToMove = false;
					}
				}
			}
		}

		/// <summary>
		/// Each frame moves the text by speed times accumulated seconds, so it starts still and
		/// accelerates; after 1 s at speed 10.5, it moves 10.5 px per frame. Movement stops once
		/// the text passes the screen edge.
		/// </summary>
		private void MoveText(GameTime gameTime)
		{
			if (Index == 3)
			{
				if (mTextPosition.Y <= mViewport.Height)
				{
					mTextPosition.Y += (mTextSpeed * (float)mTextVelocity);
					mTextVelocity += gameTime.ElapsedGameTime.TotalSeconds;
				}
			}
			else
			{
				if (mTextPosition.Y >= 0)
				{
					mTextPosition.Y -= (mTextSpeed * (float)mTextVelocity);
					mTextVelocity += gameTime.ElapsedGameTime.TotalSeconds;
				}
			}
		}

		private void CheckOrbs()
		{
			foreach (Orb orb in mOrbs)
			{
                if (orb.Collected == false)
                {
				    Rectangle playerBounds = Player.GetPlayerBounds();
                    // Only width and height shrink, so the player hitbox is trimmed by a tenth of
                    // a tile on its right and bottom sides.
                    playerBounds.Width -= Tile.Width / 10;
                    playerBounds.Height -= Tile.Height / 10;

                    if (orb.BoundingRectangle.Intersects(playerBounds))
                    {
                        AudioManager.PlaySound("orb_collected");
                        // Each orb is collected at most once per attempt, until HandleDeath clears
                        // the flags.
                        orb.Collected = true;
                    }
                }
			}
		}

		public int Width
		{
			get
			{
				return tiles.GetLength(0);
			}
		}
		public int Height
		{
			get
			{
				return tiles.GetLength(1);
			}
		}

        /// <summary>
        /// Anything outside the grid counts as Impassable, so the level edges behave as walls.
        /// </summary>
        public TileCollision GetTileCollision(int x, int y)
        {
            if (x < 0 || x >= Width || y < 0 || y >= Height)
            {
                return TileCollision.Impassable;
            }
            return tiles[x, y].Collision;
        }
		/// <summary>
		/// Returns a level-space pixel rectangle for the tile.
		/// </summary>
		public Rectangle GetTileBounds(int x, int y)
		{
			return new Rectangle(x * Tile.Width, y * Tile.Height, Tile.Width, Tile.Height);
		}

		private void HandleDeath(GameTime gameTime)
		{
			// Resetting waits until 0.666 s of game time has passed since death.
			mResetDelayTimer += gameTime.ElapsedGameTime;
			if (mResetDelayTimer.TotalSeconds >= mResetDelay)
			{
				// Best progress is recorded before the attempt counter increases and before the
				// timer and orbs are cleared.
				CalculateLevelData();
				mLevelData.Attempts++;

				Camera.Reset();
				foreach (Orb orb in mOrbs)
				{
					orb.Collected = false;
				}
				// This uses the player's current ScrollMultiplier, but SetScrollSpeed below then
				// sets the speed back to the base value.
				SetScrollDirection(mStartingScrollDirection);
				mPlayer.Reset(mStart, mStartingContactSurface);
				mTextPosition.Y = mTextStartingYPosition;
				mLevelTimer = TimeSpan.Zero;

				// Level 0's credits song is not restarted on reset.
				if (Index > 0)
				{
					AudioManager.PlaySong(String.Format("level_{0}", mLevelData.Index));
				}
				mResetDelayTimer = TimeSpan.Zero;
				SetScrollSpeed();
				mTextVelocity = 0;
				IsCameraAllowedToMove = true;
			}
		}

		private int CalculatePercentageComplete()
		{
			// For example, 40.5 s of an 81 s level gives 50; the result is capped at 100.
			double percentage = Math.Round((mLevelTimer.TotalSeconds * 100) / mLevelDuration.TotalSeconds);
			if (percentage >= 100)
			{
				return 100;
			}
			else
			{
				return (int)percentage;
			}
		}

		/// <summary>
		/// Runs on each Update in which the player is alive and at the exit. It stops all audio and
		/// plays the completion tune only above level 0.
		/// </summary>
		private void OnExitReached()
		{
			AudioManager.StopSong();
			AudioManager.StopSounds();
			if (Index > 0)
			{
				AudioManager.PlaySong("level_completed");
			}
			PercentComplete = 100;
			// This assigns the current collection directly, unlike CalculateLevelData, which keeps
			// the best value.
			PercentCollected = CalculatePercentageCollected();
			LevelFinished = true;
		}

		/// <summary>
		/// Both axis groups compute round(735 × differential) × ScrollMultiplier. Math.Round rounds
		/// half to even, so 1102.5 gives 1102, and a multiplier of 1 keeps 1102. The player is then
		/// told about the new direction.
		/// </summary>
		public void SetScrollDirection(ScrollDirection direction)
		{
			mScrollDirection = direction;
			if (mScrollDirection == ScrollDirection.Left ||
                mScrollDirection == ScrollDirection.Right)
			{
                mScrollSpeed = ((float)(Math.Round(baseScrollSpeed * DisplayUtils.HorizontalResolutionDifferential)) * mPlayer.ScrollMultiplier);
			}
            if (mScrollDirection == ScrollDirection.Down ||
                mScrollDirection == ScrollDirection.Up)
			{
                mScrollSpeed = ((float)(Math.Round(baseScrollSpeed * DisplayUtils.HorizontalResolutionDifferential)) * mPlayer.ScrollMultiplier);
			}
            mPlayer.ChangeScrollDirection();
		}

		public int CalculatePercentageCollected()
		{
			int collected = 0;
			int totalOrbs = mOrbs.Count;
			// A level with no orbs counts as fully collected.
			if (totalOrbs == 0)
			{
				return 100;
			}

			foreach (Orb orb in mOrbs)
			{
				if (orb.Collected == true)
				{
					collected += 1;
				}
			}
			// For example, 2 of 3 orbs gives 66.67, which rounds to 67.
			double percentage = Math.Round((100* collected) / (double)totalOrbs);
			if (percentage >=100)
			{
				return 100;
			}
			else
			{
				return (int)percentage;
			}
		}

		/// <summary>
		/// Keeps the best completion and the best collection separately, so they may come from
		/// different attempts.
		/// </summary>
		public void CalculateLevelData()
		{
			int percent = CalculatePercentageComplete();
			if (percent > mLevelData.PercentComplete)
			{
				mLevelData.PercentComplete = percent;
			}
			int percentCollected = CalculatePercentageCollected();
			if (percentCollected > mLevelData.PercentCollected)
			{
				mLevelData.PercentCollected = percentCollected;
			}
		}
	}
}
