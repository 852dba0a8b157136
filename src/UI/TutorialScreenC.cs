/*
 * Third tutorial page, between TutorialB and TutorialD, with one description line centered
 * horizontally at y 360.
 */
using Microsoft.Xna.Framework;

namespace LorreNor.KingSwing.UI
{
    /// <summary>
	/// Summary description for TutorialScreenC.cs
	/// </summary>
	public class TutorialScreenC : TutorialScreen
	{
        public TutorialScreenC()
            : base("TutorialC", "UI/Screen/TutorialC")
		{
            this.PreviousScreen = "TutorialB";
            this.NextScreen = "TutorialD";

            this.Description = "grab onto the bird if you can!";
            // Centered the same way as TutorialScreenB, so MenuFont must already be loaded here
            // too.
            this.DescriptionPosition = new Vector2((int)(KingSwing.HalfViewportDisplayWidth - (UIManager.MenuFont.MeasureText(Description).X / 2)), 360);
		}
	}
}
