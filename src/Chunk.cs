/*
 * Collects rock groups into one unit that can be switched on or off and drawn as a whole. Enabled
 * and Draw both walk every group in the order it was added, then every rock in that group. Draw
 * picks each rock's sprite from the shared rock manager by the rock's type and the current day or
 * night flag. It then hands that sprite to the rock to draw itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorreNor.KingSwing
{
    public class Chunk
    {
        /// <summary>
        /// Groups are kept in the order they were added. Add does not check for duplicates, so a
        /// group added twice is enabled and drawn twice.
        /// </summary>
        private List<RockGroup> mGroups = new List<RockGroup>();

        /// <summary>
        /// This property is write-only. Setting it pushes the same value onto every rock of every
        /// group, and the chunk keeps no flag of its own to read back.
        /// </summary>
        public bool Enabled
        {
            set
            {
                for (int i = 0; i < Count; i++)
                {
                    var rockGroup = this[i];

                    foreach (var rock in rockGroup.Rocks)
                    {
                        rock.Enabled = value;
                    }
                }
            }
        }

        public int Count
        {
            get
            {
                return mGroups.Count;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the index is outside 0 to Count - 1, for example
        /// -1 or Count itself.
        /// </summary>
        public RockGroup this[int index]
        {
            get
            {
                if (index < 0 || index >= mGroups.Count)
                    return null;
                else
                    return mGroups[index];
            }
        }

        /// <summary>
        /// Gives -1 when the group is not in the chunk, as List.IndexOf does.
        /// </summary>
        public int IndexOf(RockGroup group)
        {
            return mGroups.IndexOf(group);
        }

        public void Add(RockGroup group)
        {
            mGroups.Add(group);
        }

        public void Draw(Graphics graphics)
        {
            // The manager is read once per call, while the day or night flag is read again for
            // each rock.
            var manager = GameplayManager.RockManager;

            for (int i = 0; i < Count; i++)
            {
                var group = this[i];

                foreach (var rock in group.Rocks)
                {
                    // Stays null for any rock type not listed in the switch, and that null is
                    // passed on to the rock's Draw.
                    Sprite sprite = null;

                    // The night and day switches cover the same nine types, and each picks the
                    // matching night or day sprite from the manager.
                    if (GameplayManager.IsNight)
                    {
                        switch (rock.Type)
                        {
                            case RockType.Large:
                                sprite = manager.LargeNightSprite;
                                break;
                            case RockType.LargeAlt:
                                sprite = manager.LargeAltNightSprite;
                                break;
                            case RockType.Medium:
                                sprite = manager.MediumNightSprite;
                                break;
                            case RockType.MediumAlt:
                                sprite = manager.MediumAltNightSprite;
                                break;
                            case RockType.Small:
                                sprite = manager.SmallNightSprite;
                                break;
                            case RockType.SmallAlt:
                                sprite = manager.SmallAltNightSprite;
                                break;
                            case RockType.Tiny:
                                sprite = manager.TinyNightSprite;
                                break;
                            case RockType.TinyAlt:
                                sprite = manager.TinyAltNightSprite;
                                break;
                            case RockType.Breather:
                                sprite = manager.BreatherNightSprite;
                                break;
                        }
                    }
                    else
                    {
                        switch (rock.Type)
                        {
                            case RockType.Large:
                                sprite = manager.LargeDaySprite;
                                break;
                            case RockType.LargeAlt:
                                sprite = manager.LargeAltDaySprite;
                                break;
                            case RockType.Medium:
                                sprite = manager.MediumDaySprite;
                                break;
                            case RockType.MediumAlt:
                                sprite = manager.MediumAltDaySprite;
                                break;
                            case RockType.Small:
                                sprite = manager.SmallDaySprite;
                                break;
                            case RockType.SmallAlt:
                                sprite = manager.SmallAltDaySprite;
                                break;
                            case RockType.Tiny:
                                sprite = manager.TinyDaySprite;
                                break;
                            case RockType.TinyAlt:
                                sprite = manager.TinyAltDaySprite;
                                break;
                            case RockType.Breather:
                                sprite = manager.BreatherDaySprite;
                                break;
                        }
                    }

                    rock.Draw(graphics, sprite);
                }
            }
        }
    }
}
