using System;
using Microsoft.Xna.Framework.Audio;

namespace LorreNor.KingSwing.Audio {
    /// <summary>
    /// Represents an instance of a sound that is playing.
    /// </summary>
    public class SoundInstance : IPoolable, IEquatable<SoundInstance> {
        #region Fields

        /// <summary>
        /// May be null after Release or after the parameterless constructor. The properties then
        /// return neutral values, but the methods below dereference it directly.
        /// </summary>
        internal SoundEffectInstance SourceInstance;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundInstance" /> class.
        /// </summary>
        public SoundInstance() {
            Type = SoundType.None;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundInstance" /> class.
        /// </summary>
        /// <param name="sourceInstance">The source instance.</param>
        /// <param name="type">The type of sound this instance is.</param>
        public SoundInstance(SoundEffectInstance sourceInstance, SoundType type) {
            SourceInstance = sourceInstance;
            Type = type;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the current state of this instance of the sound.
        /// </summary>
        /// <value>The state of the instance of the sound.</value>
        public SoundState State {
            // A null source reports Stopped, so a released pooled instance looks finished to
            // callers polling State.
            get {
                if (SourceInstance == null) {
                    return SoundState.Stopped;
                }
                return SourceInstance.State;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance of the sound has been disposed already.
        /// </summary>
        /// <value><c>true</c> if this instance is disposed; otherwise, <c>false</c>.</value>
        public bool IsDisposed {
            get {
                if (SourceInstance == null) {
                    // A null source reports not disposed, so a released instance cannot be told
                    // apart from a live one by this property.
                    return false;
                }
                return SourceInstance.IsDisposed;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance of the sound will automatically loop after
        /// it reaches the end.
        /// </summary>
        /// <value><c>true</c> if the sound is set to loop; otherwise, <c>false</c>.</value>
        public bool IsLooped {
            get {
                if (SourceInstance == null) {
                    return false;
                }
                return SourceInstance.IsLooped;
            }
            set {
                // Setters silently ignore writes while there is no source instance.
                if (SourceInstance != null) {
                    SourceInstance.IsLooped = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the pan of this instance of the sound.
        /// </summary>
        /// <value>The pan, between -1 and 1.</value>
        public float Pan {
            get {
                if (SourceInstance == null) {
                    return 0;
                }
                return SourceInstance.Pan;
            }
            set {
                if (SourceInstance != null) {
                    SourceInstance.Pan = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the pitch of the sound.
        /// </summary>
        /// <value>The pitch. From -1 to 1. 0 is no change.</value>
        public float Pitch {
            get {
                if (SourceInstance == null) {
                    return 0;
                }
                return SourceInstance.Pitch;
            }
            set {
                if (SourceInstance != null) {
                    SourceInstance.Pitch = value;
                }
            }
        }

        /// <summary>
        /// Gets the volume of the instance of the sound.
        /// </summary>
        /// <value>The volume. Between 0 and 1.</value>
        public float Volume {
            get {
                if (SourceInstance == null) {
                    return 0;
                }
                return SourceInstance.Volume;
            }
            // Volume can only be set inside the assembly, so volume changes go through the audio
            // code rather than callers.
            internal set {
                if (SourceInstance != null) {
                    SourceInstance.Volume = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of this sound.
        /// </summary>
        /// <value>The type of the sound.</value>
        public SoundType Type { get; internal set; }

        #endregion

        #region Methods

        /// <summary>
        /// Disposes of the sound instance's resources.
        /// </summary>
        public void Dispose() {
            // Throws if called after Release, since SourceInstance is then null.
            SourceInstance.Dispose();
        }

        /// <summary>
        /// Pauses the playback of this instance of the sound.
        /// </summary>
        public void Pause() {
            SourceInstance.Pause();
        }

        /// <summary>
        /// Begins or resumes playback of a sound instance.
        /// </summary>
        public void Play() {
            SourceInstance.Play();
        }

        /// <summary>
        /// Resumes playback of this instance of a sound.
        /// </summary>
        public void Resume() {
            SourceInstance.Resume();
        }

        /// <summary>
        /// Immediately stops the current instance of the sound.
        /// </summary>
        public void Stop() {
            SourceInstance.Stop();
        }

        /// <summary>
        /// Stops playback of this instance of the sound.
        /// </summary>
        /// <param name="immediate">If set to <c>true</c> the instance of the sound will be stopped
        /// immediately rather than just stop playback at the end of the sound.</param>
        public void Stop(bool immediate) {
            SourceInstance.Stop(immediate);
        }

        #endregion

        #region Pool Methods

        /// <summary>
        /// Releases all allocated objects back to the object pool.
        /// </summary>
        public void Release() {
            // Only drops the references for reuse from the pool. The underlying
            // SoundEffectInstance is not disposed here.
            SourceInstance = null;
            Type = SoundType.None;
        }

        #endregion

        #region IEquatable Methods

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public bool Equals(SoundInstance other) {
            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Two wrappers are equal when they share the same source instance and type. Two
            // released instances, with a null source and type None, therefore compare equal.
            if (other != null && (SourceInstance == other.SourceInstance && Type == other.Type)) {
                return true;
            }

            return false;
        }

        #endregion
    }
}
