/*
 * Wraps one GamePadState snapshot and works out the stick values from it once, in the constructor.
 * Each stick is reshaped from the square range into a disc, and its absolute components, angle in
 * degrees and length are then stored. Triggers, connection and D-pad reads go straight to the
 * stored snapshot. IsButtonDown and IsButtonUp judge thumbstick-direction flags themselves from
 * the reshaped stick, with the larger axis deciding the direction, and pass every other button to
 * the snapshot, so a combination of flags is tested one thumbstick flag at a time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace LorreNor.KingSwing.Input
{
    public struct GamepadAdapterState
    {
        /// <summary>
        /// The call to this() zero-fills every field and auto-property backing field first, which a
        /// struct constructor needs before it may call the private property setters below.
        /// </summary>
        public GamepadAdapterState(ref GamePadState baseState)
            : this()
        {
            // GamePadState is a struct, so the snapshot is copied here, and later reads ignore any
            // change to the caller's variable.
            mBaseState = baseState;
            LeftStickPosition = baseState.ThumbSticks.Left;
            RightStickPosition = baseState.ThumbSticks.Right;

            //Make square change shape into circular, allowing for both axes
            float leftStickXSquare = LeftStickPosition.X * (float)Math.Sqrt(1f - 0.5f * Math.Pow(LeftStickPosition.Y, 2f));
            // Worked example: a raw corner (1, 1) becomes (1·√0.5, 1·√0.5) ≈ (0.707, 0.707),
            // length 1, while (1, 0) stays (1, 0). For components in [-1, 1] the reshaped length
            // is at most 1.
            float leftStickYSquare = LeftStickPosition.Y * (float)Math.Sqrt(1f - 0.5f * Math.Pow(LeftStickPosition.X, 2f));
            float rightStickXSquare = RightStickPosition.X * (float)Math.Sqrt(1f - 0.5f * Math.Pow(RightStickPosition.Y, 2f));
            float rightStickYSquare = RightStickPosition.Y * (float)Math.Sqrt(1f - 0.5f * Math.Pow(RightStickPosition.X, 2f));

            //Assign calculated vectors to stick inputs
            LeftStickPosition = new Vector2(leftStickXSquare, leftStickYSquare);
            RightStickPosition = new Vector2(rightStickXSquare, rightStickYSquare);

            // Absolute components let the button queries compare the two axes regardless of sign
            // to find the dominant one.
            AbsoluteLeftStickPosition = new Vector2(Math.Abs(leftStickXSquare), Math.Abs(leftStickYSquare));
            AbsoluteRightStickPosition = new Vector2(Math.Abs(rightStickXSquare), Math.Abs(rightStickYSquare));

            // Negating both components before Atan2 measures the angle from positive X toward
            // positive Y. For a stick at (0, 1), Atan2(-1, -0) = -90°, and adding 180 gives 90.
            LeftStickAngle = MathHelper.ToDegrees((float)Math.Atan2(-leftStickYSquare, -leftStickXSquare) + MathHelper.Pi); //180 degrees is added to keep the angle between 0 and 360
            RightStickAngle = MathHelper.ToDegrees((float)Math.Atan2(-rightStickYSquare, -rightStickXSquare) + MathHelper.Pi); //180 degrees is added to keep the angle between 0 and 360

            // Distance to the origin is the length of the reshaped vector: 0 at rest and up to 1
            // at full tilt.
            LeftStickDistance = Vector2.Distance(new Vector2(leftStickXSquare, leftStickYSquare), Vector2.Zero);
            RightStickDistance = Vector2.Distance(new Vector2(rightStickXSquare, rightStickYSquare), Vector2.Zero);
        }

        public Vector2 LeftStickPosition { get; private set; }
        public Vector2 RightStickPosition { get; private set; }
        public Vector2 AbsoluteLeftStickPosition { get; private set; }
        public Vector2 AbsoluteRightStickPosition { get; private set; }
        public float LeftStickAngle { get; private set; }
        public float RightStickAngle { get; private set; }
        public float LeftStickDistance { get; private set; }
        public float RightStickDistance { get; private set; }
        public float LeftTriggerLevel { get { return mBaseState.Triggers.Left; } }
        public float RightTriggerLevel { get { return mBaseState.Triggers.Right; } }

        public bool IsConnected { get { return mBaseState.IsConnected; } }

        public bool IsDPadDown
        {
            get
            {
                // True when any of the four D-pad directions is pressed, so a diagonal that
                // presses two also counts.
                return mBaseState.DPad.Up == ButtonState.Pressed ||
                mBaseState.DPad.Down == ButtonState.Pressed ||
                mBaseState.DPad.Left == ButtonState.Pressed ||
                mBaseState.DPad.Right == ButtonState.Pressed;
            }
        }

        /// <summary>
        /// Strips one thumbstick-direction flag per call and judges it from the reshaped stick.
        /// Flags are checked in a fixed order: up, down, left, right on the left stick, then the
        /// same on the right stick. A direction counts only when its axis is strictly larger in
        /// magnitude and has the matching sign, so an exact diagonal or a centred stick presses
        /// none.
        /// </summary>
        public bool IsButtonDown(Buttons buttons)
        {

            bool isDirectionalPressed = true;

            if (((int)buttons & (int)Buttons.LeftThumbstickUp) == (int)Buttons.LeftThumbstickUp)
            {
                buttons &= ~Buttons.LeftThumbstickUp;
                // Example: reshaped (0.2, 0.6) has |Y| > |X| and Y > 0, so up is pressed; (0.6,
                // 0.6) is not.
                isDirectionalPressed = AbsoluteLeftStickPosition.Y > AbsoluteLeftStickPosition.X && LeftStickPosition.Y > 0f;
            }
            else if (((int)buttons & (int)Buttons.LeftThumbstickDown) == (int)Buttons.LeftThumbstickDown)
            {
                buttons &= ~(Buttons.LeftThumbstickDown);
                isDirectionalPressed = AbsoluteLeftStickPosition.Y > AbsoluteLeftStickPosition.X && LeftStickPosition.Y < 0f;
            }
            else if (((int)buttons & (int)Buttons.LeftThumbstickLeft) == (int)Buttons.LeftThumbstickLeft)
            {
                buttons &= ~Buttons.LeftThumbstickLeft;
                isDirectionalPressed = AbsoluteLeftStickPosition.X > AbsoluteLeftStickPosition.Y && LeftStickPosition.X < 0f;
            }
            else if (((int)buttons & (int)Buttons.LeftThumbstickRight) == (int)Buttons.LeftThumbstickRight)
            {
                buttons &= ~Buttons.LeftThumbstickRight;
                isDirectionalPressed = AbsoluteLeftStickPosition.X > AbsoluteLeftStickPosition.Y && LeftStickPosition.X > 0f;
            }
            else if (((int)buttons & (int)Buttons.RightThumbstickUp) == (int)Buttons.RightThumbstickUp)
            {
                buttons &= ~Buttons.RightThumbstickUp;
                isDirectionalPressed = AbsoluteRightStickPosition.Y > AbsoluteRightStickPosition.X && RightStickPosition.Y > 0f;
            }
            else if (((int)buttons & (int)Buttons.RightThumbstickDown) == (int)Buttons.RightThumbstickDown)
            {
                buttons &= ~Buttons.RightThumbstickDown;
                isDirectionalPressed = AbsoluteRightStickPosition.Y > AbsoluteRightStickPosition.X && RightStickPosition.Y < 0f;
            }
            else if (((int)buttons & (int)Buttons.RightThumbstickLeft) == (int)Buttons.RightThumbstickLeft)
            {
                buttons &= ~Buttons.RightThumbstickLeft;
                isDirectionalPressed = AbsoluteRightStickPosition.X > AbsoluteRightStickPosition.Y && RightStickPosition.X < 0f;
            }
            else if (((int)buttons & (int)Buttons.RightThumbstickRight) == (int)Buttons.RightThumbstickRight)
            {
                buttons &= ~Buttons.RightThumbstickRight;
                isDirectionalPressed = AbsoluteRightStickPosition.X > AbsoluteRightStickPosition.Y && RightStickPosition.X > 0f;
            }
            else
            {
                // No thumbstick-direction flag is left, so the whole set goes to
                // GamePadState.IsButtonDown.
                return mBaseState.IsButtonDown(buttons);
            }

            // Any bits left are tested by recursion and the results are ANDed, so every flag in
            // the set must be down. For LeftThumbstickUp | A, the stick must point mostly up and A
            // must be pressed. Recursion ends because each pass clears one bit or reaches the
            // snapshot branch.
            if (buttons != 0)
            return (isDirectionalPressed && IsButtonDown(buttons));
            else return isDirectionalPressed;
        }

        /// <summary>
        /// Mirrors IsButtonDown with each direction test negated and ANDs the parts, so it is true
        /// only when every flag is up. For a combination this is not the negation of IsButtonDown:
        /// with Up | A and only A pressed, the set is neither fully down nor fully up.
        /// </summary>
        public bool IsButtonUp(Buttons buttons)
        {

            bool isDirectionalNotPressed = true;

            if (((int)buttons & (int)Buttons.LeftThumbstickUp) == (int)Buttons.LeftThumbstickUp)
            {
                buttons &= ~Buttons.LeftThumbstickUp;
                isDirectionalNotPressed = !(AbsoluteLeftStickPosition.Y > AbsoluteLeftStickPosition.X && LeftStickPosition.Y > 0f);
            }
            else if (((int)buttons & (int)Buttons.LeftThumbstickDown) == (int)Buttons.LeftThumbstickDown)
            {
                buttons &= ~(Buttons.LeftThumbstickDown);
                isDirectionalNotPressed = !(AbsoluteLeftStickPosition.Y > AbsoluteLeftStickPosition.X && LeftStickPosition.Y < 0f);
            }
            else if (((int)buttons & (int)Buttons.LeftThumbstickLeft) == (int)Buttons.LeftThumbstickLeft)
            {
                buttons &= ~Buttons.LeftThumbstickLeft;
                isDirectionalNotPressed = !(AbsoluteLeftStickPosition.X > AbsoluteLeftStickPosition.Y && LeftStickPosition.X < 0f);
            }
            else if (((int)buttons & (int)Buttons.LeftThumbstickRight) == (int)Buttons.LeftThumbstickRight)
            {
                buttons &= ~Buttons.LeftThumbstickRight;
                isDirectionalNotPressed = !(AbsoluteLeftStickPosition.X > AbsoluteLeftStickPosition.Y && LeftStickPosition.X > 0f);
            }
            else if (((int)buttons & (int)Buttons.RightThumbstickUp) == (int)Buttons.RightThumbstickUp)
            {
                buttons &= ~Buttons.RightThumbstickUp;
                isDirectionalNotPressed = !(AbsoluteRightStickPosition.Y > AbsoluteRightStickPosition.X && RightStickPosition.Y > 0f);
            }
            else if (((int)buttons & (int)Buttons.RightThumbstickDown) == (int)Buttons.RightThumbstickDown)
            {
                buttons &= ~Buttons.RightThumbstickDown;
                isDirectionalNotPressed = !(AbsoluteRightStickPosition.Y > AbsoluteRightStickPosition.X && RightStickPosition.Y < 0f);
            }
            else if (((int)buttons & (int)Buttons.RightThumbstickLeft) == (int)Buttons.RightThumbstickLeft)
            {
                buttons &= ~Buttons.RightThumbstickLeft;
                isDirectionalNotPressed = !(AbsoluteRightStickPosition.X > AbsoluteRightStickPosition.Y && RightStickPosition.X < 0f);
            }
            else if (((int)buttons & (int)Buttons.RightThumbstickRight) == (int)Buttons.RightThumbstickRight)
            {
                buttons &= ~Buttons.RightThumbstickRight;
                isDirectionalNotPressed = !(AbsoluteRightStickPosition.X > AbsoluteRightStickPosition.Y && RightStickPosition.X > 0f);
            }
            else
            {
                return mBaseState.IsButtonUp(buttons);
            }

            if (buttons != 0)
                return (isDirectionalNotPressed && IsButtonUp(buttons));
            else return isDirectionalNotPressed;
        }
        /// <summary>
        /// Snapshot that every computed property and button query reads from.
        /// </summary>
        private GamePadState mBaseState;
    }
}
