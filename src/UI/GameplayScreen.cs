/*
 * Abstract screen that hands its per-frame update, input and drawing to GameplayManager, with
 * half-second transitions in and out.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Farseer;
using Farseer.Dynamics;
using Farseer.Dynamics.Contacts;
using Farseer.Dynamics.Joints;
using Farseer.Factories;
using Farseer.Common;
using Farseer.Common.Decomposition;


namespace LorreNor.KingSwing.UI
{
	/// <summary>
	/// Summary description for GameplayScreen.
	/// </summary>
	public abstract class GameplayScreen : Screen
	{
        public GameplayScreen(string name)
            : base(name)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Runs after the base update, with elapsed time passed as float seconds, about 0.0167
            // at 60 frames per second.
            GameplayManager.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

		public override void HandleInput(GameTime gameTime)
        {
			// HandleInput and Draw don't call the base versions, so on this screen only
			// GameplayManager handles input and draws.
			GameplayManager.HandleInput();
        }

        public override void Draw(Graphics graphics, GameTime gameTime)
        {
			GameplayManager.Draw(graphics);
		}
    }
}
