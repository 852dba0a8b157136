/*
 * Carries the gamepad buttons for an input event; the array is copied into a list, so later edits
 * to the array don't change Count or Contains.
 */
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace LorreNor.KingSwing.Input
{
    public class GamepadButtonEventArgs
    {
        private List<Buttons> mButtons;

        public GamepadButtonEventArgs(Buttons[] buttons)
        {
            mButtons = new List<Buttons>(buttons);
        }

        public int Count { get { return mButtons.Count; } }

        public bool Contains(Buttons button)
        {
            return mButtons.Contains(button);
        }
    }
}
