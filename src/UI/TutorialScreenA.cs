/*
 * First tutorial page: it follows the main menu, leads to TutorialB, and draws a three-line
 * description at a fixed position.
 */
using Microsoft.Xna.Framework;

namespace LorreNor.KingSwing.UI
{
    /// <summary>
	/// Summary description for TutorialScreenA.cs
	/// </summary>
	public class TutorialScreenA : TutorialScreen
	{
        public TutorialScreenA()
            : base("TutorialA", "UI/Screen/TutorialA")
		{
            this.PreviousScreen = "Main Menu";
            this.NextScreen = "TutorialB";

            // This runs after PreviousScreen is set, so the back label reads "Main Menu"; swapping
            // the two lines would assign null.
            this.BackText = PreviousScreen;

            this.Description = "use the left joystick to aim the " +
                "\ngrapple towards the rock formations. " +
                "\nthen, press 'A' to release.";

            this.DescriptionPosition = new Vector2(600, 270);
		}
	}
}
