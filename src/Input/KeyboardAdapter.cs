/*
 * Tracks keyboard state between frames and reports keys that went down or up since the previous
 * poll. Sync compares the current and last states over every key in InputManager.KeyEnumCache and
 * raises KeyPressed and KeyReleased with those keys. It then shifts the current state into the
 * last and polls anew. As a result, IsPressed and IsReleased describe the change seen by the most
 * recent poll.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace LorreNor.KingSwing.Input
{
    public static class KeyboardAdapter
    {
        private static KeyboardState mCurrentState;
        private static KeyboardState mLastState;

        private static List<Keys> smKeysPressed = new List<Keys>();
        private static List<Keys> smKeysReleased = new List<Keys>();

        public static event KeyEventHandler KeyPressed;
        public static event KeyEventHandler KeyReleased;

        public static KeyboardState CurrentState { get { return mCurrentState; } }
        public static KeyboardState LastState { get { return mLastState; } }

        public static bool IsDown(Keys key)
        {
            return mCurrentState.IsKeyDown(key);
        }
        public static bool IsPressed(Keys key)
        {
            return mCurrentState.IsKeyDown(key) && mLastState.IsKeyUp(key);   
        }
        public static bool IsReleased(Keys key)
        {
            return mCurrentState.IsKeyUp(key) && mLastState.IsKeyDown(key);
        }
        
        /// <summary>
        /// Only the current state is read here. The last state keeps its default, so keys held at
        /// this moment are reported as pressed by the first Sync.
        /// </summary>
        public static void Initialize()
        {
            mCurrentState = Keyboard.GetState();
        }

        public static void Sync(float delta)
        {
            smKeysPressed.Clear();
            smKeysReleased.Clear();

            foreach (Keys key in InputManager.KeyEnumCache)
            {
                if (IsPressed(key))
                {
                    smKeysPressed.Add(key);
                }
                else if (IsReleased(key))
                {
                    smKeysReleased.Add(key);
                }
            }

            if (KeyPressed != null
                && smKeysPressed.Count > 0)
            {
                // Handlers get their own array copies, since both lists are cleared and reused on
                // the next Sync.
                KeyPressed(new KeyEventArgs(smKeysPressed.ToArray()));
            }

            if (KeyReleased != null
                && smKeysReleased.Count > 0)
            {
                KeyReleased(new KeyEventArgs(smKeysReleased.ToArray()));
            }

            mLastState = mCurrentState;
            mCurrentState = Microsoft.Xna.Framework.Input.Keyboard.GetState();
        }
    }
}
