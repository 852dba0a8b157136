/*
 * Last tutorial page: it follows TutorialC, and Action returns to the main menu, with the accept
 * label changed to say so.
 */
using Microsoft.Xna.Framework;

namespace LorreNor.KingSwing.UI
{
    /// <summary>
	/// Summary description for TutorialScreenD.cs
	/// </summary>
	public class TutorialScreenD : TutorialScreen
	{
        public TutorialScreenD()
            : base("TutorialD", "UI/Screen/TutorialD")
		{
            this.PreviousScreen = "TutorialC";
            this.NextScreen = "Main Menu";
            this.AcceptText = "Main Menu";

            this.Description = "avoid the lake. fall in and you die." +
                "\nif you have any remaining lives," +
                "\nyou will respawn near a rock(endless mode only)." +
                "\ngood luck!";

            // Measures the whole four-line string to center it, so MenuFont must be loaded when
            // this constructor runs.
            this.DescriptionPosition = new Vector2((int)(KingSwing.HalfViewportDisplayWidth - (UIManager.MenuFont.MeasureText(Description).X / 2)), 300);
		}
	}
}
