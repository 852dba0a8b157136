/*
 * Lays out rock obstacle groups procedurally along a long horizontal course, and keeps only the
 * chunks near the camera switched on. The constructor turns mask textures into convex collision
 * outlines and day and night sprites, and pre-fills a list of 1200 chunks. Generation runs either
 * all at once through CreateWorld or a chunk at a time through repeated Step calls. Both pick a
 * group type from the current level and the previous group's class, call CreateGroup to place its
 * rocks and file the group into a chunk, then move mBaseX forward by a random gap. The fields
 * mBaseX, mEndX, mFarthestX, mLevel, mGroups, mBreatherDelay and mLastGroup carry this state from
 * one group to the next. Update then chooses up to seven chunks around the camera focus, and Draw
 * renders only those.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Farseer.Common;
using Farseer.Factories;
using Farseer.Dynamics;
using Farseer.Dynamics.Joints;
using Farseer.Common.Decomposition;
using EasyStorage;

namespace LorreNor.KingSwing
{
	/// <summary>
	/// Procedurally generates obstacles (rocks) for the player to jump.
	/// </summary>
	public class RockManager
	{
		#region Constants
		
		/// <summary>
		/// Level width in seconds.
		/// </summary>
		public const int LevelWidth = 100;			// 100 seconds

		/// <summary>
		/// Maximum level in minutes.
		/// </summary>
		public const int MaxLevel = 120;			// 2 hours

		/// <summary>
		/// Simulation chunk width.
		/// </summary>
		public const float SimChunkWidth = 10f;		

		/// <summary>
		/// Display chunk width in pixels.
		/// </summary>
		public const float DisplayChunkWidth = 500f;

		/// <summary>
		/// Maximum number of chunks.
		/// </summary>
		public const float MaxChunks = LevelWidth * MaxLevel / SimChunkWidth;

		/// <summary>
		/// Total simulation width.
		/// </summary>
		public const float TotalSimWidth = 12000f;

		/// <summary>
		/// Total display width.
		/// </summary>
		public const float TotalDisplayWidth = 600000f;
		/// <summary>
		/// Multiplier form of 1/500, so a display X times this gives its display chunk index. The
		/// display and sim chunk widths (500 and 10) keep the same 50-to-1 ratio as
		/// TotalDisplayWidth to TotalSimWidth. Lookups by display X in CreateGroup and by sim X in
		/// FindSpawnPosition land on the same chunk only while that ratio holds.
		/// </summary>
		public const float InvChunkWidth = 1 / DisplayChunkWidth;
		#endregion

		#region Assets
		/// <summary>
		/// Convex pieces of each rock outline, in sim units and centered on the sprite origin,
		/// built once in the constructor. Every Rock is constructed with a reference to this
		/// manager.
		/// </summary>
		public readonly List<Vertices> LargeVertices;
		public readonly List<Vertices> LargeAltVertices;
		public readonly List<Vertices> MediumVertices;
		public readonly List<Vertices> MediumAltVertices;
		public readonly List<Vertices> SmallVertices;
		public readonly List<Vertices> SmallAltVertices;
		public readonly List<Vertices> TinyVertices;
		public readonly List<Vertices> TinyAltVertices;
		public readonly List<Vertices> BreatherVertices;

		/// <summary>
		/// Each day sprite takes its frame size and centre origin from the matching mask texture,
		/// not from the day art.
		/// </summary>
		public readonly Sprite LargeDaySprite;
		public readonly Sprite LargeAltDaySprite;
		public readonly Sprite MediumDaySprite;
		public readonly Sprite MediumAltDaySprite;
		public readonly Sprite SmallDaySprite;
		public readonly Sprite SmallAltDaySprite;
		public readonly Sprite TinyDaySprite;
		public readonly Sprite TinyAltDaySprite;
		public readonly Sprite BreatherDaySprite;

		/// <summary>
		/// Night sprites reuse the same mask sizes and origins as the day ones, so one set of
		/// collision vertices fits both looks.
		/// </summary>
		public readonly Sprite LargeNightSprite;
		public readonly Sprite LargeAltNightSprite;
		public readonly Sprite MediumNightSprite;
		public readonly Sprite MediumAltNightSprite;
		public readonly Sprite SmallNightSprite;
		public readonly Sprite SmallAltNightSprite;
		public readonly Sprite TinyNightSprite;
		public readonly Sprite TinyAltNightSprite;
		public readonly Sprite BreatherNightSprite;
		#endregion

		#region Constants
		private const float LowOffset = 12.96f;
		private const float MediumOffset = 20.16f;
		private const float HighOffset = 27.36f;
		private const float VeryHighOffset = 34.56f;
		private const float SuperHighOffset = 41.76f;
		private const float BreatherOffset = 16.56f;
		#endregion

		#region Fields
		/// <summary>
		/// Difficulty level, recomputed from mFarthestX before each group at one level per 100 sim
		/// units. For example, mFarthestX 250 gives 250 * 0.01 + 1 = level 3.
		/// </summary>
		private int mLevel;
		/// <summary>
		/// X that the next group's first rock is based on. It starts at 4 to 6 and becomes mEndX
		/// plus a random gap after each group; generation stops once it passes TotalSimWidth.
		/// </summary>
		private float mBaseX;
		/// <summary>
		/// Right edge of the first rock of the most recent group, set in CreateGroup and used as
		/// the start of the next gap.
		/// </summary>
		private float mEndX;
		/// <summary>
		/// Rightmost extent reached so far. It drives mLevel, and in Step it also decides when a
		/// chunk boundary has been crossed.
		/// </summary>
		private float mFarthestX;
		/// <summary>
		/// Groups created since the last breather. When it equals mBreatherDelay a Breather group
		/// is placed and the count restarts at 0.
		/// </summary>
		private int mGroups;
		/// <summary>
		/// Count of all groups created; zero selects the fixed opening group in Step and
		/// CreateWorld.
		/// </summary>
		private int mTotalGroups;
		private int mBreatherDelay;
		private float mDistanceToNextGroup;
		/// <summary>
		/// Pre-filled with MaxChunks entries, so a chunk index is also its list position.
		/// CreateGroup may append more at the end.
		/// </summary>
		private List<Chunk> mChunks;
		/// <summary>
		/// Scratch list refilled and emptied by every Update call; capacity 7 matches the -3..+3
		/// window around the camera.
		/// </summary>
		private List<Chunk> mPendingChunks;
		private List<Chunk> mVisibleChunks;
		/// <summary>
		/// Previous group. Its Type steers the choice of the next group, and its right edge is the
		/// line that new rocks are pushed past. It is null only before the first group.
		/// </summary>
		private RockGroup mLastGroup;
		#endregion

		#region Properties
		/// <summary>
		/// Set by Step to the index of the sim chunk holding mFarthestX plus one, that is, how many
		/// 10-unit chunks are in use.
		/// </summary>
		public int UsedChunkCount { get; private set; }
		#endregion

		#region Initialization
		/// <summary>
		/// Order matters here: the sprites must exist before the vertex translation below, which
		/// reads their origins.
		/// </summary>
		public RockManager()
		{
			mLevel = 1;
			mChunks = new List<Chunk>();
			mPendingChunks = new List<Chunk>(7);
			mVisibleChunks = new List<Chunk>(7);


			// Mask textures define each rock shape and feed both sprite sizing and the collision
			// outlines.
			Texture lLargeTexture = Texture.Load("Environment/Rock/Mask/Rock4x5");
			Texture lLargeAltTexture = Texture.Load("Environment/Rock/Mask/Rock4x4");
			Texture lMediumTexture = Texture.Load("Environment/Rock/Mask/Rock4x3");
			Texture lMediumAltTexture = Texture.Load("Environment/Rock/Mask/Rock3x4");
			Texture lSmallTexture = Texture.Load("Environment/Rock/Mask/Rock3x3");
			Texture lSmallAltTexture = Texture.Load("Environment/Rock/Mask/Rock2x3");
			Texture lTinyTexture = Texture.Load("Environment/Rock/Mask/Rock2x2");
			Texture lTinyAltTexture = Texture.Load("Environment/Rock/Mask/Rock1x2");
			Texture lBreatherTexture = Texture.Load("Environment/Rock/Mask/Rock8x2");

			// Origin is half the mask size, so each sprite is drawn around its centre.
			LargeDaySprite = new Sprite(null, Texture.Load("Environment/Rock/Day/Rock4x5"), lLargeTexture.Size, lLargeTexture.Size / 2);
			LargeAltDaySprite = new Sprite(null, Texture.Load("Environment/Rock/Day/Rock4x4"), lLargeAltTexture.Size, lLargeAltTexture.Size / 2);
			MediumDaySprite = new Sprite(null, Texture.Load("Environment/Rock/Day/Rock4x3"), lMediumTexture.Size, lMediumTexture.Size / 2);
			MediumAltDaySprite = new Sprite(null, Texture.Load("Environment/Rock/Day/Rock3x4"), lMediumAltTexture.Size, lMediumAltTexture.Size / 2);
			SmallDaySprite = new Sprite(null, Texture.Load("Environment/Rock/Day/Rock3x3"), lSmallTexture.Size, lSmallTexture.Size / 2);
			SmallAltDaySprite = new Sprite(null, Texture.Load("Environment/Rock/Day/Rock2x3"), lSmallAltTexture.Size, lSmallAltTexture.Size / 2);
			TinyDaySprite = new Sprite(null, Texture.Load("Environment/Rock/Day/Rock2x2"), lTinyTexture.Size, lTinyTexture.Size / 2);
			TinyAltDaySprite = new Sprite(null, Texture.Load("Environment/Rock/Day/Rock1x2"), lTinyAltTexture.Size, lTinyAltTexture.Size / 2);
			BreatherDaySprite = new Sprite(null, Texture.Load("Environment/Rock/Day/Rock8x2"), lBreatherTexture.Size, lBreatherTexture.Size / 2);

			LargeNightSprite = new Sprite(null, Texture.Load("Environment/Rock/Night/Rock4x5"), lLargeTexture.Size, lLargeTexture.Size / 2);
			LargeAltNightSprite = new Sprite(null, Texture.Load("Environment/Rock/Night/Rock4x4"), lLargeAltTexture.Size, lLargeAltTexture.Size / 2);
			MediumNightSprite = new Sprite(null, Texture.Load("Environment/Rock/Night/Rock4x3"), lMediumTexture.Size, lMediumTexture.Size / 2);
			MediumAltNightSprite = new Sprite(null, Texture.Load("Environment/Rock/Night/Rock3x4"), lMediumAltTexture.Size, lMediumAltTexture.Size / 2);
			SmallNightSprite = new Sprite(null, Texture.Load("Environment/Rock/Night/Rock3x3"), lSmallTexture.Size, lSmallTexture.Size / 2);
			SmallAltNightSprite = new Sprite(null, Texture.Load("Environment/Rock/Night/Rock2x3"), lSmallAltTexture.Size, lSmallAltTexture.Size / 2);
			TinyNightSprite = new Sprite(null, Texture.Load("Environment/Rock/Night/Rock2x2"), lTinyTexture.Size, lTinyTexture.Size / 2);
			TinyAltNightSprite = new Sprite(null, Texture.Load("Environment/Rock/Night/Rock1x2"), lTinyAltTexture.Size, lTinyAltTexture.Size / 2);
			BreatherNightSprite = new Sprite(null, Texture.Load("Environment/Rock/Night/Rock8x2"), lBreatherTexture.Size, lBreatherTexture.Size / 2);

			// Extract collision data
			uint[] rawLargeData = new uint[lLargeTexture.Length];
			uint[] rawLargeAltData = new uint[lLargeAltTexture.Length];
			uint[] rawMediumData = new uint[lMediumTexture.Length];
			uint[] rawMediumAltData = new uint[lMediumAltTexture.Length];
			uint[] rawSmallData = new uint[lSmallTexture.Length];
			uint[] rawSmallAltData = new uint[lSmallAltTexture.Length];
			uint[] rawTinyData = new uint[lTinyTexture.Length];
			uint[] rawTinyAltData = new uint[lTinyAltTexture.Length];
			uint[] rawBreatherData = new uint[lBreatherTexture.Length];

			lLargeTexture.GetData(rawLargeData);
			lLargeAltTexture.GetData(rawLargeAltData);
			lMediumTexture.GetData(rawMediumData);
			lMediumAltTexture.GetData(rawMediumAltData);
			lSmallTexture.GetData(rawSmallData);
			lSmallAltTexture.GetData(rawSmallAltData);
			lTinyTexture.GetData(rawTinyData);
			lTinyAltTexture.GetData(rawTinyAltData);
			lBreatherTexture.GetData(rawBreatherData);

			// Outlines are traced from the raw pixel arrays; the width tells the tracer where each
			// pixel row ends.
			Vertices lLargeVertices = PolygonTools.CreatePolygon(rawLargeData, lLargeTexture.Width, false);
			Vertices lLargeAltVertices = PolygonTools.CreatePolygon(rawLargeAltData, lLargeAltTexture.Width, false);
			Vertices lMediumVertices = PolygonTools.CreatePolygon(rawMediumData, lMediumTexture.Width, false);
			Vertices lMediumAltVertices = PolygonTools.CreatePolygon(rawMediumAltData, lMediumAltTexture.Width, false);
			Vertices lSmallVertices = PolygonTools.CreatePolygon(rawSmallData, lSmallTexture.Width, false);
			Vertices lSmallAltVertices = PolygonTools.CreatePolygon(rawSmallAltData, lSmallAltTexture.Width, false);
			Vertices lTinyVertices = PolygonTools.CreatePolygon(rawTinyData, lTinyTexture.Width, false);
			Vertices lTinyAltVertices = PolygonTools.CreatePolygon(rawTinyAltData, lTinyAltTexture.Width, false);
			Vertices lBreatherVertices = PolygonTools.CreatePolygon(rawBreatherData, lBreatherTexture.Width, false);

			// Shift each outline so the sprite centre becomes the shape origin, matching how the
			// sprite is placed.
			lLargeVertices.Translate(-LargeDaySprite.Origin);
			lLargeAltVertices.Translate(-LargeAltDaySprite.Origin);
			lMediumVertices.Translate(-MediumDaySprite.Origin);
			lMediumAltVertices.Translate(-MediumAltDaySprite.Origin);
			lSmallVertices.Translate(-SmallDaySprite.Origin);
			lSmallAltVertices.Translate(-SmallAltDaySprite.Origin);
			lTinyVertices.Translate(-TinyDaySprite.Origin);
			lTinyAltVertices.Translate(-TinyAltDaySprite.Origin);
			lBreatherVertices.Translate(-BreatherDaySprite.Origin);

			// One display unit converted to sim units on both axes; scaling by it moves the
			// outlines from pixels into physics units.
			Vector2 lScale = Units.ToSimUnits(Vector2.One);
			lLargeVertices.Scale(ref lScale);
			lLargeAltVertices.Scale(ref lScale);
			lMediumVertices.Scale(ref lScale);
			lMediumAltVertices.Scale(ref lScale);
			lSmallVertices.Scale(ref lScale);
			lSmallAltVertices.Scale(ref lScale);
			lTinyVertices.Scale(ref lScale);
			lTinyAltVertices.Scale(ref lScale);
			lBreatherVertices.Scale(ref lScale);

			// Split each outline into convex pieces, since Farseer polygon shapes must be convex.
			LargeVertices = BayazitDecomposer.ConvexPartition(lLargeVertices);
			LargeAltVertices = BayazitDecomposer.ConvexPartition(lLargeAltVertices);
			MediumVertices = BayazitDecomposer.ConvexPartition(lMediumVertices);
			MediumAltVertices = BayazitDecomposer.ConvexPartition(lMediumAltVertices);
			SmallVertices = BayazitDecomposer.ConvexPartition(lSmallVertices);
			SmallAltVertices = BayazitDecomposer.ConvexPartition(lSmallAltVertices);
			TinyVertices = BayazitDecomposer.ConvexPartition(lTinyVertices);
			TinyAltVertices = BayazitDecomposer.ConvexPartition(lTinyAltVertices);
			BreatherVertices = BayazitDecomposer.ConvexPartition(lBreatherVertices);

			// Creates 1200 empty chunks (MaxChunks = 100 * 120 / 10), one per 10 sim units of
			// TotalSimWidth. Indices computed anywhere on the course then already exist.
			for (int i = 0; i < MaxChunks; ++i)
			{
				mChunks.Add(new Chunk());
			}

			// Random start X and first breather delay. RNG.Next(5, 15) is the same range used
			// again for levels up to 5.
			mBaseX = RNG.NextFloat(4f, 6f);
			mBreatherDelay = RNG.Next(5, 15);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Updates the visible chunks.
		/// </summary>
		/// <param name="camera"></param>
		public void Update(Camera camera)
		{
			// Determine which chunks to draw.
			Vector2 lFocus = Units.ToDisplayUnits(camera.Focus);
			// The cast truncates toward zero. Focus X 1750 gives chunk 3, so chunks 0 to 6 are
			// gathered; focus X 200 gives chunk 0, the negative indices return null, and only 4
			// chunks are gathered.
			int lCurrentChunk = (int)(lFocus.X / DisplayChunkWidth);

            // Get chunks to draw.
            for (int i = -3; i <= 3; ++i)
            {
                Chunk lChunk = GetChunk(lCurrentChunk + i);
                if (lChunk != null)
                {
                    mPendingChunks.Add(lChunk);
                }
            }

			// Disable old chunks.
			foreach (var lChunk in mVisibleChunks)
			{
				// Only chunks leaving the window are disabled. Chunks present in both the old and
				// new sets are never set false, because the loop below enables them again.
				if (mPendingChunks.Contains(lChunk) == false)
				{
					lChunk.Enabled = false;
				}
			}

			// Swap new chunks
			mVisibleChunks.Clear();
			foreach (var lChunk in mPendingChunks)
			{
				lChunk.Enabled = true;
				mVisibleChunks.Add(lChunk);
			}
			// Cleared so that the next Update starts from an empty pending list.
			mPendingChunks.Clear();
		}

        /// <summary>
        /// Renders the visible chunks.
        /// </summary>
		/// <param name="graphics"></param>
        /// <param name="camera"></param>
		public void Draw(Graphics graphics, Camera camera)
		{
            // Renders only the chunks chosen by the last Update; before any Update the list is
            // empty and nothing is drawn.
            foreach (Chunk lChunk in mVisibleChunks)
            {
                lChunk.Draw(graphics);
            }
        }

		/// <summary>
		/// Generates groups until the farthest edge moves into a new 10-unit sim chunk, so each
		/// call adds about one chunk of course. Returns true once mBaseX is past TotalSimWidth,
		/// with nothing more made. Returns false after a chunk boundary is crossed.
		/// </summary>
		public bool Step()
		{
			// Chunk number is mFarthestX times 0.1 (one over SimChunkWidth), plus one. For
			// example, mFarthestX 37 gives 4, and the loop runs until mFarthestX reaches 40 or
			// more, giving 5.
			int lOldChunk = (int)(mFarthestX * 0.1f) + 1;
			int lCurrentChunk = lOldChunk;

			while (lCurrentChunk == lOldChunk)
			{
				if (mBaseX > TotalSimWidth)
					return true;

				mLevel = (int)(mFarthestX * 0.01f) + 1;

				if (mTotalGroups == 0)
				{
					// Step opens with a High group, while CreateWorld opens with an Alt group.
					CreateGroup(RockGroupType.High);
					mGroups++;
				}
				else
				{
					// On a breather, mGroups is reset and not incremented, so the next count
					// starts after the breather. The new delay range moves up by 2 per level band:
					// 5-15 up to level 5, and 13-23 beyond level 20.
					if (mGroups == mBreatherDelay)
					{
						mGroups = 0;

						if (mLevel <= 5)
							mBreatherDelay = RNG.Next(5, 15);
						else if (mLevel <= 10)
							mBreatherDelay = RNG.Next(7, 17);
						else if (mLevel <= 15)
							mBreatherDelay = RNG.Next(9, 19);
						else if (mLevel <= 20)
							mBreatherDelay = RNG.Next(11, 21);
						else
							mBreatherDelay = RNG.Next(13, 23);

						CreateGroup(RockGroupType.Breather);
					}
					else
					{
						// Types not listed here (Medium, HighAlt and Breather) leave the class as
						// None, which gets each selector's widest table.
						GroupClass lastGroupClass = GroupClass.None;

						if (mLastGroup.Type == RockGroupType.Low)
							lastGroupClass = GroupClass.Low;
						else if (mLastGroup.Type == RockGroupType.High)
							lastGroupClass = GroupClass.High;
						else if (mLastGroup.Type == RockGroupType.LowAlt
							|| mLastGroup.Type == RockGroupType.MediumAlt
							|| mLastGroup.Type == RockGroupType.Alt
							|| mLastGroup.Type == RockGroupType.BreatherAlt)
							lastGroupClass = GroupClass.Alt;

						// Level bands: 1-3 very easy, 4-5 easy, 6-10 medium, 11-15 hard, 16 and up
						// very hard.
						if (mLevel < 4)
							CreateVeryEasyGroup(lastGroupClass);
						else if (mLevel <= 5)
							CreateEasyGroup(lastGroupClass);
						else if (mLevel <= 10)
							CreateMediumGroup(lastGroupClass);
						else if (mLevel <= 15)
							CreateHardGroup(lastGroupClass);
						else
							CreateVeryHardGroup(lastGroupClass);

						mGroups++;
					}
				}

				mTotalGroups++;

				// Gap bounds are in display units and converted to sim units below. Level 3 gives
				// 400 + 3*50*0.8 = 520 to 720. Level 6 drops to 490 to 690 because the factor
				// falls to 0.3. Level 12 gives 570 to 770, and level 20 gives 600 to 950.
				float lLower = 0;
				float lUpper = 0;

				if (mLevel <= 5)
				{
					lLower = 400 + mLevel * 50 * 0.80f;
					lUpper = 600 + mLevel * 50 * 0.80f;
				}
				else if (mLevel <= 10)
				{
					lLower = 400 + mLevel * 50 * 0.30f;
					lUpper = 600 + mLevel * 50 * 0.30f;
				}
				else if (mLevel <= 15)
				{
					lLower = 450 + mLevel * 50 * 0.20f;
					lUpper = 650 + mLevel * 50 * 0.20f;
				}
				else
				{
					lLower = 600;
					lUpper = 850 + 25 * (mLevel - 16);
				}

				lLower = Units.ToSimUnits(lLower);
				lUpper = Units.ToSimUnits(lUpper);

				mDistanceToNextGroup = RNG.NextFloat(lLower, lUpper);
				// The gap is measured from the right edge of the new group's first rock (mEndX),
				// not from its last rock.
				mBaseX = mEndX + mDistanceToNextGroup;

				// Step takes only the first rock's right edge, while CreateWorld takes the largest
				// right edge over all rocks of the group.
				mFarthestX = mLastGroup.Rocks[0].BoundingBox.Right;

				lCurrentChunk = (int)(mFarthestX * 0.1f) + 1;

				this.UsedChunkCount = lCurrentChunk;
			}

			return false;
		}

        /// <summary>
        ///  Creates a random world probabilistically.
        /// </summary>
        public void CreateWorld()
        {
			// Runs the same selection and gap logic as Step without stopping at chunk boundaries.
			// It continues from whatever state earlier calls left, and stops once mBaseX passes
			// TotalSimWidth.
			while (true)
			{
				mLevel = (int)(mFarthestX * 0.01f) + 1;

				if (mBaseX > TotalSimWidth)
					break;

                if (mTotalGroups == 0)
                {
					CreateGroup(RockGroupType.Alt);				
					mGroups++;
				}
				else
				{
					if (mGroups == mBreatherDelay)
					{
						mGroups = 0;

						if (mLevel <= 5)
							mBreatherDelay = RNG.Next(5, 15);
						else if (mLevel <= 10)
							mBreatherDelay = RNG.Next(7, 17);
						else if (mLevel <= 15)
							mBreatherDelay = RNG.Next(9, 19);
						else if (mLevel <= 20)
							mBreatherDelay = RNG.Next(11, 21);
						else
							mBreatherDelay = RNG.Next(13, 23);

						CreateGroup(RockGroupType.Breather);
					}
					else
					{
						GroupClass lastGroupClass = GroupClass.None;

						if (mLastGroup.Type == RockGroupType.Low)
							lastGroupClass = GroupClass.Low;
						else if (mLastGroup.Type == RockGroupType.High)
							lastGroupClass = GroupClass.High;
						else if (mLastGroup.Type == RockGroupType.LowAlt
							|| mLastGroup.Type == RockGroupType.MediumAlt
							|| mLastGroup.Type == RockGroupType.Alt
							|| mLastGroup.Type == RockGroupType.BreatherAlt)
							lastGroupClass = GroupClass.Alt;

						if (mLevel < 4)
							CreateVeryEasyGroup(lastGroupClass);
						else if (mLevel <= 5)
							CreateEasyGroup(lastGroupClass);
						else if (mLevel <= 10)
							CreateMediumGroup(lastGroupClass);
						else if (mLevel <= 15)
							CreateHardGroup(lastGroupClass);
						else
							CreateVeryHardGroup(lastGroupClass);

						mGroups++;
					}
				}

				mTotalGroups++;

                float lLower = 0;
                float lUpper = 0;

				if (mLevel <= 5)
				{
					lLower = 400 + mLevel * 50 * 0.80f;
					lUpper = 600 + mLevel * 50 * 0.80f;
				}
				else if (mLevel <= 10)
				{
					lLower = 400 + mLevel * 50 * 0.30f;
					lUpper = 600 + mLevel * 50 * 0.30f;
				}
				else if (mLevel <= 15)
				{
					lLower = 450 + mLevel * 50 * 0.20f;
					lUpper = 650 + mLevel * 50 * 0.20f;
				}
				else
				{
					lLower = 600;
					lUpper = 850 + 25 * (mLevel - 16);
				}

				lLower = Units.ToSimUnits(lLower);
				lUpper = Units.ToSimUnits(lUpper);

                // mFarthestX only grows: it takes the largest right edge of any rock in the new
                // group.
                for (int i = 0; i < mLastGroup.Rocks.Count; ++i)
                {
                    Rock lRock = mLastGroup.Rocks[i];
                    RectangleF lBound = lRock.BoundingBox;
                    if (lBound.Right > mFarthestX)
                    {
                        mFarthestX = lRock.BoundingBox.Right;
                    }
                }

				mDistanceToNextGroup = RNG.NextFloat(lLower, lUpper);
				mBaseX = mEndX + mDistanceToNextGroup;
			}

			// Update world.
			GameplayManager.World.ProcessChanges();
            System.GC.Collect();
        }

        /// <summary>
        /// Find a good spawn position given a position.
        /// This search right to left.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public float FindSpawnPosition(float position)
        {
			// Index by sim X over 10: position 123.4 gives chunk 12, and chunks 11 and 10 are
			// tried next. In each chunk the groups are scanned in insertion order, and the first
			// whose left edge is at or left of position wins. The result is 3 units before that
			// edge, so a left edge of 118 gives 115.
			int lIndex = (int)(position / SimChunkWidth);
			Chunk chunk = GetChunk(lIndex);
			
            if (chunk != null)
            {
                for (int j = 0; j < chunk.Count; ++j)
                {
                    RockGroup lGroup = chunk[j];

                    if (lGroup.BoundingBox.Left <= position)
					{
                        return lGroup.BoundingBox.Left - 3;
					}
                }
            }

			// Step one chunk left, for a position whose own chunk has no group starting at or
			// before it.
			chunk = GetChunk(lIndex - 1);
			
            if (chunk != null)
            {
                for (int j = 0; j < chunk.Count; ++j)
                {
                    RockGroup lGroup = chunk[j];

                    if (lGroup.BoundingBox.Left <= position)
					{
                        return lGroup.BoundingBox.Left - 3;
					}
                }
            }

			chunk = GetChunk(lIndex - 2);
			
            if (chunk != null)
            {
                for (int j = 0; j < chunk.Count; ++j)
                {
                    RockGroup lGroup = chunk[j];

                    if (lGroup.BoundingBox.Left <= position)
					{
                        return lGroup.BoundingBox.Left - 3;
					}
                }
            }

            // No match in the three chunks, or all of them missing, returns position unchanged.
            return position;
        }
		#endregion

		#region Private Methods
		/// <summary>
		/// Builds one group of the given type near mBaseX, files it into a chunk and makes it
		/// mLastGroup. The first rock's right edge becomes mEndX. Each later rock is placed
		/// relative to the one before it, and is pushed past mLastGroup's right edge when it would
		/// start left of it.
		/// </summary>
		private void CreateGroup(RockGroupType type)
		{
			List<Rock> lRocks = new List<Rock>();
			Rock lLast = null;

			float lLowerOffset = 0.0f;
			float lUpperOffset = 0.0f;

			// Horizontal jitter widens with level. Above level 20 no branch matches and both
			// bounds stay 0.
			if (mLevel <= 5)
			{
				lLowerOffset = -2f;
				lUpperOffset = 2f;
			}
			else if (mLevel <= 10)
			{
				lLowerOffset = -2.5f;
				lUpperOffset = 2.5f;
			}
			else if (mLevel <= 15)
			{
				lLowerOffset = -3.3f;
				lUpperOffset = 3.3f;
			}
			else if (mLevel <= 20)
			{
				lLowerOffset = -3.5f;
				lUpperOffset = 3.5f;
			}

			float lXOffset = RNG.NextFloat(lLowerOffset, lUpperOffset);
			// One vertical jitter in -4..2 is shared by every rock of the group, so their relative
			// heights are fixed.
			float lYOffset = RNG.NextFloat(-4, 2);
			bool lLarge = RNG.Next(2) == 0;

			// First item.
			if (type == RockGroupType.Low
				|| type == RockGroupType.Medium
				|| type == RockGroupType.High
				|| type == RockGroupType.LowAlt
				|| type == RockGroupType.BreatherAlt)
			{
				// First rock for these types is Large or LargeAlt, shifted 2 right beyond the
				// jitter.
				lXOffset += 2;

				lRocks.Add(new Rock(this, new Vector2(mBaseX + lXOffset, 30.24f + lYOffset), (lLarge ? RockType.Large : RockType.LargeAlt)));
			}
			else if (type == RockGroupType.MediumAlt
				|| type == RockGroupType.HighAlt
				|| type == RockGroupType.Alt)
			{
                // Medium-sized first rock; the extra shift follows the same size coin flip.
                lXOffset += lLarge ? 2 : 1.5f;

				lRocks.Add(new Rock(this, new Vector2(mBaseX + lXOffset, 30.24f + lYOffset), (lLarge ? RockType.Medium : RockType.MediumAlt)));
			}
			else
			{
				// Only Breather reaches here: a single breather rock at its own base height,
				// shifted 4 right.
				lXOffset += 4;

				lRocks.Add(new Rock(this, new Vector2(mBaseX + lXOffset, 26.64f + lYOffset), RockType.Breather));
			}


			lLast = lRocks[0];
			mEndX = lLast.BoundingBox.Right;

			// Generate rocks based on spacer
			switch (type)
			{
				// Breather and LowAlt groups keep just the first rock.
				case RockGroupType.Breather:
				case RockGroupType.LowAlt:
					// Just one rock
					break;
				default:
					{
						// Rock count per type: 2 for Low and MediumAlt, and 3 for Medium, High,
						// HighAlt, Alt and BreatherAlt. Iteration 1 adds nothing, and every later
						// iteration adds exactly one rock, so lLast = lRocks[i - 1] names the rock
						// just placed.
						int lGroupSize = 1;

						switch (type)
						{
							case RockGroupType.Low:
								lGroupSize = 2;
								break;
							case RockGroupType.Medium:
							case RockGroupType.High:
								lGroupSize = 3;
								break;
							case RockGroupType.MediumAlt:
								lGroupSize = 2;
								break;
							case RockGroupType.HighAlt:
								lGroupSize = 3;
								break;
							case RockGroupType.Alt:
								lGroupSize = 3;
								break;
							case RockGroupType.BreatherAlt:
								lGroupSize = 3;
								break;
						}

						for (int i = 1; i <= lGroupSize; ++i)
						{
							// The advance range is the jitter bounds minus the previous offset:
							// bounds of ±2 with a previous offset of 2.5 give -4.5 to -0.5. A
							// fresh offset and size flip are drawn every iteration, including
							// iteration 1, which places nothing.
							float lAdvance = RNG.NextFloat(lLowerOffset - lXOffset, lUpperOffset - lXOffset);
							lXOffset = RNG.NextFloat(lLowerOffset, lUpperOffset);

							lLarge = RNG.Next(2) == 0;

							switch (i)
							{
								// Second rock, 7.2 lower in Y than the first. Low, Medium and High
								// add a Medium or MediumAlt rock, MediumAlt, HighAlt and Alt add a
								// Small or SmallAlt rock, and BreatherAlt adds a Breather rock.
								case 2:
									if (type == RockGroupType.Low
										|| type == RockGroupType.Medium
										|| type == RockGroupType.High)
									{
										// Make sure is at least one half unit within
										// the last vertices
										float lDelta = lLarge ? 2 : 1.5f;
										if (mLastGroup != null)
										{
											// If the advance would leave the rock left of the
											// previous group's right edge, it is replaced by the
											// distance to that edge plus 5 to 15 display units
											// converted to sim units. The size-based delta is
											// added afterwards.
											if (lLast.Position.X + lAdvance < mLastGroup.BoundingBox.Right)
											{
												// Start sufficiently outside the last vertices
												lAdvance = mLastGroup.BoundingBox.Right - lLast.Position.X + Units.ToSimUnits(RNG.NextFloat(5, 15));
											}
										}
										// Advance
										lAdvance += lDelta;

										lRocks.Add(new Rock(this, new Vector2(lLast.Position.X + lAdvance, 23.04f + lYOffset), lLarge ? RockType.Medium : RockType.MediumAlt));
									}
									else if (type == RockGroupType.MediumAlt
										|| type == RockGroupType.HighAlt
										|| type == RockGroupType.Alt)
									{
										// Make sure is at least one half unit within
										// the last vertices
										float lDelta = lLarge ? 1.5f : 1f;
										if (mLastGroup != null)
										{
											if (lLast.Position.X + lAdvance < mLastGroup.BoundingBox.Right)
											{
												// Start sufficiently outside the last vertices
												lAdvance = mLastGroup.BoundingBox.Right - lLast.Position.X + Units.ToSimUnits(RNG.NextFloat(5, 15));
											}
										}

										// Advance
										lAdvance += lDelta;

										lRocks.Add(new Rock(this, new Vector2(lLast.Position.X + lAdvance, 23.04f + lYOffset), lLarge ? RockType.Small : RockType.SmallAlt));
									}
									else if (type == RockGroupType.BreatherAlt)
									{
										// Make sure is at least one half unit within
										// the last vertices
										float lDelta = 4;
										if (mLastGroup != null)
										{
											if (lLast.Position.X + lAdvance < mLastGroup.BoundingBox.Right)
											{
												// Start sufficiently outside the last vertices
												lAdvance = mLastGroup.BoundingBox.Right - lLast.Position.X + Units.ToSimUnits(RNG.NextFloat(5, 15));
											}
										}
										
										// Advance
										lAdvance += lDelta;

										lRocks.Add(new Rock(this, new Vector2(lLast.Position.X + lAdvance, 23.04f + lYOffset), RockType.Breather));
									}
									break;
								// Third rock, another 7.2 lower in Y; Low and MediumAlt never
								// reach this case because their size is 2.
								case 3:
									if (type == RockGroupType.Medium)
									{
										// Make sure is at least one half unit within
										// the last vertices
										float lDelta = lLarge ? 1.5f : 1f;
										if (mLastGroup != null)
										{
											if (lLast.Position.X + lAdvance < mLastGroup.BoundingBox.Right)
											{
												// Start sufficiently outside the last vertices
												lAdvance = mLastGroup.BoundingBox.Right - lLast.Position.X + Units.ToSimUnits(RNG.NextFloat(5, 15));
											}
										}

										// Advance
										lAdvance += lDelta;
										
										lRocks.Add(new Rock(this, new Vector2(lLast.Position.X + lAdvance, 15.84f + lYOffset), lLarge ? RockType.Small : RockType.SmallAlt));
									}
									else if (type == RockGroupType.High
										|| type == RockGroupType.HighAlt)
									{
										// Make sure is at least one half unit within
										// the last vertices
										float lDelta = lLarge ? 1f : (0.5f);
										if (mLastGroup != null)
										{
											if (lLast.Position.X + lAdvance < mLastGroup.BoundingBox.Right)
											{
												// Start sufficiently outside the last vertices
												lAdvance = mLastGroup.BoundingBox.Right - lLast.Position.X + Units.ToSimUnits(RNG.NextFloat(5, 15));
											}
										}
										// Advance
										lAdvance += lDelta;

										lRocks.Add(new Rock(this, new Vector2(lLast.Position.X + lAdvance, 15.84f + lYOffset), lLarge ? RockType.Tiny : RockType.TinyAlt));
									}
									else if (type == RockGroupType.Alt)
									{
										// Make sure is at least one half unit within
										// the last vertices
										float lDelta = 4;
										if (mLastGroup != null)
										{
											if (lLast.Position.X + lAdvance < mLastGroup.BoundingBox.Right)
											{
												// Start sufficiently outside the last vertices
												lAdvance = mLastGroup.BoundingBox.Right - lLast.Position.X + Units.ToSimUnits(RNG.NextFloat(5, 15));
											}
										}
										
										// Advance
										lAdvance += lDelta;

										lRocks.Add(new Rock(this, new Vector2(lLast.Position.X + lAdvance, 15.84f + lYOffset), RockType.Breather));
									}
									else if (type == RockGroupType.BreatherAlt)
									{
										// Make sure is at least one half unit within
										// the last vertices
										float lDelta = 2;
										if (mLastGroup != null)
										{
											if (lLast.Position.X + lAdvance < mLastGroup.BoundingBox.Right)
											{
												// Start sufficiently outside the last vertices
												lAdvance = mLastGroup.BoundingBox.Right - lLast.Position.X + Units.ToSimUnits(RNG.NextFloat(5, 15));
											}
										}										
										
										// Advance
										lAdvance += lDelta;

										lRocks.Add(new Rock(this, new Vector2(lLast.Position.X + lAdvance, 15.84f + lYOffset), (lLarge ? RockType.Large : RockType.LargeAlt)));
									}
									break;
							}
							// Advances the chain so the next rock is measured from the one just
							// placed.
							lLast = lRocks[i - 1];
						}

					}
					break;
			}


			// Filed under the display-unit chunk of the first rock: display X 1234 gives 1234 *
			// 0.002 = 2.468, which is chunk 2.
			RockGroup lGroup = new RockGroup(lRocks.ToArray(), type);
			// Insert into the current chunk
			Chunk lChunk = GetChunk(Units.ToDisplayUnits(lRocks[0].Position.X));
			// For an index outside the list, including negative X, a new chunk is appended at the
			// end of the list and receives the group.
			if (lChunk == null)
			{
				lChunk = new Chunk();
				mChunks.Add(lChunk);
			}

			lChunk.Add(lGroup);

			// Recorded so the next selection and the next overlap checks see this group.
			mLastGroup = lGroup;
		}

		/// <summary>
		/// Display X to chunk index through a truncating multiply by InvChunkWidth.
		/// </summary>
		private Chunk GetChunk(float position)
		{
			int lIndex = (int)(position * InvChunkWidth);
			return GetChunk(lIndex);
		}

		/// <summary>
		/// Returns null for any index outside the list; callers skip or replace a null chunk.
		/// </summary>
		private Chunk GetChunk(int index)
		{
			if (index < 0 || index >= mChunks.Count)
				return null;

			return mChunks[index];
		}

		/// <summary>
		/// Coarse class of the previous group, used by the selectors. None covers Medium, HighAlt
		/// and Breather, and also applies when no group has been made.
		/// </summary>
		private enum GroupClass
		{
			None,
			Low,
			High,
			Alt
		}

		/// <summary>
		/// Levels 1-3 pick one option per value of RNG.Next(n). After High: Medium or BreatherAlt.
		/// After Alt: Low or Medium. Otherwise: Low, Medium or BreatherAlt. A value outside the
		/// cases creates no group and leaves mLastGroup unchanged.
		/// </summary>
		private void CreateVeryEasyGroup(GroupClass lastGroupClass)
		{
			if (lastGroupClass == GroupClass.High)
			{
				int lRand = RNG.Next(2);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Medium);
						break;
					case 1:
						CreateGroup(RockGroupType.BreatherAlt);
						break;
					default:
						break;
				}
			}
			else if (lastGroupClass == GroupClass.Alt)
			{
				int lRand = RNG.Next(2);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Low);
						break;
					case 1:
						CreateGroup(RockGroupType.Medium);
						break;
					default:
						break;
				}
			}
			else
			{
				int lRand = RNG.Next(3);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Low);
						break;
					case 1:
						CreateGroup(RockGroupType.Medium);
						break;
					case 2:
						CreateGroup(RockGroupType.BreatherAlt);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Levels 4-5. After High: Medium, MediumAlt or BreatherAlt. After Alt: Low or Medium.
		/// Otherwise four options, adding MediumAlt to the very easy set.
		/// </summary>
		private void CreateEasyGroup(GroupClass lastGroupClass)
		{
			if (lastGroupClass == GroupClass.High)
			{
				int lRand = RNG.Next(3);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Medium);
						break;
					case 1:
						CreateGroup(RockGroupType.MediumAlt);
						break;
					case 2:
						CreateGroup(RockGroupType.BreatherAlt);
						break;
					default:
						break;
				}
			}
			else if (lastGroupClass == GroupClass.Alt)
			{
				int lRand = RNG.Next(2);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Low);
						break;
					case 1:
						CreateGroup(RockGroupType.Medium);
						break;
					default:
						break;
				}
			}
			else
			{
				int lRand = RNG.Next(4);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Low);
						break;
					case 1:
						CreateGroup(RockGroupType.Medium);
						break;
					case 2:
						CreateGroup(RockGroupType.MediumAlt);
						break;
					case 3:
						CreateGroup(RockGroupType.BreatherAlt);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Levels 6-10. After Low or High there are five options each, both including MediumAlt and
		/// BreatherAlt. After Alt: Low, Medium or High. None draws from all seven types except Alt
		/// and Breather.
		/// </summary>
		private void CreateMediumGroup(GroupClass lastGroupClass)
		{
			if (lastGroupClass == GroupClass.Low)
			{
				int lRand = RNG.Next(5);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Low);
						break;
					case 1:
						CreateGroup(RockGroupType.Medium);
						break;
					case 2:
						CreateGroup(RockGroupType.LowAlt);
						break;
					case 3:
						CreateGroup(RockGroupType.MediumAlt);
						break;
					case 4:
						CreateGroup(RockGroupType.BreatherAlt);
						break;
					default:
						break;
				}
			}
			else if (lastGroupClass == GroupClass.High)
			{
				int lRand = RNG.Next(5);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Medium);
						break;
					case 1:
						CreateGroup(RockGroupType.High);
						break;
					case 2:
						CreateGroup(RockGroupType.MediumAlt);
						break;
					case 3:
						CreateGroup(RockGroupType.HighAlt);
						break;
					case 4:
						CreateGroup(RockGroupType.BreatherAlt);
						break;
					default:
						break;
				}
			}
			else if (lastGroupClass == GroupClass.Alt)
			{
				int lRand = RNG.Next(3);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Low);
						break;
					case 1:
						CreateGroup(RockGroupType.Medium);
						break;
					case 2:
						CreateGroup(RockGroupType.High);
						break;
					default:
						break;
				}
			}
			else
			{
				int lRand = RNG.Next(7);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Low);
						break;
					case 1:
						CreateGroup(RockGroupType.Medium);
						break;
					case 2:
						CreateGroup(RockGroupType.High);
						break;
					case 3:
						CreateGroup(RockGroupType.LowAlt);
						break;
					case 4:
						CreateGroup(RockGroupType.MediumAlt);
						break;
					case 5:
						CreateGroup(RockGroupType.HighAlt);
						break;
					case 6:
						CreateGroup(RockGroupType.BreatherAlt);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Levels 11-15 match the medium tables, except that Alt is added after High (six options)
		/// and to the None table (eight options).
		/// </summary>
		private void CreateHardGroup(GroupClass lastGroupClass)
		{
			if (lastGroupClass == GroupClass.Low)
			{
				int lRand = RNG.Next(5);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Low);
						break;
					case 1:
						CreateGroup(RockGroupType.Medium);
						break;
					case 2:
						CreateGroup(RockGroupType.LowAlt);
						break;
					case 3:
						CreateGroup(RockGroupType.MediumAlt);
						break;
					case 4:
						CreateGroup(RockGroupType.BreatherAlt);
						break;
					default:
						break;
				}
			}
			else if (lastGroupClass == GroupClass.High)
			{
				int lRand = RNG.Next(6);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Medium);
						break;
					case 1:
						CreateGroup(RockGroupType.High);
						break;
					case 2:
						CreateGroup(RockGroupType.MediumAlt);
						break;
					case 3:
						CreateGroup(RockGroupType.HighAlt);
						break;
					case 4:
						CreateGroup(RockGroupType.Alt);
						break;
					case 5:
						CreateGroup(RockGroupType.BreatherAlt);
						break;
					default:
						break;
				}
			}
			else if (lastGroupClass == GroupClass.Alt)
			{
				int lRand = RNG.Next(3);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Low);
						break;
					case 1:
						CreateGroup(RockGroupType.Medium);
						break;
					case 2:
						CreateGroup(RockGroupType.High);
						break;
					default:
						break;
				}
			}
			else
			{
				int lRand = RNG.Next(8);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Low);
						break;
					case 1:
						CreateGroup(RockGroupType.Medium);
						break;
					case 2:
						CreateGroup(RockGroupType.High);
						break;
					case 3:
						CreateGroup(RockGroupType.LowAlt);
						break;
					case 4:
						CreateGroup(RockGroupType.MediumAlt);
						break;
					case 5:
						CreateGroup(RockGroupType.HighAlt);
						break;
					case 6:
						CreateGroup(RockGroupType.Alt);
						break;
					case 7:
						CreateGroup(RockGroupType.BreatherAlt);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Level 16 and up has no randomness after High or Alt: High is always followed by
		/// BreatherAlt, and Alt by Low. Other classes draw among Low, LowAlt and BreatherAlt.
		/// </summary>
		private void CreateVeryHardGroup(GroupClass lastGroupClass)
		{
			if (lastGroupClass == GroupClass.High)
			{
				CreateGroup(RockGroupType.BreatherAlt);
			}
			else if (lastGroupClass == GroupClass.Alt)
			{
				CreateGroup(RockGroupType.Low);
			}
			else
			{
				int lRand = RNG.Next(3);
				switch (lRand)
				{
					case 0:
						CreateGroup(RockGroupType.Low);
						break;
					case 1:
						CreateGroup(RockGroupType.LowAlt);
						break;
					case 2:
						CreateGroup(RockGroupType.BreatherAlt);
						break;
					default:
						break;
				}
			}
		}
		#endregion
    }
}
