/*
 * Holds global input state: cached enum values read by reflection, named InputMaps, and one
 * GamepadAdapter per PlayerIndex built in the static constructor. Named queries look up a map by
 * name and ask it about a player, and the single-argument overloads use ControllingPlayer. Sync
 * advances every gamepad adapter and then KeyboardAdapter by the given delta. Maps must be added
 * with AddInputMap before they are queried.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Reflection;

namespace LorreNor.KingSwing.Input
{
    public static class InputManager
    {
        private static Array mButtonsEnumCache;
        private static Array mKeysEnumCache;

        /// <summary>
        /// Keyed by InputMap.Name; a query for a name that was never registered throws
        /// KeyNotFoundException from the indexer.
        /// </summary>
        private static Dictionary<string, InputMap> mInputMaps;

        private static Dictionary<PlayerIndex, GamepadAdapter> mGamepadAdapters;
        private static PlayerIndex mControllingPlayer;

        static InputManager()
        {
            mButtonsEnumCache = GetEnumValues(typeof(Buttons));
            mKeysEnumCache = GetEnumValues(typeof(Keys));

            mInputMaps = new Dictionary<string, InputMap>();

            mControllingPlayer = PlayerIndex.One;
            mGamepadAdapters = new Dictionary<PlayerIndex, GamepadAdapter>();
            // PlayerIndexEnumCache is already filled here because static field initializers run
            // before the static constructor body.
            for (int i = 0; i < PlayerIndexEnumCache.Length; i++)
            {
                mGamepadAdapters.Add(
                    (PlayerIndex)PlayerIndexEnumCache.GetValue(i),
                    new GamepadAdapter((PlayerIndex)PlayerIndexEnumCache.GetValue(i)));
            }
        }

        public static Array ButtonEnumCache { get { return mButtonsEnumCache; } }
        public static Array KeyEnumCache { get { return mKeysEnumCache; } }

        private static Array mPlayerIndexEnumCache = GetEnumValues(typeof(PlayerIndex));
        public static Array PlayerIndexEnumCache { get { return mPlayerIndexEnumCache; } }

        public static PlayerIndex ControllingPlayer { get { return mControllingPlayer; } set { mControllingPlayer = value; } }
        /// <summary>
        /// The adapter is looked up on every access, so changing ControllingPlayer switches it at
        /// once.
        /// </summary>
        public static GamepadAdapter ControllingGamepadAdapter { get { return mGamepadAdapters[mControllingPlayer]; } }

        public static bool IsDown(string name, PlayerIndex playerIndex)
        {
            return mInputMaps[name].IsDown(playerIndex);
        }

        public static bool IsDown(string name)
        {
            return IsDown(name, ControllingPlayer);
        }

        public static bool IsPressed(string name, PlayerIndex playerIndex)
        {
            return mInputMaps[name].IsPressed(playerIndex);
        }

        public static bool IsPressed(string name)
        {
            return IsPressed(name,ControllingPlayer);
        }

        public static bool IsReleased(string name, PlayerIndex playerIndex)
        {
            return mInputMaps[name].IsReleased(playerIndex);
        }

        public static bool IsReleased(string name)
        {
            return IsReleased(name, ControllingPlayer);
        }

        public static float GetAxis(string name, PlayerIndex playerIndex)
        {
            return mInputMaps[name].GetAxis(playerIndex);
        }

        public static float GetAxis(string name)
        {
            return GetAxis(name, ControllingPlayer);
        }

        public static void AddInputMap(InputMap map)
        {
            // Dictionary.Add throws ArgumentException if a map with the same name is already
            // registered.
            mInputMaps.Add(map.Name, map);
        }

        public static GamepadAdapter GetGamepadAdapter(PlayerIndex index)
        {
            return mGamepadAdapters[index];
        }

        public static void Sync(float delta)
        {
            // Every player index is synced, not only the controlling one, and gamepads are synced
            // before the keyboard.
            foreach (GamepadAdapter gamepadAdapter in mGamepadAdapters.Values)
            {
                gamepadAdapter.Sync(delta);
            }

            KeyboardAdapter.Sync(delta);
        }

        /// <summary>
        /// Reads the public static fields of an enum type through reflection and boxes each value
        /// as Enum. Any type whose base type is not Enum yields null.
        /// </summary>
        private static Enum[] GetEnumValues(Type enumType)
        {
            if (enumType.BaseType==typeof(Enum))
            {
                FieldInfo[] fieldInfos = enumType.GetFields(BindingFlags.Public |BindingFlags.Static);
                Enum[] enumValues = new Enum[fieldInfos.Length];

                for (int i = 0; i < enumValues.Length; i++)
                {
                    enumValues[i] = (Enum)fieldInfos[i].GetValue(null);
                }

                return enumValues;
            }
            return null;
        }
    }
}
