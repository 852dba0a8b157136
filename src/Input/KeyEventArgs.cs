using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace LorreNor.KingSwing.Input
{
    /// <summary>
    /// Event arguments for keyboard events.
    /// </summary>
    public class KeyEventArgs
    {
        /// <summary>
        /// A private copy of the keys, so later changes to the caller's array do not affect these
        /// arguments.
        /// </summary>
        private List<Keys> mKeys;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="keys">The list of keys.</param>
        public KeyEventArgs(Keys[] keys)
        {
            // A duplicate key in the array is kept and counted twice by Count. A null array
            // throws.
            mKeys = new List<Keys>(keys);
        }

        /// <summary>
        /// Gets the number of keys.
        /// </summary>
        public int Count
        {
            get { return mKeys.Count; }
        }

        /// <summary>
        /// Determines whether the keys contains this key.
        /// </summary>
        /// <param name="key">The key.</param>
        public bool Contains(Keys key)
        {
            // This is a linear search, which is cheap for the small number of keys pressed at
            // once.
            return mKeys.Contains(key);
        }
    }
}
