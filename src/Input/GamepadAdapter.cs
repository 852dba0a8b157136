/*
 * Wraps one player's gamepad and keeps two snapshots: the state read at the end of the last Sync
 * as current, and the one before it as previous. Queries compare these two snapshots, so a press
 * shows up for exactly one Sync interval. Each Sync raises connect, disconnect, button and stick
 * events from that comparison. It then shifts current into previous and reads a fresh state, which
 * is what the next frame's queries see. Sync must run once per frame for this edge detection to
 * work.
 */
namespace LorreNor.KingSwing.Input {
    #region Using Statements
    using System;
    using System.Collections.Generic;
    using ButtonKeyMap = System.Collections.Generic.LinkedListNode<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<Microsoft.Xna.Framework.Input.Buttons>>>;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    #endregion

    public class GamepadAdapter {
        private GamepadAdapterState mGamepadState;
        private GamepadAdapterState mLastGamepadState;
        private PlayerIndex mPlayerIndex;
        private List<Buttons> mButtonsPressed;
        private List<Buttons> mButtonsReleased;
        private bool mLeftStickMoved = false;
        private bool mRightStickMoved = false;

        public event GamepadButtonEventHandler ButtonPressed;
        public event GamepadButtonEventHandler ButtonReleased;
        public event Action LeftStickMoved;
        public event Action RightStickMoved;

        public event Action Connected;
        public event Action Disconnected;

        public PlayerIndex ControllingPlayer {
            get {
                return mPlayerIndex;
            }
        }

        public GamepadAdapterState CurrentState {
            get {
                return mGamepadState;
            }
        }

        public GamepadAdapterState PreviousState {
            get {
                return mLastGamepadState;
            }
        }

        public GamepadAdapter(PlayerIndex playerIndex) {
            // Only the current state is read here; the previous snapshot is first set by Sync.
            GamePadState state = GamePad.GetState(playerIndex);

            mGamepadState = new GamepadAdapterState(ref state);
            mPlayerIndex = playerIndex;

            mButtonsPressed = new List<Buttons>();
            mButtonsReleased = new List<Buttons>();
        }

        public bool IsButtonDown(Buttons button) {
            return mGamepadState.IsButtonDown(button);
        }

        public bool IsButtonPressed(Buttons button) {
            // True only for the snapshot pair where the button went from up to down.
            return mGamepadState.IsButtonDown(button) && mLastGamepadState.IsButtonUp(button);
        }

        public bool IsButtonReleased(Buttons button) {
            return mGamepadState.IsButtonUp(button) && mLastGamepadState.IsButtonDown(button);
        }

        public bool IsLeftStickAngleBetween(float start, float end) {
            // When end is above start, the stick angle must lie strictly between them, so an angle
            // equal to either bound counts as outside.
            if (end > start)
                return mGamepadState.LeftStickAngle < end && mGamepadState.LeftStickAngle > start;
            else
                return mGamepadState.LeftStickAngle > end || mGamepadState.LeftStickAngle < start;
        }

        public bool IsRightStickAngleBetween(float start, float end) {
            if (end > start)
                return mGamepadState.RightStickAngle < end && mGamepadState.RightStickAngle > start;
            else
                return mGamepadState.RightStickAngle > end || mGamepadState.RightStickAngle < start;
        }

        public bool IsLeftStickMoved() {
            return mLeftStickMoved;
        }

        public bool IsRightStickMoved() {
            return mRightStickMoved;
        }

        public void Sync(float delta) {
            // Connection edges fire once, on the Sync that sees the connected flag differ between
            // the two snapshots.
            if (mGamepadState.IsConnected && !mLastGamepadState.IsConnected) {
                if (Connected != null)
                    Connected();
            } else if (!mGamepadState.IsConnected && mLastGamepadState.IsConnected) {
                if (Disconnected != null)
                    Disconnected();
            }

            // Button management
            {
                // The lists are reused on every Sync, so they are cleared first, and handlers get
                // array copies rather than the lists themselves.
                mButtonsPressed.Clear();
                mButtonsReleased.Clear();

                // Pressed means down now and up before, and released means the reverse, so no
                // button can land in both lists for one pair of snapshots.
                foreach (Buttons button in InputManager.ButtonEnumCache) {
                    if (IsButtonPressed(button))
                        mButtonsPressed.Add(button);
                    else if (IsButtonReleased(button))
                        mButtonsReleased.Add(button);
                }

                // Each event fires at most once per Sync and carries every button that changed in
                // that direction.
                if (ButtonPressed != null && mButtonsPressed.Count > 0)
                    ButtonPressed(new GamepadButtonEventArgs(mButtonsPressed.ToArray()));
                if (ButtonReleased != null && mButtonsReleased.Count > 0)
                    ButtonReleased(new GamepadButtonEventArgs(mButtonsReleased.ToArray()));
            }
            
            // Stick management
            {
                // The positions are compared exactly, so any change in the reported position,
                // however small, counts as movement.
                mLeftStickMoved = mGamepadState.LeftStickPosition != mLastGamepadState.LeftStickPosition;

                if (mLeftStickMoved && LeftStickMoved != null)
                    LeftStickMoved();

                mRightStickMoved = mGamepadState.RightStickPosition != mLastGamepadState.RightStickPosition;

                if (mRightStickMoved && RightStickMoved != null)
                    RightStickMoved();
            }

            // Handlers run while the old pair is still in place. After this shift, queries compare
            // the snapshot just used with the one read here.
            mLastGamepadState = mGamepadState;
            GamePadState state = GamePad.GetState(mPlayerIndex);
            mGamepadState = new GamepadAdapterState(ref state);
        }
    } // LorreNor.KingSwing.Input.GamepadAdapter class
} // LorreNor.KingSwing.Input namespace
