/*
 * Binds one named input to gamepad buttons, keyboard keys, analog stick axes, and key or button
 * directions, then answers queries about it for a given player. The three boolean queries check
 * that player's gamepad buttons first and then the keyboard, returning true on the first match;
 * the keyboard checks take no player. GetAxis instead adds every mapped contribution together and
 * clamps the sum to the range −1 to 1. Mappings can only be added, and duplicates are kept.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LorreNor.KingSwing.Input
{
    /// <summary>
    /// Summary description for InputMap.
    /// </summary>
    public class InputMap
    {
        /// <summary>
        /// Pairs a thumbstick with the component of its position to read.
        /// </summary>
        protected struct AnalogAxis
        {
            public Analog Analog;
            public Axis Axis;

            public AnalogAxis(Analog analog, Axis axis)
            {
                Analog = analog;
                Axis = axis;
            }
        }

        /// <summary>
        /// In GetAxis, a held key adds +1 for Up or Right and −1 for Down or Left.
        /// </summary>
        protected struct KeyAxis
        {
            public Keys Key;
            public Axis Axis;

            public KeyAxis(Keys key, Axis axis)
            {
                Key = key;
                Axis = axis;
            }
        }

        /// <summary>
        /// Same as KeyAxis, but for a gamepad button.
        /// </summary>
        protected struct ButtonAxis
        {
            public Buttons Button;
            public Axis Axis;

            public ButtonAxis(Buttons button, Axis axis)
            {
                Button = button;
                Axis = axis;
            }
        }

        /// <summary>
        /// The button and key lists serve only the boolean queries, and the three axis lists serve
        /// only GetAxis.
        /// </summary>
        private List<Buttons> mButtonMappings = new List<Buttons>();
        private List<Keys> mKeyMappings = new List<Keys>();
        private List<AnalogAxis> mAnalogAxisMappings = new List<AnalogAxis>();
        private List<KeyAxis> mKeyAxisMappings = new List<KeyAxis>();
        private List<ButtonAxis> mButtonAxisMappings = new List<ButtonAxis>();

        public InputMap(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Returns a copy, so changing the array doesn't change the map.
        /// </summary>
        public Buttons[] ButtonMappings
        {
            get { return mButtonMappings.ToArray(); }
        }

        public Keys[] KeyMappings
        {
            get { return mKeyMappings.ToArray(); }
        }

        /// <summary>
        /// Duplicate keys or buttons change nothing for the boolean queries.
        /// </summary>
        public void AssociateKey(Keys key)
        {
            mKeyMappings.Add(key);
        }

        public void AssociateButton(Buttons button)
        {
            mButtonMappings.Add(button);
        }

        public void AssociateAnalogAxis(Analog analog, Axis axis)
        {
            mAnalogAxisMappings.Add(new AnalogAxis(analog, axis));
        }

        /// <summary>
        /// Adding the same key twice makes it count twice in GetAxis before clamping.
        /// </summary>
        public void AssociateKeyAxis(Keys key, Axis axis)
        {
            mKeyAxisMappings.Add(new KeyAxis(key, axis));
        }

        public void AssociateButtonAxis(Buttons button, Axis axis)
        {
            mButtonAxisMappings.Add(new ButtonAxis(button, axis));
        }

        /// <summary>
        /// Only the button and key lists are checked; axis mappings never make the input count as
        /// down.
        /// </summary>
        public bool IsDown(PlayerIndex player)
        {
            GamepadAdapter gamepad = InputManager.GetGamepadAdapter(player);

            foreach (Buttons button in mButtonMappings)
                if (gamepad.IsButtonDown(button))
                    return true;

            foreach (Keys key in mKeyMappings)
                if (KeyboardAdapter.IsDown(key))
                    return true;

            return false;
        }

        /// <summary>
        /// Same scan order and first-match return as IsDown, with pressed detection left to the
        /// adapters.
        /// </summary>
        public bool IsPressed(PlayerIndex player)
        {
            GamepadAdapter gamepad = InputManager.GetGamepadAdapter(player);
            
            foreach (Buttons button in mButtonMappings)
                if (gamepad.IsButtonPressed(button))
                    return true;

            foreach (Keys key in mKeyMappings)
                if (KeyboardAdapter.IsPressed(key))
                    return true;

            return false;
        }

        public bool IsReleased(PlayerIndex player)
        {
            GamepadAdapter gamepad = InputManager.GetGamepadAdapter(player);

            foreach (Buttons button in mButtonMappings)
                if (gamepad.IsButtonReleased(button))
                    return true;

            foreach (Keys key in mKeyMappings)
                if (KeyboardAdapter.IsReleased(key))
                    return true;

            return false;
        }

        /// <summary>
        /// An analog mapping whose axis is Up, Down, Left or Right adds nothing, and a key or
        /// button mapping whose axis is Horizontal or Vertical adds nothing either.
        /// </summary>
        public float GetAxis(PlayerIndex player)
        {
            GamepadAdapter gamepad = InputManager.GetGamepadAdapter(player);
            float axis = 0;

            foreach (AnalogAxis analogMapping in mAnalogAxisMappings)
            {
                if (analogMapping.Analog == Analog.Left)
                {
                    if (analogMapping.Axis == Axis.Horizontal)
                        axis += gamepad.CurrentState.LeftStickPosition.X;
                    else if (analogMapping.Axis == Axis.Vertical)
                        axis += gamepad.CurrentState.LeftStickPosition.Y;
                }
                else if (analogMapping.Analog == Analog.Right)
                {
                    if (analogMapping.Axis == Axis.Horizontal)
                        axis += gamepad.CurrentState.RightStickPosition.X;
                    else if (analogMapping.Axis == Axis.Vertical)
                        axis += gamepad.CurrentState.RightStickPosition.Y;
                }
            }

            foreach (KeyAxis keyMapping in mKeyAxisMappings)
            {
                if (KeyboardAdapter.IsDown(keyMapping.Key))
                {
                    if (keyMapping.Axis == Axis.Up || keyMapping.Axis == Axis.Right)
                        axis++;
                    else if (keyMapping.Axis == Axis.Down || keyMapping.Axis == Axis.Left)
                        axis--;
                }
            }

            foreach (ButtonAxis buttonMapping in mButtonAxisMappings)
            {
                if (gamepad.IsButtonDown(buttonMapping.Button))
                {
                    if (buttonMapping.Axis == Axis.Up || buttonMapping.Axis == Axis.Right)
                        axis++;
                    else if (buttonMapping.Axis == Axis.Down || buttonMapping.Axis == Axis.Left)
                        axis--;
                }
            }

            // Example: left stick X at 0.6 plus a held Right key sums to 1.6 and clamps to 1; with
            // a held Left key instead, the sum is −0.4.
            return MathHelper.Clamp(axis, -1, 1);
        }
    }
}
