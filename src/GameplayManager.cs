/*
 * Runs one play session from static shared state. Load builds the physics world, camera, player,
 * bird, rope, hazard managers, textures, sounds and render targets, and it must run before
 * anything else. Each frame the host calls HandleInput, Update and Draw. HandleInput, Update and
 * DrawUI branch on a private State value (Running, Paused, Gameover, TrialLimit, Exiting) that
 * moves play between gameplay and the overlay menus. Update advances entities and the physics
 * step, counts down timers, and turns a death into either an in-place respawn or the game-over
 * menu. HandleInput fires and releases the rope and moves the menus through the shared
 * sSelectedIndex. Threshold and rope callbacks write back into the same fields.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Farseer;
using Farseer.Collision;
using Farseer.Dynamics;
using Farseer.Factories;
using EasyStorage;
using LorreNor.KingSwing.Audio;
using LorreNor.KingSwing.HighScores;
using LorreNor.KingSwing.Input;
using LorreNor.KingSwing.UI;
 
namespace LorreNor.KingSwing 
{
	/// <summary>
	/// Every piece of session state lives in static members, so there is exactly one game session
	/// per process and every caller sees the same world, player and menus.
	/// </summary>
	public static class GameplayManager 
	{
		#region Properties
		//--------------------------------------------------
		public static Screen Owner 
		{
			// The screen that hosts the game. Its navigation sound and button textures are used by
			// the menus and the HUD, and its ActivateScreen and ExitScreen members leave to
			// another screen. It must be set before HandleInput or Draw runs.
			get;
			set;
		}
		//--------------------------------------------------
		public static GameMode Mode 
		{
			get { return sMode; }
			// Setting the mode also derives HasLimitedRopes, so only the Ropes mode counts rope
			// shots. Assigning HasLimitedRopes directly after this overrides that.
			internal set 
			{
				sMode = value;
				HasLimitedRopes = sMode == GameMode.Ropes;
			}
		}
		//--------------------------------------------------
		public static float PersonalBest
		{
			// Update and KillPlayer raise this whenever the distance beats it. Nothing in this
			// class lowers it.
			get;
			set;
		}
		//--------------------------------------------------
		public static World World 
		{
			// The single physics world created by Load. Reset reuses it and never rebuilds it.
			get { return sWorld; }
		}
		//--------------------------------------------------
		public static Player Player 
		{
			get { return sPlayer; }
		}
		//--------------------------------------------------
		public static Bird Bird 
		{
			get { return sBird; }
		}
		//--------------------------------------------------
		public static Rope Rope 
		{
			get { return sRope; }
		}
		//--------------------------------------------------
		public static RockManager RockManager 
		{
			get { return sRockManager; }
		}
		//--------------------------------------------------
		public static PiranhaManager PiranhaManager 
		{
			get { return sPiranhaManager; }
		}
		//--------------------------------------------------
		public static BloodManager BloodManager
		{
			get { return sBloodManager; }
		}
		//--------------------------------------------------
		public static float TimeRemaining 
		{
			// Counts down only on running frames while the player is alive, and is clamped at 0.
			// Reset puts it back to 60 seconds.
			get { return sTimeRemaining; }
		}
		//--------------------------------------------------
		public static int RopesRemaining 
		{
			// Decremented only when HasLimitedRopes is set and a new shot starts from
			// RopeState.None. Reset sets it back to 10.
			get { return sRopesRemaining; }
		}
		//--------------------------------------------------
		public static bool HasLimitedRopes 
		{
			get;
			set;
		}
		//--------------------------------------------------
		public static bool IsNight
		{
			get { return sIsNight; }
			// Switches the overlay shader colour between the same night tint at full alpha and at
			// zero alpha. The shader must already be loaded, so set this only after Load.
			set 
			{ 
				sIsNight = value;
				if(sIsNight)
					sOverlayShader["Color"].SetValue(new Color(37, 43, 75, 255).ToVector4());
				else
					sOverlayShader["Color"].SetValue(new Color(37, 43, 75, 0).ToVector4());
			}
		}
		//--------------------------------------------------
		public static bool IsGoreEnabled
		{
			get { return sIsGoreEnabled; }
			set { sIsGoreEnabled = value; }
		}
		#endregion
		#region Methods
		//--------------------------------------------------
		public static void Load(GraphicsDevice graphicsDevice, ContentManager contentManager)
		{
			// Gravity is 7 along +Y, so a negative Y points up in world space.
			sWorld = new World(new Vector2(0, 7));
			sCamera = new Camera();
			Font font = UIManager.MenuFont;
			// Menu item positions are centred on a 1280-wide screen and spaced MenuItemHeight
			// apart. The arrays are indexed by sSelectedIndex.
			sPauseVectors[0] = new Vector2((int)((KingSwing.ViewportDisplayWidth - font.MeasureText("resume").X) / 2), 477);
			// Example of the centring: a label 100 pixels wide on a 1280-pixel display gets x =
			// (1280 - 100) / 2 = 590, truncated to a whole pixel.
			sPauseVectors[1] = new Vector2((int)((KingSwing.ViewportDisplayWidth - font.MeasureText("retry").X) / 2), 477 + MenuItemHeight); 
			sPauseVectors[2] = new Vector2((int)((KingSwing.ViewportDisplayWidth - font.MeasureText("modes menu").X) / 2), 477 + MenuItemHeight * 2);
			// The game-over items start at y 388 and take four rows; the fourth row is the share
			// entry.
			sGameOverVectors[0] = new Vector2((int)((KingSwing.ViewportDisplayWidth - font.MeasureText("retry").X) / 2), 388);
			sGameOverVectors[1] = new Vector2((int)((KingSwing.ViewportDisplayWidth - font.MeasureText("high scores").X) / 2), 388 + MenuItemHeight);
			sGameOverVectors[2] = new Vector2((int)((KingSwing.ViewportDisplayWidth - font.MeasureText("modes menu").X) / 2), 388 + MenuItemHeight * 2);
			sGameOverVectors[3] = new Vector2((int)((KingSwing.ViewportDisplayWidth - font.MeasureText("share score").X) / 2), 388 + MenuItemHeight * 3);
			// The trial-limit items are buy, retry and resume, starting at y 431.
			sTrialLimitVectors[0] = new Vector2((int)((KingSwing.ViewportDisplayWidth - font.MeasureText("buy").X) / 2), 431);
			sTrialLimitVectors[1] = new Vector2((int)((KingSwing.ViewportDisplayWidth - font.MeasureText("retry").X) / 2), 431 + MenuItemHeight);
			sTrialLimitVectors[2] = new Vector2((int)((KingSwing.ViewportDisplayWidth - font.MeasureText("resume").X) / 2), 431 + MenuItemHeight * 2);
			// The parallax layers are drawn with wrap sampling, so each texture tiles horizontally
			// as the source rectangle slides past its edge.
			sStars = Texture.Load("Parallax/Stars");
			sBackground = Texture.Load("Parallax/Background");
			sSwishClouds = Texture.Load("Parallax/SwishClouds");
			sFluffyClouds = Texture.Load("Parallax/FluffyClouds");
			sBackgroundMountains = Texture.Load("Parallax/BackgroundMountains");
			sBackMountainFog = Texture.Load("Parallax/BackMountainFog");
			sMidgroundMountains = Texture.Load("Parallax/MidgroundMountains");
			sMidMountainFog = Texture.Load("Parallax/MidMountainFog");
			sRiverBase = Texture.Load("Parallax/RiverBase");
			sRiver = Texture.Load("Parallax/River");
			sDeathMenuTex = Texture.Load("UI/Screen/DeathMenu");
			sMenuUnderlayTex = Texture.Load("UI/Screen/MenuUnderlay");
			sLifeIcon = Texture.Load("UI/Screen/LifeIcon");
			Texture sheet = Texture.Load("UI/Button/TrialThumbstick");
			// DrawUI shows this sprite at frame sThumbstickFrame, which Update alternates between
			// 0 and 1 in trial mode.
			sTrialThumbstick = new Sprite(null, sheet, Vector2.Zero, new Vector2(128), Vector2.Zero, 2, true);
			sTrialPlus = Texture.Load("UI/Button/TrialPlus");
			sTrialA = Texture.Load("UI/Button/TrialA");
			// Two 1280×720 targets: the world is drawn into sShaderRender, filtered into
			// sFinalRender with the UI added, and Draw then copies sFinalRender to the screen
			// buffer.
			sShaderRender = new RenderTarget2D(graphicsDevice, 1280, 720);
			sFinalRender = new RenderTarget2D(graphicsDevice, 1280, 720);
			sOverlayShader = Shader.Load("Overlay");
			// Load starts with the full-alpha tint, the value the IsNight setter applies for true,
			// while sIsNight keeps its default of false.
			sOverlayShader["Color"].SetValue(new Color(37, 43, 75, 255).ToVector4());
			sBirdCallSound = Sound.Load("Effects/BirdCall", SoundType.Effect);
			sHitRockSound = Sound.Load("Effects/HitRock", SoundType.Effect);
			sWhoosh = Sound.Load("Effects/Whoosh", SoundType.Effect);
			sYell = Sound.Load("Effects/Yell", SoundType.Effect);
			sFlapping = Sound.Load("Effects/Flapping", SoundType.Effect);
			sSplash = Sound.Load("Effects/Splash", SoundType.Effect);
			sSquawk = Sound.Load("Effects/Squawk", SoundType.Effect);
			sBubbles = Sound.Load("Effects/Bubbles", SoundType.Effect);
			// The border, the death threshold and the piranha threshold add bodies to the shared
			// world. Both thresholds report contacts through HitThreshold events, handled by the
			// methods in the event region.
			sBorder = new Border(sWorld);
			sDeathThreshold = new DeathThreshold(sWorld);
			sDeathThreshold.HitThreshold += DeathThreshold_OnCollision;
			sPiranhaThreshold = new PiranhaThreshold(sWorld);
			sPiranhaThreshold.HitThreshold += PiranhaThreshold_OnCollision;
			// The player is created at (0, 100) here, but Reset always places it at y 2.
			sPlayer = new Player(sWorld, new Vector2(0, 100), 1);
			sBird = new Bird(sWorld);
			// The first bird can appear after 4 seconds without a bird in Endless mode. Later
			// waits are recalculated each time the bird despawns.
			sBirdSpawnTime = 4;
			sRockManager = new RockManager();
			sBloodManager = new BloodManager();
			sPiranhaManager = new PiranhaManager();
			sCheckpointManager = new CheckpointManager();
			// Move the camera and add the player to any middleware that needs it
			sCamera.FocusBody = Player.Body;
			sRope = new Rope();
			// Rope_Connected runs whenever the rope attaches and uses the fixture's collision
			// category to choose a sound.
			sRope.Connected += Rope_Connected;
			// Need to run these now because the game starts nearly a second before the world updates
			sCamera.Update(0);
			sWorld.Step(0);
		}
		//--------------------------------------------------
		public static void Update(float deltaTime) 
		{
			// Nothing advances while the system guide is open or the controlling gamepad is
			// disconnected, so physics and timers freeze. DrawUI draws a matching shade or a
			// disconnect notice.
			if(Guide.IsVisible)
				return;
            if(!InputManager.ControllingGamepadAdapter.CurrentState.IsConnected)
                return;
			switch(sState) 
			{
			case State.Exiting:
				break;
			// The piranhas, bird and rope update before the physics step, and the rock manager and
			// camera run after it.
			case State.Running:
				sPiranhaManager.Update(deltaTime);
				sBird.Update(deltaTime);
				sRope.Update(deltaTime);
				// The step is capped at FixedTimeStep, so a frame longer than that advances the
				// physics by only FixedTimeStep and the simulation slows instead of taking one
				// large step.
				sWorld.Step(Math.Min(deltaTime, KingSwing.FixedTimeStep));
				sRockManager.Update(sCamera);
				sCamera.Update(deltaTime);
				// Offset the river this frame
				sRiverDelta += RiverFlowSpeed * deltaTime;
				if(Guide.IsTrialMode) 
				{
					// Flips the trial thumbstick hint every 0.75 s. Subtracting instead of zeroing
					// keeps the leftover time: 0.8 s elapsed leaves 0.05 s toward the next flip.
					sElapsedThumbstickTime += deltaTime;
					if(sElapsedThumbstickTime >= ThumbstickFlipSpeed) 
					{
						sElapsedThumbstickTime -= ThumbstickFlipSpeed;
						sThumbstickFrame++;
						if(sThumbstickFrame > 1)
							sThumbstickFrame = 0;
					}
				}
				// Birds appear only in Endless mode.
				if(Mode == GameMode.Endless) 
				{
					if(!sBird.IsActive) 
					{
						// Once the wait has passed, each frame has a 20% chance to spawn, so the
						// real delay is the wait plus a random extra. The timer is zeroed only on
						// a successful spawn.
						sElapsedBirdSpawnTime += deltaTime;
	                    if(sElapsedBirdSpawnTime >= sBirdSpawnTime) 
	                    {
	                        if(RNG.NextFloat() <= 0.2f) 
	                        {
	                            sElapsedBirdSpawnTime = 0;
	                            sBirdCallInstance = SoundManager.PlaySound(sBirdCallSound, false, 0, 0);
								sFlappingInstance = SoundManager.PlaySound(sFlapping, false, 0, 0);
	                            sBird.Spawn();
	                        }
	                    }
					}
                    else 
                    {
                        // Despawn time accumulates only while the rope is attached to something
                        // other than the bird. It stays still when no rope is attached, and
                        // Rope_Connected zeroes it when the bird is grabbed.
                        if(sRope.ConnectedFixture != null && sRope.ConnectedFixture.CollisionCategories != Categories.Bird) 
                        {
                            sElapsedBirdDespawnTime += deltaTime;
                        }
						// The bird leaves only after more than 10 such seconds, and only once it
						// is more than 1.1 viewport spans from the player.
						if(sElapsedBirdDespawnTime > 10 && Vector2.Distance(sBird.Position, sPlayer.Position) > KingSwing.ViewportSpan * 1.1f) 
						{
							// The next wait grows with distance. The level is the whole hundreds
							// of the player's X, so at X 350 the level is 3 and the wait is 7 + 9
							// = 16 s. The 60 s cap applies from level 18 on.
							float level = (int)(Player.Position.X / 100f);
	                        sBirdSpawnTime = Math.Min(7 + level * 3, 60);
	                        sBird.Despawn();
	                    }
                    }
				}
				if(!sPlayer.IsDead) 
				{
					// Time counts down in every mode, but only TimeAttack acts on it. Clamping at
					// 0 lets the exact equality test below fire.
					sTimeRemaining -= deltaTime;
					sTimeRemaining = Math.Max(TimeRemaining, 0);
					// Distance is the player's X truncated to whole units and never below 0.
					sDistanceTraveled = (int)Math.Max(sPlayer.Position.X, 0);
	                if(sDistanceTraveled > PersonalBest) 
	                {
	                    sIsNewScore = true;
	                    PersonalBest = sDistanceTraveled;
	                }
					// A trial game stops at the distance limit of 400 only when no rope is out, so
					// a swing in progress finishes first.
					if(Guide.IsTrialMode && sRope.State == RopeState.None && sDistanceTraveled > TrialDistanceLimit) 
					{
						sState = State.TrialLimit;
						sSelectedIndex = 0;
					}
					// TimeAttack kills the player in the frame the clock reaches 0.
					if(Mode == GameMode.TimeAttack && sTimeRemaining == 0)
						KillPlayer();
					else if(sIsLaunching) 
					{
						// After a rope release the code waits 1 s, then yells if the player's
						// speed is at least 20 and no yell is still playing. A yell instance that
						// has stopped is dropped first, so a new one can start.
						sElapsedLaunchTime += deltaTime;
						if(sElapsedLaunchTime >= 1f) 
						{
							sIsLaunching = false;
							sElapsedLaunchTime = 0;
							if(sYellInstance != null && sYellInstance.State == SoundState.Stopped)
								sYellInstance = null;
							if(sYellInstance == null) 
							{
								float velocity = Vector2.Distance(sPlayer.Body.LinearVelocity, Vector2.Zero);
								if(velocity >= VelocityThreshold) 
								{
									sYellInstance = SoundManager.PlaySound(sYell, false, 0, 0);
								}
							}
						}
					}
				}
				else 
				{
					// While the player is dead, after 3 s the game either respawns in place or
					// shows the game-over menu.
					sElapsedDeathTime += deltaTime;
					if(sElapsedDeathTime >= GameoverDelay) 
					{
						sElapsedDeathTime = 0;
						// Endless respawns while sLives is 0 or more, and KillPlayer floors it at
						// -1. Starting from 5, the player gets five respawns and the sixth death
						// ends the game.
						if(Mode == GameMode.Endless && sLives >= 0) 
						{
							// In trial mode, a death at or past the distance limit goes to game
							// over instead of respawning.
							bool canReset = Guide.IsTrialMode ? sDistanceTraveled < TrialDistanceLimit : true;
							if(canReset) 
							{
								// Returning here skips the game-over assignment below.
								Reset(true);
								return;
							}
						}
                		sState = State.Gameover;
					}
				}
				break;
			}
		}
		//--------------------------------------------------
		public static void HandleInput() 
		{
			// Input is ignored under the same conditions that pause Update.
			if(Guide.IsVisible)
				return;
			GamepadAdapter gamepad = InputManager.ControllingGamepadAdapter;
            if(!gamepad.CurrentState.IsConnected)
                return;
			switch(sState) 
			{
			case State.Exiting:
				break;
			case State.Running:
				// Pausing pauses only the bird call and yell instances. The rest of this case,
				// including the rope handling, still runs in the same frame.
				if(InputManager.IsPressed("Pause")) 
				{
					sState = State.Paused;
					sSelectedIndex = 0;
					if(sBirdCallInstance != null && sBirdCallInstance.State == SoundState.Playing)
						sBirdCallInstance.Pause();
					if(sYellInstance != null && sYellInstance.State == SoundState.Playing)
						sYellInstance.Pause();
				}
				if(!sPlayer.IsDead) 
				{
					// The rope can be toggled only while it is not already shooting out or
					// retracting.
					if(InputManager.IsPressed("Action") && sRope.State != RopeState.Shooting && sRope.State != RopeState.Retracting) 
					{
						// In trial mode, past the limit and with no rope out, firing is blocked.
						bool dontCareAboutRope = Guide.IsTrialMode ? sDistanceTraveled > TrialDistanceLimit && sRope.State == RopeState.None : false;
						// With limited ropes and none left, new shots are blocked, but a connected
						// rope can still be released when the count is exactly 0. At 0 and
						// Connected the condition is false and Toggle runs; at 0 and None it is
						// true and nothing happens.
						if(!((HasLimitedRopes && sRopesRemaining <= 0 && (sRopesRemaining != 0 || sRope.State != RopeState.Connected)) || dontCareAboutRope)) 
						{
							// The stick's Y is negated before Toggle, so pushing the stick up
							// gives a negative, upward world direction.
							Vector2 position = gamepad.CurrentState.LeftStickPosition;
							// A rope is counted and the whoosh plays only when a shot starts from
							// None with the stick off centre. Toggling from Connected costs
							// nothing.
							if(sRope.State == RopeState.None && position != Vector2.Zero) 
							{
								if(HasLimitedRopes)
									sRopesRemaining--;
								SoundManager.PlaySound(sWhoosh, false, 0, 0);
							}
							RopeState oldState = sRope.State;
							sRope.Toggle(new Vector2(position.X, -position.Y));
							// Releasing a connected rope starts the launch timer and adds an
							// impulse along the current direction of travel, scaled by 2 in X and
							// 1.65 in Y.
							if(sRope.State == RopeState.Retracting && oldState == RopeState.Connected) 
							{
								sIsLaunching = true;
								// Apply the final impulse to the player when the rope is retracted
								Vector2 launch = Player.Body.LinearVelocity;
								launch.Normalize();
								Player.ApplyLinearImpulse(launch * new Vector2(2, 1.65f));
							}
						}
					}
					// A purchase request in trial mode pauses the game, and the break leaves the
					// switch early.
					if(CheckPurchase()) 
					{
						sState = State.Paused;
						break;
					}
				}
				break;
			case State.Paused:
				// Pause returns to play and resumes the sounds it paused. The menu keys below are
				// still read in the same frame.
				if(InputManager.IsPressed("Pause")) 
				{
					sState = State.Running;
					if(sBirdCallInstance != null && sBirdCallInstance.State == SoundState.Paused)
						sBirdCallInstance.Resume();
					if(sYellInstance != null && sYellInstance.State == SoundState.Paused)
						sYellInstance.Resume();
				}
				if(InputManager.IsPressed("MenuUp")) 
				{
					// The three pause items wrap: up from 0 goes to 2, and down from 2 goes to 0.
					sSelectedIndex--;
					if(sSelectedIndex < 0)
						sSelectedIndex = 2;
					SoundManager.PlaySound(Owner.NavigateUpDownSound, false, 0, 0);
				}
				if(InputManager.IsPressed("MenuDown")) 
				{
					sSelectedIndex++;
					if(sSelectedIndex > 2)
						sSelectedIndex = 0;
					SoundManager.PlaySound(Owner.NavigateUpDownSound, false, 0, 0);
				}
				if(InputManager.IsPressed("Action")) 
				{
					switch(sSelectedIndex) 
					{
						// 0 returns to play, 1 restarts with full lives, and 2 stops sounds and
						// hands control to the modes menu screen.
						case 0:
							sState = State.Running;
							break;
						case 1:
							sState = State.Running;
							Reset(false);
							break;
						case 2:
							// Exiting makes Update and HandleInput do nothing until the state
							// changes again.
							sState = State.Exiting;
							Stop();
							((ModesMenuScreen)AssetManager.Find<Screen>("Modes Menu")).Reset();
							Owner.ActivateScreen = "Modes Menu";
							Owner.ExitScreen();
							break;
					}
				}
				// The return value is not needed here, because a purchase request in Paused only
				// opens the guide.
				CheckPurchase();
				break;
			// The share entry is reachable unless a signed-in gamer's communication is blocked;
			// then the last index is 2 and the menu wraps over three items.
			case State.Gameover:
				// The gamer is null when nobody is signed in on the controlling pad, and sharing
				// then stays selectable.
				SignedInGamer gamer = Gamer.SignedInGamers[InputManager.ControllingPlayer];
                int lastGameoverIndex = gamer == null || gamer.Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked ? 3 : 2;
				// Picks the table that matches the mode, for the high-score screen; Endless is the
				// fallback.
				HighscoreTable highScores = HighscoreTable.Endless;
				switch(Mode) 
				{
				case GameMode.Endless:
					highScores = HighscoreTable.Endless;
					break;
				case GameMode.TimeAttack:
					highScores = HighscoreTable.TimeAttack;
					break;
				case GameMode.Ropes:
					highScores = HighscoreTable.Ropes;
					break;
				}
				if(InputManager.IsPressed("MenuUp")) 
				{
					sSelectedIndex--;
					if(sSelectedIndex < 0)
						sSelectedIndex = lastGameoverIndex;
					SoundManager.PlaySound(Owner.NavigateUpDownSound, false, 0, 0);
				}
				if(InputManager.IsPressed("MenuDown")) 
				{
					sSelectedIndex++;
					if(sSelectedIndex > lastGameoverIndex)
						sSelectedIndex = 0;
					SoundManager.PlaySound(Owner.NavigateUpDownSound, false, 0, 0);
				}
				if(InputManager.IsPressed("Action")) 
				{
					// Saving runs before any choice is acted on, including share.
					SaveScores();
					switch(sSelectedIndex) 
					{
						case 0:
							// Retry stops sounds and resets with full lives.
							sState = State.Running;
							Stop();
							Reset(false);
							break;
						case 1:
							sState = State.Exiting;
							Stop();
							Owner.ActivateScreen = "HighScore";
							((HighscoreScreen)AssetManager.Find<Screen>("HighScore")).Reset(HighscoreTableFilter.Global, highScores);
							Owner.ExitScreen();
							break;
						case 2:
							sState = State.Exiting;
							Stop();
							((ModesMenuScreen)AssetManager.Find<Screen>("Modes Menu")).Reset();
							Owner.ActivateScreen = "Modes Menu";
							Owner.ExitScreen();
							break;
						case 3:
							// Sharing keeps the game-over menu open.
							ShareScores();
							break;
					}
				}
				CheckPurchase();
				break;
			case State.TrialLimit:
				// In trial mode the last index drops to 1, which removes resume from navigation.
				// DrawUI greys that entry under the same condition.
				int lastTrialLimitIndex = Guide.IsTrialMode ? 1 : 2;
				if(InputManager.IsPressed("MenuUp")) 
				{
					sSelectedIndex--;
					if(sSelectedIndex < 0)
						sSelectedIndex = lastTrialLimitIndex;
					SoundManager.PlaySound(Owner.NavigateUpDownSound, false, 0, 0);
				}
				if(InputManager.IsPressed("MenuDown")) 
				{
					sSelectedIndex++;
					if(sSelectedIndex > lastTrialLimitIndex)
						sSelectedIndex = 0;
					SoundManager.PlaySound(Owner.NavigateUpDownSound, false, 0, 0);
				}
				if(InputManager.IsPressed("Action")) 
				{
					switch(sSelectedIndex) 
					{
						case 0:
							// Opens the marketplace or the sign-in guide; the state stays
							// TrialLimit.
							TryPurchase();
							break;
						case 1:
							sState = State.Running;
							Reset(false);
							break;
						case 2:
							// Resume returns to play at the current distance.
							sState = State.Running;
							break;
					}
				}
				CheckPurchase();
				break;
			}
		}
		//--------------------------------------------------
		public static void Draw(Graphics graphics)
		{
			// The scenery layers take only the camera's vertical offset in their transform. Their
			// horizontal scroll comes from shifting source rectangles by the camera X times a
			// parallax factor.
			Matrix shaderTransform = Matrix.CreateTranslation(new Vector3(new Vector2(0, -(int)sCamera.Offset.Y), 0));
			Matrix transform = Matrix.CreateTranslation(new Vector3(-sCamera.Offset, 0));
			float fx = sCamera.Offset.X;
			// ix is the truncated offset for layers that scroll one-to-one with the camera.
			int ix = (int)sCamera.Offset.X;
			// The first pass draws the world into sShaderRender, cleared to black.
			graphics.RenderTarget = sShaderRender;
			graphics.Clear(Color.Black);
			// Backgrounds and mountain layers
			{
				DrawMainLayers(graphics, shaderTransform, fx, ix);
			}
			// Draw the parallax stars
			{
				DrawStars(graphics, shaderTransform, fx, ix);
			}
			// Draw the entities
			{
				DrawEntities(graphics, transform);
			}
			// Draw the front layers over top of the entities
			{
				DrawRiver(graphics, shaderTransform, fx, ix);
			}
			// The second pass filters the world through the overlay shader into sFinalRender, then
			// draws the HUD on top without the filter.
			graphics.RenderTarget = sFinalRender;
			DrawFilter(graphics, Matrix.Identity);
			DrawUI(graphics);
			// Copy the finished frame onto the screen buffer
			graphics.RenderTarget = UIManager.ScreenBuffer;
			graphics.Clear(Color.Black);
			graphics.DrawRenderTarget(sFinalRender, Color.White, Vector2.Zero);
		}
		//--------------------------------------------------
		private static void DrawMainLayers(Graphics graphics, Matrix transform, float fx, int ix) 
		{
			// Wrap sampling makes source rectangles beyond the texture edge repeat, so growing
			// offsets scroll endlessly. Factors: swish clouds 0.05, fluffy clouds 0.2, far
			// mountains 0.3, mid mountains 0.5, and the fogs, background and river base 1. At
			// camera X 1000 the far mountains are sampled from X 300.
			graphics.SamplerState = SamplerState.LinearWrap;
			graphics.Transform = transform;
			// Layers are bottom-aligned to DisplayScreensHigh, except the swish clouds, which are
			// fixed at y 767.
			graphics.DrawTexture(sBackground, Color.White, new Vector2(0, KingSwing.DisplayScreensHigh - sBackground.Height), new Rectangle(ix, 0, sBackground.Width, sBackground.Height));
			graphics.DrawTexture(sSwishClouds, Color.White, new Vector2(0, 767), new Rectangle((int)(fx * 0.05f), 0, sSwishClouds.Width, sSwishClouds.Height));
			graphics.DrawTexture(sFluffyClouds, Color.White, new Vector2(0, KingSwing.DisplayScreensHigh - sFluffyClouds.Height), new Rectangle((int)(fx * 0.2f), 0, sFluffyClouds.Width, sFluffyClouds.Height));
			graphics.DrawTexture(sBackgroundMountains, Color.White, new Vector2(0, KingSwing.DisplayScreensHigh - sBackgroundMountains.Height), new Rectangle((int)(fx * 0.3f), 0, sBackgroundMountains.Width, sBackgroundMountains.Height));
			graphics.DrawTexture(sBackMountainFog, Color.White, new Vector2(0, KingSwing.DisplayScreensHigh - sBackMountainFog.Height), new Rectangle( ix, 0, sBackMountainFog.Width, sBackMountainFog.Height));
			graphics.DrawTexture(sMidgroundMountains, Color.White, new Vector2(0, KingSwing.DisplayScreensHigh - sMidgroundMountains.Height), new Rectangle((int)(fx * 0.5f), 0, sMidgroundMountains.Width, sMidgroundMountains.Height));
			graphics.DrawTexture(sMidMountainFog, Color.White, new Vector2(0, KingSwing.DisplayScreensHigh - sMidMountainFog.Height), new Rectangle(ix, 0, sMidMountainFog.Width, sMidMountainFog.Height));
			graphics.DrawTexture(sRiverBase, Color.White, new Vector2(0, KingSwing.DisplayScreensHigh - sRiverBase.Height), new Rectangle(ix, 0, sRiverBase.Width, sRiverBase.Height));
			// Draw everything with the point sampler again so we don't have to change it for each texture that uses the default
			graphics.Flush();
			graphics.SamplerState = SamplerState.PointClamp;
		}
		//--------------------------------------------------
		private static void DrawStars(Graphics graphics, Matrix transform, float fx, int ix) 
		{
			graphics.SamplerState = SamplerState.LinearWrap;
			graphics.Transform = transform;
			// Stars scroll at 0.01 of the camera X, the slowest factor here, and are drawn over
			// the main layers.
			graphics.DrawTexture(sStars, Color.White, Vector2.Zero, new Rectangle((int)(fx * 0.01f), 0, sStars.Width, sStars.Height));
			graphics.Flush();
			graphics.SamplerState = SamplerState.PointClamp;
		}
		//--------------------------------------------------
		private static void DrawEntities(Graphics graphics, Matrix transform) 
		{
			// Entities are drawn with the camera's own transform, so they follow the full camera
			// offset in both axes.
			graphics.SamplerState = SamplerState.LinearClamp;
			graphics.Transform = sCamera.Transform;
			sRockManager.Draw(graphics, sCamera);
			sRope.Draw(graphics);
			sPlayer.Draw(graphics);
			sBird.Draw(graphics);
			sBloodManager.Draw(graphics);
			sPiranhaManager.Draw(graphics);
			sCheckpointManager.Draw(graphics);
			graphics.Flush();
			graphics.SamplerState = SamplerState.PointClamp;
		}
		//--------------------------------------------------
		private static void DrawRiver(Graphics graphics, Matrix transform, float fx, int ix) 
		{
			graphics.SamplerState = SamplerState.LinearWrap;
			graphics.Transform = transform;
			// Subtracting sRiverDelta makes the river slide at 200 units per second on top of the
			// camera scroll. After 2 s the source X is 400 behind the camera.
			graphics.DrawTexture(sRiver, Color.White, new Vector2(0, KingSwing.DisplayScreensHigh - sRiver.Height), new Rectangle(ix - (int)sRiverDelta, 0, sRiver.Width, sRiver.Height));
			graphics.Flush();
			graphics.SamplerState = SamplerState.PointClamp;
		}
		//--------------------------------------------------
		private static void DrawFilter(Graphics graphics, Matrix transform)
		{
			// Draws the scene target through the overlay shader, then clears the shader so the UI
			// drawn afterwards is not tinted.
			graphics.Transform = transform;
			graphics.Shader = sOverlayShader;
			graphics.DrawRenderTarget(sShaderRender, Vector2.Zero);
			graphics.Flush();
			graphics.Shader = null;
		}
		//--------------------------------------------------
		private static void DrawUI(Graphics graphics) 
		{
			// The HUD and menus are drawn in screen space with an identity transform.
			SignedInGamer gamer = Gamer.SignedInGamers[InputManager.ControllingPlayer];
			graphics.Transform = Matrix.Identity;
			Font font = UIManager.MenuFont;
			if(Mode == GameMode.Ropes) 
			{
				// StringBuilderTools is one shared builder. Each block appends, draws Instance,
				// then clears, and a skipped Clear would carry text into the next label.
				StringBuilderTools.Append("ropes: ");
				StringBuilderTools.Append(RopesRemaining);
	 			graphics.DrawOutlinedText(UIManager.MenuFont, StringBuilderTools.Instance, Color.Black, Color.White, new Vector2(128, 72));
				StringBuilderTools.Clear();
	 		}
			else if(Mode == GameMode.TimeAttack) 
			{
				StringBuilderTools.Append("time remaining: ");
				StringBuilderTools.Append(sTimeRemaining, 2);
	 			graphics.DrawOutlinedText(UIManager.MenuFont, StringBuilderTools.Instance, Color.Black, Color.White, new Vector2(128, 72));
				StringBuilderTools.Clear();
	 		}
			StringBuilderTools.Append((int)sDistanceTraveled);
			StringBuilderTools.Append("m");
			// Measuring the builder first right-aligns the distance 128 pixels from the display
			// edge.
			graphics.DrawOutlinedText(UIManager.MenuFont, StringBuilderTools.Instance, Color.Black, Color.White, new Vector2(KingSwing.ViewportDisplayWidth - StringBuilderTools.Measure(font).X - 128, 72));
			StringBuilderTools.Clear();
			if(Mode == GameMode.Endless) 
			{
				// One life icon is drawn per remaining life, laid from right to left below the
				// distance; at 0 or -1 lives none are drawn.
				for(int i = 0; i < sLives; i++) 
				{
					graphics.DrawTexture(sLifeIcon, Color.White, new Vector2(KingSwing.ViewportDisplayWidth - sLifeIcon.Width * (i + 1) - 128, 72 + UIManager.MenuFont.LineSpacing));
				}
			}
			if(Guide.IsTrialMode) 
			{
				// Left stick control reminder
				Vector2 iconPosition = new Vector2(128, 520);
				graphics.DrawSprite(sTrialThumbstick, sThumbstickFrame, iconPosition);
				graphics.DrawTexture(sTrialPlus, iconPosition + new Vector2(128, (128 - sTrialPlus.Height) / 2));
				graphics.DrawTexture(sTrialA, iconPosition + new Vector2(199, 0));
			}
			string buyText = "Buy";
			string acceptText = "Accept";
			float width = 0, height = 0;
			Vector2 origin = Vector2.Zero, destination = Vector2.Zero, menuUnderlayPosition = Vector2.Zero;
            Texture buttonX = Owner.ButtonX;
            Texture buttonA = Owner.ButtonA;
            Texture buttonB = Owner.ButtonB;
			// Only the current state's menu is drawn; Exiting draws just the HUD.
			switch(sState) 
			{
			case State.Running:
				width = buttonX.Width + font.MeasureText(buyText).X;
	            height = Math.Max(buttonX.Height, font.LineSpacing);
	            // The trial buy hint is centred one line below the top row.
	            origin = new Vector2((KingSwing.ViewportDisplayWidth - width) / 2, font.LineSpacing + 72);
				origin = new Vector2((int)origin.X, (int)origin.Y);
				if(Guide.IsTrialMode) 
				{
					graphics.DrawTexture(buttonX, Color.White, new Vector2(origin.X, (int)(origin.Y + (height - buttonX.Height) / 2)));
	                graphics.DrawOutlinedText(UIManager.MenuFont, buyText, Color.Black, Color.White, new Vector2(origin.X + buttonX.Width, (int)(origin.Y + (height - font.LineSpacing) / 2)));
				}
				break;
			case State.Paused:
				graphics.DrawFilledRectangle(new Rectangle(0, 0, 1280, 720), Color.Black * 0.5f);
				string pausedText = "PAUSED";
				Vector2 pausedSize = font.MeasureText(pausedText);
				Vector2 pausedPosition = (KingSwing.ViewportDisplaySize - pausedSize) / 2;
				graphics.DrawOutlinedText(font, pausedText, Color.Black, Color.White, new Vector2((int)pausedPosition.X, (int)pausedPosition.Y));
				// The underlay is centred on the selected row: its Y is the row's Y plus half an
				// item height minus half the texture height.
				destination = sPauseVectors[sSelectedIndex];
				menuUnderlayPosition = new Vector2((1280 - sMenuUnderlayTex.Width) / 2, (int)(destination.Y + HalfMenuItemHeight - sMenuUnderlayTex.Height / 2));
				graphics.DrawTexture(sMenuUnderlayTex, Color.White, menuUnderlayPosition);
				graphics.DrawOutlinedText(UIManager.MenuFont, "resume", Color.Black, Color.White, sPauseVectors[0]);
				graphics.DrawOutlinedText(UIManager.MenuFont, "retry", Color.Black, Color.White, sPauseVectors[1]);
				graphics.DrawOutlinedText(UIManager.MenuFont, "modes menu", Color.Black, Color.White, sPauseVectors[2]);
                width = buttonA.Width + 120;
                height = Math.Max(buttonA.Height, font.LineSpacing);
                // Button hints are placed from the bottom-right corner, inset 128 by 72, with the
                // buy hint one row above accept.
                origin = KingSwing.ViewportDisplaySize - new Vector2(width + 128, height + 72);
                origin = new Vector2((int)origin.X, (int)origin.Y);
				if(Guide.IsTrialMode) 
				{
	                graphics.DrawTexture(buttonX, Color.White, new Vector2(origin.X, (int)(origin.Y + (height - buttonX.Height) / 2 - height)));
	                graphics.DrawOutlinedText(UIManager.MenuFont, buyText, Color.Black, Color.White, new Vector2(origin.X + buttonX.Width, (int)(origin.Y + (height - font.LineSpacing) / 2 - height)));
				}
				graphics.DrawTexture(buttonA, Color.White, new Vector2(origin.X, (int)(origin.Y + (height - buttonA.Height) / 2)));
				graphics.DrawOutlinedText(UIManager.MenuFont, acceptText, Color.Black, Color.White, new Vector2(origin.X + buttonA.Width, (int)(origin.Y + (height - font.LineSpacing) / 2)));
				break;
			case State.Gameover:
				graphics.DrawTexture(sDeathMenuTex, Color.White, new Vector2(240, 60));
				StringBuilderTools.Append("DISTANCE TRAVELED: ");
				StringBuilderTools.Append((int)sDistanceTraveled);
				Vector2 gameoverSize = StringBuilderTools.Measure(font);
				Vector2 gameoverPosition = new Vector2((int)((KingSwing.ViewportDisplayWidth - gameoverSize.X) / 2), 60 + 100);
				graphics.DrawText(UIManager.MenuFont, StringBuilderTools.Instance, Color.White, gameoverPosition);
				StringBuilderTools.Clear();
				StringBuilderTools.Append("PERSONAL BEST: ");
				StringBuilderTools.Append((int)PersonalBest);
				gameoverSize = StringBuilderTools.Measure(font);
				gameoverPosition = new Vector2((int)((KingSwing.ViewportDisplayWidth - gameoverSize.X) / 2), 60 + 100 + MenuItemHeight);
				graphics.DrawText(UIManager.MenuFont, StringBuilderTools.Instance, Color.White, gameoverPosition);
				StringBuilderTools.Clear();
				destination = sGameOverVectors[sSelectedIndex];
				menuUnderlayPosition = new Vector2((1280 - sMenuUnderlayTex.Width) / 2, (int)(destination.Y + HalfMenuItemHeight - sMenuUnderlayTex.Height / 2));
				graphics.DrawTexture(sMenuUnderlayTex, Color.White, menuUnderlayPosition);
				graphics.DrawText(UIManager.MenuFont, "retry", Color.White, sGameOverVectors[0]);
				graphics.DrawText(UIManager.MenuFont, "high scores", Color.White, sGameOverVectors[1]);
				graphics.DrawText(UIManager.MenuFont, "modes menu", Color.White, sGameOverVectors[2]);
				// Share is drawn grey when communication is blocked, which matches the shorter
				// menu in HandleInput.
				graphics.DrawText(UIManager.MenuFont, "share score", gamer != null && gamer.Privileges.AllowCommunication == GamerPrivilegeSetting.Blocked ? Microsoft.Xna.Framework.Color.DimGray : Microsoft.Xna.Framework.Color.White, sGameOverVectors[3]);
                width = buttonA.Width + 120;
                height = Math.Max(buttonA.Height, font.LineSpacing);
                // The game-over hints are inset 252 from the right instead of 128.
                origin = KingSwing.ViewportDisplaySize - new Vector2(width + 252, height + 72);
                origin = new Vector2((int)origin.X, (int)origin.Y);
				if(Guide.IsTrialMode) 
				{
	                graphics.DrawTexture(buttonX, Color.White, new Vector2(origin.X, (int)(origin.Y + (height - buttonX.Height) / 2) - height));
	                graphics.DrawOutlinedText(UIManager.MenuFont, buyText, Color.Black, Color.White, new Vector2(origin.X + buttonX.Width, (int)(origin.Y + (height - font.LineSpacing) / 2 - height)));
				}
				graphics.DrawTexture(buttonA, Color.White, new Vector2(origin.X, (int)(origin.Y + (height - buttonA.Height) / 2)));
				graphics.DrawOutlinedText(UIManager.MenuFont, acceptText, Color.Black, Color.White, new Vector2(origin.X + buttonA.Width, (int)(origin.Y + (height - font.LineSpacing) / 2)));
				break;
			case State.TrialLimit:
				graphics.DrawFilledRectangle(new Rectangle(0, 0, 1280, 720), Color.Black * 0.5f);
				string trialLimitText = "NICE SWINGING! PRESS X TO SEE WHERE YOU RANK ONLINE!";
				Vector2 trialLimitSize = font.MeasureText(trialLimitText);
				Vector2 trialLimitPosition = (KingSwing.ViewportDisplaySize - trialLimitSize) / 2;
				graphics.DrawOutlinedText(UIManager.MenuFont, trialLimitText, Color.Black, Color.White, trialLimitPosition);
				destination = sTrialLimitVectors[sSelectedIndex];
				menuUnderlayPosition = new Vector2((1280 - sMenuUnderlayTex.Width) / 2, (int)(destination.Y + HalfMenuItemHeight - sMenuUnderlayTex.Height / 2));
				graphics.DrawTexture(sMenuUnderlayTex, Color.White, menuUnderlayPosition);
				graphics.DrawOutlinedText(UIManager.MenuFont, "buy", Color.Black, Color.White, sTrialLimitVectors[0]);
				graphics.DrawOutlinedText(UIManager.MenuFont, "retry", Color.Black, Color.White, sTrialLimitVectors[1]);
				// Resume is greyed in trial mode, where HandleInput stops navigation at index 1.
				graphics.DrawOutlinedText(UIManager.MenuFont, "resume", Color.Black, Guide.IsTrialMode ? Color.DimGray : Color.White, sTrialLimitVectors[2]);
                width = buttonA.Width + 120;
                height = Math.Max(buttonA.Height, font.LineSpacing);
                origin = KingSwing.ViewportDisplaySize - new Vector2(width + 128, height + 72);
                origin = new Vector2((int)origin.X, (int)origin.Y);
                graphics.DrawTexture(buttonX, Color.White, new Vector2(origin.X, (int)(origin.Y + (height - buttonB.Height) / 2) - height));
                graphics.DrawOutlinedText(UIManager.MenuFont, buyText, Color.Black, Color.White, new Vector2(origin.X + buttonB.Width, (int)(origin.Y + (height - font.LineSpacing) / 2 - height)));
				graphics.DrawTexture(buttonA, Color.White, new Vector2(origin.X, (int)(origin.Y + (height - buttonA.Height) / 2)));
				graphics.DrawOutlinedText(UIManager.MenuFont, acceptText, Color.Black, Color.White, new Vector2(origin.X + buttonA.Width, (int)(origin.Y + (height - font.LineSpacing) / 2)));
				break;
			}
			// These overlays are drawn last so they cover the menus. The disconnect and guide
			// shades match the early returns in Update and HandleInput.
			if(Guide.IsTrialMode) 
			{
				StringBuilderTools.Append("evaluation mode");
				Vector2 trialSize = StringBuilderTools.Measure(UIManager.MenuFont);
				graphics.DrawOutlinedText(UIManager.MenuFont, StringBuilderTools.Instance, Color.Black, Color.White, new Vector2((int)((KingSwing.ViewportDisplayWidth - trialSize.X) / 2), 72));
				StringBuilderTools.Clear();
			}
			if(!InputManager.ControllingGamepadAdapter.CurrentState.IsConnected) 
			{
				graphics.DrawFilledRectangle(new Rectangle(0, 0, 1280, 720), Color.Black * 0.8f);
				string labelText = "GAMEPAD";
				Vector2 labelSize = UIManager.VeryLargeFont.MeasureText(labelText);
				// The large label sits half a large-font line above centre, and the small label
				// half a line below.
				Vector2 labelPosition = (KingSwing.ViewportDisplaySize - labelSize) / 2 + new Vector2(0, -UIManager.VeryLargeFont.LineSpacing / 2);
				graphics.DrawOutlinedText(UIManager.VeryLargeFont, labelText, Color.Gray, Color.White, labelPosition);
				labelText = "DISCONNECTED";
				labelSize = font.MeasureText(labelText);
				labelPosition = (KingSwing.ViewportDisplaySize - labelSize) / 2 + new Vector2(0, UIManager.VeryLargeFont.LineSpacing / 2);
				graphics.DrawOutlinedText(font, labelText, Color.Gray, Color.White, labelPosition);
			}
			if(Guide.IsVisible)
				graphics.DrawFilledRectangle(new Rectangle(0, 0, 1280, 720), Color.Black * 0.7f);
			graphics.Flush();
		}
		//--------------------------------------------------
		private static void SaveScores() 
		{
			// Adds the truncated distance to the table for the current mode; any other mode adds
			// nothing.
			HighscoreManager scoreManager = KingSwing.ScoreManager;
			switch(Mode) 
			{
			case GameMode.Endless:
				scoreManager.AddHighscore(HighscoreTable.Endless, (int)sDistanceTraveled);
				break;
			case GameMode.TimeAttack:
				scoreManager.AddHighscore(HighscoreTable.TimeAttack, (int)sDistanceTraveled);
				break;
			case GameMode.Ropes:
				scoreManager.AddHighscore(HighscoreTable.Ropes, (int)sDistanceTraveled);
				break;
			}
		}		
		//--------------------------------------------------
		public static void Start() 
		{
			// Only switches the state; it does not reset the player, the timers or the lives.
			sState = State.Running;
		}
		//--------------------------------------------------
		public static void Stop() 
		{
			// Stops and drops the yell and bird call instances. The flapping, splash and bubbles
			// instances are stopped only by Reset.
			if(sYellInstance != null && sYellInstance.State != SoundState.Stopped) 
			{
				sYellInstance.Stop();
				sYellInstance = null;
			}
			if(sBirdCallInstance != null && sBirdCallInstance.State != SoundState.Stopped) 
			{
				sBirdCallInstance.Stop();
				sBirdCallInstance = null;
			}
		}
		//--------------------------------------------------
		public static void Reset(bool useLives)
		{
			// useLives true respawns near the last distance and keeps the lives; false restarts
			// from X 0 with 5 lives. Both paths restore 60 s and 10 ropes, stop sounds and despawn
			// the bird.
			sBloodManager.Reset();
            sPiranhaManager.Clear();
			if(useLives) 
			{
				// FindSpawnPosition picks a spawn X from the death distance, and the result also
				// becomes the distance shown.
				sDistanceTraveled = sRockManager.FindSpawnPosition(sDistanceTraveled);
				sPlayer.Reset(new Vector2(sDistanceTraveled, 2));
			}
			else 
			{
				sPlayer.Reset(new Vector2(0, 2));
				sDistanceTraveled = 0;
				sLives = 5;
			}
			if(sRope.State != RopeState.None)
				sRope.Remove();
			// Update the world once so the bodies can be detected again right after the reset
			sWorld.Step(KingSwing.FixedTimeStep);
			// Move the camera and add the player to any middleware that needs it
			sCamera.FocusBody = Player.Body;
			// Menus start at their first item after any reset.
			sSelectedIndex = 0;
			sTimeRemaining = 60f;
			sRopesRemaining = 10;
			if(sYellInstance != null && sYellInstance.State != SoundState.Stopped) 
			{
				sYellInstance.Stop();
				sYellInstance = null;
			}
			if(sBirdCallInstance != null && sBirdCallInstance.State != SoundState.Stopped) 
			{
				sBirdCallInstance.Stop();
				sBirdCallInstance = null;
			}
			// These three sounds are stopped only while Playing; a paused instance keeps its
			// reference.
			if(sFlappingInstance != null && sFlappingInstance.State == SoundState.Playing) 
			{
				sFlappingInstance.Stop();
				sFlappingInstance = null;
			}
			if(sSplashInstance != null && sSplashInstance.State == SoundState.Playing) 
			{
				sSplashInstance.Stop();
				sSplashInstance = null;
			}
			if(sBubblesInstance != null && sBubblesInstance.State == SoundState.Playing) 
			{
				sBubblesInstance.Stop();
				sBubblesInstance = null;
			}
			// Both bird timers restart, so the next bird waits the current sBirdSpawnTime again.
			sElapsedBirdSpawnTime = sElapsedBirdDespawnTime = 0;
			sBird.Despawn();
		}
		//--------------------------------------------------
		public static void KillPlayer() 
		{
			// Shared by drowning and time-out. It removes any rope, spends a life, records the
			// distance and best, and stops the yell.
			Player.Kill();
			if(sRope.State != RopeState.None)
				sRope.Remove();
			// The floor of -1 stops repeated kills from going any lower, and Update treats -1 as
			// out of lives.
			sLives = Math.Max(sLives - 1, -1);
			sDistanceTraveled = (int)Math.Max(sPlayer.Position.X, 0);
			if(sDistanceTraveled > PersonalBest) 
			{
				sIsNewScore = true;
				PersonalBest = sDistanceTraveled;
			}
			if(sYellInstance != null && sYellInstance.State == SoundState.Playing) 
			{
				sYellInstance.Stop();
				sYellInstance = null;
			}
			// The gore flag is read at each death, so changing it takes effect at the next one.
			if(IsGoreEnabled)
				sBloodManager.Spawn();
		}
		//--------------------------------------------------
		private static void HitDeathThreshold() 
		{
			// The camera stops following the body and holds the player's last position.
			sCamera.FocusBody = null;
			sCamera.Focus = Player.Position;
			sSplashInstance = SoundManager.PlaySound(sSplash, false, 0, 0);
			sBubblesInstance = SoundManager.PlaySound(sBubbles, false, 0, 0);
			KillPlayer();
		}
		#region Event Handling
		//--------------------------------------------------
		private static void DeathThreshold_OnCollision()
		{
			// Contacts are skipped while the player is already dead.
			if(!Player.IsDead)
				HitDeathThreshold();
		}
		//--------------------------------------------------
		private static void PiranhaThreshold_OnCollision() 
		{
			// Spawns a piranha cluster only while the player is alive and the manager allows one.
			if(!Player.IsDead && sPiranhaManager.CanSpawnAttackCluster)
				sPiranhaManager.SpawnCluster();
		}
		//--------------------------------------------------
		private static void Rope_Connected() 
		{
			// The fixture's collision category picks the sound, and grabbing the bird also
			// restarts its despawn timer.
			if(sRope.ConnectedFixture.CollisionCategories == Categories.Rock) 
			{
				SoundManager.PlaySound(sHitRockSound, false, 0, 0);
			}
			else if(sRope.ConnectedFixture.CollisionCategories == Categories.Bird) 
			{
				sElapsedBirdDespawnTime = 0;
				SoundManager.PlaySound(sSquawk, false, 0, 0);
			}
		}
		#endregion
		//--------------------------------------------------
		private static bool CheckPurchase() 
		{
			// Shows the marketplace when the signed-in gamer may buy content, otherwise a one-pane
			// online sign-in. Exceptions from the guide are swallowed. It returns true whenever
			// the purchase button was pressed in trial mode, even if nothing opened.
			if(Guide.IsTrialMode && InputManager.IsPressed("Purchase")) 
			{
				try 
				{
					SignedInGamer gamer = Gamer.SignedInGamers[InputManager.ControllingPlayer];
					if(gamer != null) 
					{
						if(gamer.Privileges.AllowPurchaseContent) 
						{
							Guide.ShowMarketplace(InputManager.ControllingPlayer);
						}
						else 
						{
							Guide.ShowSignIn(1, true);
						}
					}
					else 
					{
						Guide.ShowSignIn(1, true);
					}
				}
				catch {}
				return true;
			}
			return false;
		}
		//--------------------------------------------------
		private static bool TryPurchase() 
		{
			// The same flow as CheckPurchase without the button check, used by the trial menu's
			// buy entry.
			if(Guide.IsTrialMode) 
			{
				try 
				{
					SignedInGamer gamer = Gamer.SignedInGamers[InputManager.ControllingPlayer];
					if(gamer != null) 
					{
						if(gamer.Privileges.AllowPurchaseContent) 
						{
							Guide.ShowMarketplace(InputManager.ControllingPlayer);
						}
						else 
						{
							Guide.ShowSignIn(1, true);
						}
					}
					else 
					{
						Guide.ShowSignIn(1, true);
					}
				}
				catch {}
				return true;
			}
			return false;
		}
		//--------------------------------------------------
		private static void ShareScores() 
		{
			// Opens a message to the gamer's friends stating the distance. With nobody signed in
			// it asks for sign-in, and with communication blocked it does nothing. Exceptions are
			// swallowed.
			try 
			{
				SignedInGamer gamer = Gamer.SignedInGamers[InputManager.ControllingPlayer];
				if(gamer != null) 
				{
					if(gamer.Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked) 
					{
						Guide.ShowComposeMessage(InputManager.ControllingPlayer, "I traveled " + sDistanceTraveled + " meters in King Swing!", gamer.GetFriends());
					}
				}
				else 
				{
					Guide.ShowSignIn(1, true);
				}
			}
			catch (Exception) {}
		}
		#endregion
		#region Fields
		//--------------------------------------------------
		private static State sState = State.Running;
		//--------------------------------------------------
		private const float RiverFlowSpeed = 200;
		/// <summary>
		/// The flip interval, game-over delay and launch wait are in seconds; the menu heights are
		/// in pixels; the trial limit is in the same units as distance.
		/// </summary>
		private const float ThumbstickFlipSpeed = 0.75f;
        private const float VelocityThreshold = 20f;
        private const float GameoverDelay = 3f;
        private const float MenuItemHeight = 43f;
        private const float HalfMenuItemHeight = 21.5f;
        private const float TrialDistanceLimit = 400;
		private static GameMode sMode;
		private static World sWorld;
		private static Camera sCamera;
		private static Player sPlayer;
		private static Bird sBird;
		private static Rope sRope;
		private static Border sBorder;
		private static DeathThreshold sDeathThreshold;
		private static PiranhaThreshold sPiranhaThreshold;
		private static RockManager sRockManager;
		private static BloodManager sBloodManager;
        private static PiranhaManager sPiranhaManager;
        private static CheckpointManager sCheckpointManager;
		/// <summary>
		/// Seconds since death, zeroed when the game-over delay passes.
		/// </summary>
		private static float sElapsedDeathTime;
		private static bool sAreScoresAdded;
		/// <summary>
		/// Endless lives; -1 means out of lives.
		/// </summary>
		private static int sLives = 5;
		private static float sTimeRemaining = 60;
		private static int sRopesRemaining = 10;
		private static bool sIsNewScore;
		private static bool sIsNight;
        private static bool sIsLaunching;
        private static float sElapsedLaunchTime;
        private static float sElapsedBirdSpawnTime;
        private static float sBirdSpawnTime;
        private static float sElapsedBirdDespawnTime;
 		private static Rectangle sGameoverOverlayRect = new Rectangle(240, 60, 800, 600);
		/// <summary>
		/// Set from the player's X while alive, and truncated to int when shown and saved.
		/// </summary>
		private static float sDistanceTraveled;
		//--------------------------------------------------
		private static Texture sStars;
		private static Texture sBackground;
		private static Texture sSwishClouds;
		private static Texture sFluffyClouds;
		private static Texture sBackgroundMountains;
		private static Texture sBackMountainFog;
		private static Texture sMidgroundMountains;
		private static Texture sMidMountainFog;
		private static Texture sRiverBase;
		private static Texture sRiver;
		/// <summary>
		/// Grows by the flow speed on each running frame and shifts the river's source rectangle.
		/// </summary>
		private static float sRiverDelta;
		private static RenderTarget2D sShaderRender;
		private static RenderTarget2D sFinalRender;
		private static Shader sOverlayShader;
		private static SoundInstance sBirdCallInstance;
		private static Sound sBirdCallSound;
		private static Sound sHitRockSound;
		private static SoundInstance sYellInstance;
		private static Sound sWhoosh;
		private static Sound sYell;
		/// <summary>
		/// Shared by all three menus and used to index the matching position array, so its value
		/// must fit the menu being shown.
		/// </summary>
		private static int sSelectedIndex;
		private static Vector2[] sPauseVectors = new Vector2[3];
		private static Vector2[] sGameOverVectors = new Vector2[4];
		private static Vector2[] sTrialLimitVectors = new Vector2[3];
		//--------------------------------------------------
		private static Texture sDeathMenuTex;
		private static Texture sMenuUnderlayTex;
		private static Texture sLifeIcon;
		private static SoundInstance sFlappingInstance;
		private static SoundInstance sSplashInstance;
		private static SoundInstance sBubblesInstance;
		private static Sound sFlapping;
		private static Sound sSplash;
		private static Sound sSquawk;
		private static Sound sBubbles;
		private static bool sIsGoreEnabled = true;
		private static Sprite sTrialThumbstick;
		private static Texture sTrialPlus;
		private static Texture sTrialA;
		private static float sElapsedThumbstickTime;
		private static int sThumbstickFrame;
		/// <summary>
		/// The session states that Update, HandleInput and DrawUI switch on.
		/// </summary>
		enum State 
		{
			Exiting,
			Running,
			Paused,
			Gameover,
			TrialLimit
		}
		#endregion
	}
}
