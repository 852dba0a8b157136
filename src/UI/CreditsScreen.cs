/*
 * Shows a fixed list of credit lines centered on screen and a B-button "Back" prompt in the lower
 * right corner, and returns to the main menu when Cancel is pressed. Load sets the sub-menu
 * background after the base screen loads. HandleInput sets the next screen before passing control
 * to the base class.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using LorreNor.KingSwing.Input;

namespace LorreNor.KingSwing.UI
{
    /// <summary>
	/// Summary description for CreditsScreen.
	/// </summary>
	public class CreditsScreen : Screen
    {
        /// <summary>
        /// Entries at index 0 and 4 are drawn in the large font; the empty string leaves a blank
        /// 40-pixel row between the two groups.
        /// </summary>
        string[] mCredits = new string[]
        {
            "Harbor Light Interactive",
            "design - jamie north",
            "design - sam reed",
            "",
            "Bright Falcon Works",
            "production/design - alex stone",
            "programming - chris lane",
            "art - pat moore"
        };

		public CreditsScreen()
            : base("Credits")
        {
			this.TransitionOnTime = TimeSpan.FromSeconds(0.25);
			this.TransitionOffTime = TimeSpan.FromSeconds(0.25);
        }

		public override void Load(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
			base.Load(graphicsDevice, contentManager);
			Background = Texture.Load("UI/Screen/SubMenu");
		}
        
        public override void HandleInput(GameTime gameTime)
        {
            if (InputManager.IsPressed("Cancel"))
            {
                ExitScreen();
                ActivateScreen = "Main Menu";
            }
            
            base.HandleInput(gameTime);
        }

        public override void Draw(Graphics graphics, GameTime gameTime)
        {
			base.Draw(graphics, gameTime);

            for (int i = 0; i < mCredits.Length; i++)
            {
                Font font = null;

                // The test is index-based, so inserting or reordering entries in mCredits means
                // updating these indices too.
                if (i == 0 || i == 4)
                    font = UIManager.LargeFont;
                else
                    font = UIManager.MenuFont;

                // Each line is centered by halving the viewport width minus its measured width;
                // rows start at y 200 and step by 40, so index 4 lands at 360.
                graphics.DrawOutlinedText(font, mCredits[i],
                    Color.Black, Color.White, new Vector2((int)((KingSwing.ViewportDisplayWidth - font.MeasureText(mCredits[i]).X) / 2), 200 + (i * 40)));
            }

            string backText = "Back";
            Vector2 textSize = UIManager.MenuFont.MeasureText(backText);

            // The prompt box is the button width plus 120 for the label, and as tall as the larger
            // of the button and the text.
            float width = ButtonB.Width + 120;
            float height = Math.Max(ButtonB.Height, textSize.Y);

            // The box's right edge stays 128 pixels from the viewport's right edge and its bottom
            // 72 from the bottom, truncated to whole pixels.
            Vector2 position = KingSwing.ViewportDisplaySize - (new Vector2(width + 128, height + 72));
            position = new Vector2((int)position.X, (int)position.Y);

            // draw B button and text
            graphics.DrawTexture(ButtonB, Color.White, new Vector2(position.X, (int)(position.Y + ((height - ButtonB.Height) / 2))));
            // The label starts right after the button, and both are vertically centered within the
            // box height.
            graphics.DrawOutlinedText(UIManager.MenuFont, backText, Color.Black, Color.White,
                new Vector2(position.X + ButtonB.Width, (int)(position.Y + ((height - textSize.Y) / 2))));
        }
    }
}
