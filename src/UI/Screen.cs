/*
 * Base screen that fades in and out by moving TransitionPosition between 1 (off, fully
 * transparent) and 0 (on, fully opaque), and derives its ScreenState from that. UIManager drives
 * Update with focus and cover flags. Exiting a screen fades it out, then removes it and shows the
 * screen named by ActivateScreen. Load fills the shared menu textures and sounds that subclasses
 * use, so overrides call it first. Draw centres an optional background.
 */
namespace LorreNor.KingSwing.UI {
    #region Using Statements
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Texture = LorreNor.KingSwing.Texture;
    using LorreNor.KingSwing.Audio;
    #endregion
    
    public abstract class Screen : Asset {
        public Screen(string name) : base(name) {
            // Starting at 1 means a new screen is invisible and fades in on its first updates.
            TransitionPosition = 1f;
            ScreenState = ScreenState.TransitionOn;
            BackgroundColor = Color.White;
        }

        public bool IsPopUp { get; protected set; }
        public TimeSpan TransitionOnTime { get; protected set; }
        public TimeSpan TransitionOffTime { get; protected set; }
        public float TransitionPosition { get; protected set; }
        public ScreenState ScreenState { get; protected set; }
        public bool IsExiting { get; protected internal set; }
        public string ActivateScreen { get; set; }
        /// <summary>
        /// Opacity mirrors the transition: position 0.25 gives opacity 0.75.
        /// </summary>
        public float Opacity { get { return 1f - TransitionPosition; } }
        /// <summary>
        /// Hidden and TransitionOff screens are not active, and neither is any screen whose last
        /// update was told that another screen has focus.
        /// </summary>
        public bool IsActive { get { return !mOtherScreenHasFocus && (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active); } }
        public Color BackgroundColor { get; set; }
        public Texture Background { get; set; }
        public Texture MenuUnderlay { get; private set; }
        public Texture DirectionIndicatorHorizontal { get; private set; }
        public Texture DirectionIndicatorVertical { get; private set; }
        public Texture ButtonA { get; private set; }
        public Texture ButtonB { get; private set; }
        public Texture ButtonX { get; private set; }
        public Texture ButtonY { get; private set; }
        public Texture RightTrigger { get; private set; }
        public Texture LeftTrigger { get; private set; }
        public Sound MainThemeSound { get; private set; }
        public Sound NavigateBackwardSound { get; private set; }
        public Sound NavigateForwardSound { get; private set; }
        public Sound NavigateLeftRightSound { get; private set; }
        public Sound NavigateUpDownSound { get; private set; }
        private bool mOtherScreenHasFocus = false;

        public virtual void Load(GraphicsDevice graphicsDevice, ContentManager contentManager) {
            MenuUnderlay = Texture.Load("UI/Screen/MenuUnderlay");
            DirectionIndicatorHorizontal = Texture.Load("UI/Screen/DirectionIndicatorHorizontal");
            DirectionIndicatorVertical = Texture.Load("UI/Screen/DirectionIndicatorVertical");
            ButtonA = Texture.Load("UI/Button/A");
            ButtonB = Texture.Load("UI/Button/B");
            ButtonX = Texture.Load("UI/Button/X");
            ButtonY = Texture.Load("UI/Button/Y");
            LeftTrigger = Texture.Load("UI/Button/LeftTrigger");
            RightTrigger = Texture.Load("UI/Button/RightTrigger");
            MainThemeSound = Sound.Load("Theme/Main", SoundType.Music);
            NavigateLeftRightSound = Sound.Load("UI/NavigateLeftRight", SoundType.Effect);
            NavigateUpDownSound = Sound.Load("UI/NavigateUpDown", SoundType.Effect);
            NavigateForwardSound = Sound.Load("UI/NavigateForward", SoundType.Effect);
            NavigateBackwardSound = Sound.Load("UI/NavigateBackward", SoundType.Effect);
        }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
            mOtherScreenHasFocus = otherScreenHasFocus;

            // Exiting takes priority over being covered, and the handover only happens once the
            // fade-out reaches 1.
            if (IsExiting) {
                ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, TransitionOffTime, 1)) {
                    UIManager.HideScreen(this);
                    UIManager.ShowScreen(AssetManager.Find<Screen>(ActivateScreen));
                }
            } else if (coveredByOtherScreen) {
                // A covered screen fades out and becomes Hidden, but it stays in the active list.
                if (UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenState = ScreenState.TransitionOff;
                else
                    ScreenState = ScreenState.Hidden;
            } else {
                // Otherwise the screen fades in, and it stays Active once the position reaches 0.
                if (UpdateTransition(gameTime, TransitionOnTime, -1))
                    ScreenState = ScreenState.TransitionOn;
                else
                    ScreenState = ScreenState.Active;
            }
        }

        public virtual void HandleInput(GameTime gameTime) {
        }

        public virtual void Draw(Graphics graphics, GameTime gameTime) {
            if (Background != null) {
                // Centres the background on the display; a background larger than the display gets
                // a negative offset and overhangs equally on both sides.
                Vector2 position = new Vector2(KingSwing.ViewportDisplayWidth - Background.Width, KingSwing.ViewportDisplayHeight - Background.Height) / 2f;
                graphics.DrawTexture(Background, Color.White, position);
            }
        }

        public void ExitScreen() {
            // Only sets the flag; the fade-out and removal happen in later Update calls.
            IsExiting = true;
        }

        /// <summary>
        /// Returns true while the transition is still moving and false once it has reached its end,
        /// clamped into 0 to 1. The step is elapsed time over duration: a 16.7 ms frame with a 250
        /// ms duration moves 0.0668, so the transition takes about 15 frames. A zero duration jumps
        /// the whole way at once.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction) {
            float transitionDelta;

            if (time == TimeSpan.Zero)
                transitionDelta = 1f;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            TransitionPosition += transitionDelta * direction;

            if ((direction < 0 && TransitionPosition <= 0f)
            ||  (direction > 0 && TransitionPosition >= 1f)) {
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0f, 1f);
                return false;
            }

            return true;
        }
    } // LorreNor.KingSwing.UI.Screen class
} // LorreNor.KingSwing.UI namespace
