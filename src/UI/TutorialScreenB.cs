/*
 * Second tutorial page, between TutorialA and TutorialC, with one description line centered
 * horizontally near the top.
 */
using Microsoft.Xna.Framework;

namespace LorreNor.KingSwing.UI
{
    /// <summary>
	/// Summary description for TutorialScreenB.cs
	/// </summary>
	public class TutorialScreenB : TutorialScreen
	{
        public TutorialScreenB()
            : base("TutorialB", "UI/Screen/TutorialB")
		{
            this.PreviousScreen = "TutorialA";
            this.NextScreen = "TutorialC";

            this.Description = "release the grapple by pressing 'A' again.";
            // Centers by subtracting half the measured text width from half the viewport width;
            // measuring here means MenuFont must be loaded before construction.
            this.DescriptionPosition = new Vector2((int)(KingSwing.HalfViewportDisplayWidth - (UIManager.MenuFont.MeasureText(Description).X / 2)), 60);
		}
	}
}
