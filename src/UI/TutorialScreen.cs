/*
 * Base for the tutorial pages. Each subclass supplies the screens before and after it, a
 * description and its position; the constructor supplies a background path plus the default "Next"
 * and "Previous" labels. Load sets the background after the base load, Update moves to NextScreen
 * on Action or PreviousScreen on Cancel, and Draw places the description and stacks the A and B
 * prompts in the lower right corner.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using LorreNor.KingSwing.Input;

namespace LorreNor.KingSwing.UI
{
	/// <summary>
	/// Summary description for TutorialScreen.
	/// </summary>
	public abstract class TutorialScreen : Screen
	{
		/// <summary>
		/// Content path kept until Load, where it is loaded as the background.
		/// </summary>
		private string mBackgroundTex;

		public TutorialScreen(string name, string backgroundTex)
			: base(name)
		{
			this.TransitionOnTime = TimeSpan.FromSeconds(0.30);
			this.TransitionOffTime = TimeSpan.FromSeconds(0.30);

            this.AcceptText = "Next";
			this.BackText = "Previous";

			mBackgroundTex = backgroundTex;
		}

		/// <summary>
		/// Screen names handed to ActivateScreen; they stay null unless a subclass sets them.
		/// </summary>
		public string PreviousScreen { get; protected set; }
		public string NextScreen { get; protected set; }

        public string AcceptText { get; protected set; }
		public string BackText { get; protected set; }

        public string Description { get; protected set; }
        public Vector2 DescriptionPosition { get; protected set; }

		public override void Load(GraphicsDevice graphicsDevice, ContentManager contentManager)
		{
			base.Load(graphicsDevice, contentManager);
			Background = Texture.Load(mBackgroundTex);
		}
		
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// check to continue to the game
			if (InputManager.IsPressed("Action"))
			{
				// Action is tested first, so if Action and Cancel are both pressed in the same
				// frame, only the forward move happens.
				this.ActivateScreen = NextScreen;
				this.ExitScreen();
			}
			else if (InputManager.IsPressed("Cancel"))
			{
				this.ExitScreen();
				this.ActivateScreen = PreviousScreen;
			}
		}

		public override void Draw(Graphics graphics, GameTime gameTime)
		{
			base.Draw(graphics, gameTime);

            Font font = UIManager.MenuFont;

            graphics.DrawOutlinedText(font, Description, Color.Black, Color.White, DescriptionPosition);

            string actionText = AcceptText;
            string backText = BackText;

            float width = ButtonB.Width + 120;
            // Each prompt row is as tall as the larger of the B button and the font's line
            // spacing; the A row sits one row height above the B row.
            float height = Math.Max(ButtonB.Height, font.LineSpacing);

            // The box's right edge stays 128 pixels from the viewport's right edge and its bottom
            // 72 from the bottom, truncated to whole pixels.
            Vector2 position = KingSwing.ViewportDisplaySize - (new Vector2(width + 128, height + 72));
            position = new Vector2((int)position.X, (int)position.Y);

            // draw A button and text
            graphics.DrawTexture(ButtonA, Color.White, new Vector2(position.X, (int)(position.Y + ((height - ButtonA.Height) / 2)) - height));
            // Labels sit just right of their buttons and are vertically centered in their row by
            // line spacing.
            graphics.DrawOutlinedText(UIManager.MenuFont, actionText, Color.Black, Color.White,
                new Vector2(position.X + ButtonA.Width, (int)(position.Y + ((height - font.LineSpacing) / 2)) - height));

            // draw B button and text
            graphics.DrawTexture(ButtonB, Color.White, new Vector2(position.X, (int)(position.Y + ((height - ButtonB.Height) / 2))));
            graphics.DrawOutlinedText(UIManager.MenuFont, backText, Color.Black, Color.White,
                new Vector2(position.X + ButtonB.Width, (int)(position.Y + ((height - font.LineSpacing) / 2))));
		}
	}
}
