namespace LorreNor.KingSwing.Audio {
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    #endregion
    
    /// <summary>
    /// Manages and plays sound effects for an application.
    /// </summary>
    public static class SoundManager {
        /// <summary>
        /// The slider ratio of the master volume from 0.0f (mute) to 1.0f (full volume).
        /// </summary>
        public static float MasterVolume {
            get { return SoundEffect.MasterVolume; }
            // SoundEffect.MasterVolume applies to every XNA sound effect, not only to instances in
            // this list.
            set { SoundEffect.MasterVolume = MathHelper.Clamp(value, 0f, 1f); }
        }

        /// <summary>
        /// The slider ratio of the effect volume from 0.0f (mute) to 1.0f (full volume).
        /// </summary>
        public static float EffectVolume {
            get { return sEffectVolume; }
            set {
                // The new value is also pushed to every live instance of this type, so moving the
                // slider changes sounds that are already playing.
                sEffectVolume = MathHelper.Clamp(value, 0f, 1f);
                for (int i = 0; i < sMasterList.Count; i++) {
                    SoundInstance instance = sMasterList[i];
                    if (!instance.IsDisposed && instance.Type == SoundType.Effect)
                        instance.Volume = sEffectVolume;
                }
            }
        }

        /// <summary>
        /// The slider ratio of the music volume from 0.0f (mute) to 1.0f (full volume).
        /// </summary>
        public static float MusicVolume {
            get { return sMusicVolume; }
            set {
                // Same as EffectVolume, but only music instances are changed.
                sMusicVolume = MathHelper.Clamp(value, 0f, 1f);
                for (int i = 0; i < sMasterList.Count; i++) {
                    SoundInstance instance = sMasterList[i];
                    if (!instance.IsDisposed && instance.Type == SoundType.Music)
                        instance.Volume = sMusicVolume;
                }
            }
        }

        // Volume sliders
        private static float sEffectVolume = 0.5f;
        private static float sMusicVolume = 0.5f;

        // Pool of sound instances maintained for volume updates and cleanup
        private static Pool<SoundInstance> sMasterList = new Pool<SoundInstance>(300);

        /// <summary>
        /// Call once per frame. Disposed instances and finished non-looping ones go back to the
        /// pool, a finished one disposed first. Looping ones are kept even when stopped.
        /// </summary>
        public static void Update() {
            for (int i = 0; i < sMasterList.Count; i++) {
                SoundInstance instance = sMasterList[i];

                if (instance.IsDisposed || (!instance.IsDisposed && instance.State == SoundState.Stopped && !instance.IsLooped)) {
                    instance.Dispose();
                    sMasterList.Release(instance);
                    // Step back so the element that now sits at this index after the release is
                    // checked too.
                    i--;
                }
            }
        }

        /// <summary>
        /// The volume is used as given. For Effect and Music sounds, a later slider change
        /// overwrites it.
        /// </summary>
        public static SoundInstance PlaySound(Sound sound, bool isLooped, float volume, float pan, float pitch) {
            SoundInstance instance = sMasterList.Next();
            instance.SourceInstance = sound.SourceEffect.CreateInstance();
            instance.Type = sound.Type;
            instance.IsLooped = isLooped;
            instance.Volume = volume;
            instance.Pan = pan;
            instance.Pitch = pitch;
            instance.Play();
            return instance;
        }

        public static SoundInstance PlaySound(Sound sound, bool isLooped = false, float pan = 0, float pitch = 0) {
            float volume = 0f;

            // The volume comes from the slider that matches the sound's type. Any other type plays
            // at the master volume.
            switch (sound.Type) {
                case SoundType.Effect:
                    volume = EffectVolume;
                    break;

                case SoundType.Music:
                    volume = MusicVolume;
                    break;

                default:
                    volume = MasterVolume;
                    break;
            }

            return PlaySound(sound, isLooped, volume, pan, pitch);
        }
    } // LorreNor.KingSwing.Audio.SoundManager class
} // LorreNor.KingSwing.Audio namespace
