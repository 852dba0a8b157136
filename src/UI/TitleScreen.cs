/*
 * Two splash screens. The title screen pulses a PRESS START prompt and hands control to the first
 * controller that presses Prompt. The logo screen waits one second once fully shown before moving
 * on. Each sets ActivateScreen to the next screen's name before calling ExitScreen.
 */
namespace LorreNor.KingSwing.UI
{
    #region Using Statements

    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Texture = LorreNor.KingSwing.Texture;
    using Microsoft.Xna.Framework.Content;
    using LorreNor.KingSwing.Input;
    using LorreNor.KingSwing.Audio;
    #endregion

    public class TitleScreen : Screen
    {
        #region Fields

        /// <summary>
        /// Seconds for each half of the pulse, so the prompt's alpha goes from 0 to 1 and back over
        /// 2.4 seconds.
        /// </summary>
        private const float FadeTime = 1.2f;

        private Game mGame;
        private float mElapsedFadeTime;
        private bool mInitialized;
        private bool mIsFadingIn = true;
        #endregion

        #region Constructor

        public TitleScreen(Game game) : base("Title")
        {
            mGame = game;

            this.TransitionOnTime = TimeSpan.FromSeconds(1.0);
            this.TransitionOffTime = TimeSpan.FromSeconds(1.0);
        }

        #endregion

        #region Methods

        public override void Load(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            base.Load(graphicsDevice, contentManager);

            this.Background = Texture.Load("UI/Screen/Splash");
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // mElapsedFadeTime bounces between 0 and FadeTime and is clamped at each end. Draw
            // divides it by FadeTime for alpha; for example, 0.6 s gives 0.5.
            if (mIsFadingIn)
            {
                mElapsedFadeTime += deltaTime;
                if (mElapsedFadeTime >= FadeTime)
                {
                    mElapsedFadeTime = FadeTime;
                    mIsFadingIn = false;
                }
            }
            else
            {
                mElapsedFadeTime -= deltaTime;
                if (mElapsedFadeTime <= 0f)
                {
                    mElapsedFadeTime = 0f;
                    mIsFadingIn = true;
                }
            }
            
            // Checks the four controller slots in order. The first one pressing Prompt becomes the
            // controlling player, and its index goes to KingSwing.ScoreManager.Initialize.
            // mInitialized stops later presses from firing again while the screen transitions off.
            if (!mInitialized)
            {
                for (int i = 0; i < 4; i++)
                {
                    PlayerIndex idx = (PlayerIndex)i;
                    if (InputManager.IsPressed("Prompt", idx))
                    {
                        SoundManager.PlaySound(NavigateForwardSound, false, 1f, 0f, 0f);
                        InputManager.ControllingPlayer = idx;
                        KingSwing.ScoreManager.Initialize(idx);
                        this.ActivateScreen = "Main Menu";
                        this.ExitScreen();
                        mInitialized = true;
                        break;
                    }
                }
            }

        }
        public override void Draw(Graphics graphics, GameTime gameTime)
        {
            base.Draw(graphics, gameTime);

            string title = "KING SWING";
            Vector2 size = UIManager.VeryLargeFont.MeasureText(title);
            // Text is centered on the viewport and shifted by a fixed offset. The position is cast
            // to whole pixels before drawing.
            Vector2 position = (KingSwing.ViewportDisplaySize - size) / 2 + new Vector2(0, -100);

            title = "PRESS START";
            size = UIManager.MenuFont.MeasureText(title);
            position = (KingSwing.ViewportDisplaySize - size) / 2 + new Vector2(0, 200);
            float alpha = mElapsedFadeTime / FadeTime;
            graphics.DrawText(UIManager.MenuFont, title,
                Color.White * alpha, new Vector2((int)position.X, (int)position.Y));
        }
        #endregion
    }

    /// <summary>
    /// Logo screen that hands over to the screen named DGLogo.
    /// </summary>
    public class QualetroLogoScreen : Screen
    {
        private const float Delay = 1f;

        private float mElapsedTime;

        public QualetroLogoScreen()
            : base("QualetroLogo")
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.25);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.25);
        }

        public override void Load(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            base.Load(graphicsDevice, contentManager);

            this.Background = Texture.Load("UI/Screen/QualetroLogo");
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Time counts only while Active, so the 0.25 second transition on is not part of the
            // one second delay.
            if (this.ScreenState == ScreenState.Active)
            {
                mElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (mElapsedTime >= Delay)
                {
                    this.ActivateScreen = "DGLogo";
                    this.ExitScreen();
                }
            }
        }
    }
}
