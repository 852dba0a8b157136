/*
 * Shows a loading screen that advances the gameplay rock manager by one step on each update and
 * turns its used chunk count into a progress fraction, which is drawn as a cropped bar texture.
 * When the step reports completion, world changes are processed and progress is set to full. On a
 * later update, while the screen is active, it hands off to the logo screen and exits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace LorreNor.KingSwing.UI
{
    public class LoadingScreen : Screen
    {
        Game mHost;

        Texture mLoadingBarTex;

        float mRockGenerationProgress;
        float mWorldProcessingProgress;

        Vector2 mLoadingPos;
        Rectangle mOuterLoadingRect;
        bool mDoneLoading;

        public LoadingScreen(Game host)
            : base("Loading")
        {
            mHost = host;
        }

        /// <summary>
        /// Loads graphics for the screen.
        /// </summary>
        public override void Load(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            Background = Texture.Load("UI/Screen/Loading");
            mLoadingBarTex = Texture.Load("UI/Screen/LoadingBar");
            mOuterLoadingRect = new Rectangle(340, 400, 600, 50);
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // This is checked before stepping, so the exit happens on an update after the one that
            // set the flag.
            if (mDoneLoading && IsActive)
            {
                //the first start up screen is the logo screen
                ActivateScreen = "QualetroLogo";
                ExitScreen();
            }

            RockManager rockManager = GameplayManager.RockManager;

            if (!rockManager.Step())
            {
                    // With 600 used chunks, 600/1200*0.98 = 0.49. The clamp caps progress at 0.95
                    // until the step reports completion.
                    mRockGenerationProgress = MathHelper.Clamp((((float)rockManager.UsedChunkCount)/1200f)*0.98f,0f,0.95f);
            }
            else
            {
                GameplayManager.World.ProcessChanges();
                mRockGenerationProgress = 0.98f;
                // 0.98 plus 0.02 sums to 1, filling the bar.
                mWorldProcessingProgress =0.02f;
                mDoneLoading = true;
            }
            

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(Graphics graphics, GameTime gameTime)
        {
            base.Draw(graphics, gameTime);

            // At progress 1 the width is 600-4 = 596. Together with the 2-pixel offset, this
            // leaves the bar inset on both sides. The Max keeps the width from going negative.
            graphics.DrawTexture(
                mLoadingBarTex,
                Color.White,
                new Vector2(mOuterLoadingRect.X + 2, mOuterLoadingRect.Y + 2),
                new Rectangle(0, 0, System.Math.Max((int)(mOuterLoadingRect.Width * (mRockGenerationProgress + mWorldProcessingProgress))-4, 0), mOuterLoadingRect.Height-4)
                );
        }
    }
}
