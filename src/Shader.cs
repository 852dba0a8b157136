using Microsoft.Xna.Framework.Graphics;
using Farseer.Dynamics.Contacts;
using IOPath = System.IO.Path;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// Wraps an Effect so it can be registered with and found through AssetManager by its relative
    /// path.
    /// </summary>
    public class Shader : Asset
    {
        #region Fields

        Effect mSourceEffect = null;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Shader class.
        /// </summary>
        /// <param name="name">Name of the shader.</param>
        /// <param name="sourceEffect">The actual effect.</param>
        public Shader(string name, Effect sourceEffect) : base(name)
        {
            mSourceEffect = sourceEffect;
        }

        #endregion Constructors

        #region Static Properties

        /// <summary>
        /// Gets or sets the load path of this asset type relative to the Content 
        /// root path. The ContentManager load method uses the slash character '/'
        /// and does not work with '\\'.
        /// </summary>
        public static string LoadPath { get; set; }

        #endregion Static Properties

        #region Properties

        /// <summary>
        /// Gets an EffectParameter with the associated index.
        /// </summary>
        public EffectParameter this[int index]
        {
            // Passes straight through to the effect's parameter collection; index and name checks
            // are left to XNA.
            get { return mSourceEffect.Parameters[index]; }
        }

        /// <summary>
        /// Gets an EffectParameter with the associated name.
        /// </summary>
        public EffectParameter this[string name]
        {
            get { return mSourceEffect.Parameters[name]; }
        }

        /// <summary>
        /// Gets the underlying Effect;
        /// </summary>
        public Effect SourceEffect { get { return mSourceEffect; } }

        #endregion Properties

        #region Implicit Operators

        /// <summary>
        /// Allows the Shader instance to be implicitly converted to an Effect.
        /// </summary>
        /// <param name="shader">The Shader to get an Effect from.</param>
        /// <returns>The Effect of the Shader.</returns>
        public static implicit operator Effect(Shader shader)
        {
            // A null Shader converts to a null Effect instead of throwing.
            if (shader == null)
            {
                return null;
            }

            return shader.mSourceEffect;
        }

        #endregion Implicit Operators

        #region Methods

        /// <summary>
        /// Loads a shader asset.
        /// </summary>
        /// <param name="relativePath">The relative path.</param>
        /// <param name="associate">Flag that determines whether to associate the Shader.</param>
        /// <returns>The loaded Shader.</returns>
        public static Shader Load(string relativePath, bool associate)
        {
            // The effect is loaded before the cache lookup, so ContentManager is hit even when a
            // cached Shader is returned.
            Effect effect = AssetManager.ContentManager.Load<Effect>(IOPath.Combine(LoadPath, relativePath));
            Shader shader = null;

            if (associate)
            {
                // The cache is keyed by the relative path without LoadPath, so the same path under
                // a different LoadPath finds the earlier shader.
                Shader found = AssetManager.Find<Shader>(relativePath);
                if (found == null)
                {
                    shader = new Shader(relativePath, effect);
                    AssetManager.Associate<Shader>(shader);
                }
                else
                {
                    // Returns the existing instance, so callers share one Shader and any parameter
                    // changes they make.
                    shader = found;
                }
            }
            else
            {
                // An unassociated shader is not registered and a later Find will not return it.
                shader = new Shader(relativePath, effect);
            }

            return shader;
        }

        /// <summary>
        /// Loads a shader asset.
        /// </summary>
        /// <param name="relativePath">The relative path.</param>
        /// <returns>The loaded Shader.</returns>
        public static Shader Load(string relativePath)
        {
            // The default path always caches through AssetManager.
            return Shader.Load(relativePath, true);
        }

        #endregion Methods
    }
}
