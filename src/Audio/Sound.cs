/*
 * Wraps a loaded XNA SoundEffect with a name and a SoundType. Load builds instances by reading the
 * effect through the shared content manager under LoadPath. When asked, it reuses or registers the
 * Sound with AssetManager, keyed by the relative path alone. Play passes straight through to the
 * wrapped effect.
 */
namespace LorreNor.KingSwing.Audio
{
    #region Using Statements

    using System;
    using System.IO;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Media;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    #endregion

    public class Sound : Asset
    {
        #region Properties

        public static string LoadPath { get; set; }

        public float Duration { get { return (float)mSourceEffect.Duration.TotalSeconds; } }

        public SoundEffect SourceEffect { get { return mSourceEffect; } }

        public SoundType Type { get; private set; }

        #endregion

        #region Fields

        private SoundEffect mSourceEffect;

        #endregion

        #region Constructor

        public Sound(string name, SoundType type, SoundEffect sourceEffect)
            : base(name)
        {
            mSourceEffect = sourceEffect;
            this.Type = type;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The effect is loaded before the lookup, so it is read even when a registered Sound
        /// already exists. In that case the existing Sound is returned with its own effect and
        /// type, and the type passed here does not apply.
        /// </summary>
        public static Sound Load(string relativePath, SoundType type, bool associate)
        {
            SoundEffect effect = AssetManager.ContentManager.Load<SoundEffect>(Path.Combine(LoadPath, relativePath));
            Sound sound = null;

            if (associate)
            {
                Sound existingSound = AssetManager.Find<Sound>(relativePath);
                if (existingSound == null)
                {
                    sound = new Sound(relativePath, type, effect);
                    AssetManager.Associate<Sound>(sound);
                }
                else
                {
                    sound = existingSound;
                }
            }
            else
            {
                // Without association each call makes a fresh Sound that is not registered, so
                // AssetManager.Find will not return it.
                sound = new Sound(relativePath, type, effect);
            }
            return sound;
        }
        public static Sound Load(string relativePath, SoundType type)
        {
            return Sound.Load(relativePath, type, true);
        }
        public void Play()
        {
            mSourceEffect.Play();
        }
        /// <summary>
        /// XNA takes volume from 0 to 1, and pitch and pan each from -1 to 1.
        /// </summary>
        public void Play(float volume, float pitch, float pan)
        {
            mSourceEffect.Play(volume, pitch, pan);
        }
        #endregion
    }
}
