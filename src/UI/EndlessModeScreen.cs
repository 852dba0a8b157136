/*
 * A gameplay screen that adds nothing to GameplayScreen and only passes the string "Endless" to
 * its base constructor.
 */
namespace LorreNor.KingSwing.UI
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;

    public class EndlessModeScreen : GameplayScreen
    {
        public EndlessModeScreen() : base("Endless")
        {
        }
    }
}
