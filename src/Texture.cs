using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// Manages a managed texture asset that is able to be reloaded when it is lost
    /// </summary>
    public class Texture : Asset
    {
        #region Contructors

        /// <summary>
        /// The backing XNA texture
        /// </summary>
        private Texture2D mSourceTexture;
        /// <summary>
        /// Cached once in the constructor; stays zero when the source texture is null.
        /// </summary>
        private Vector2 mSize;

        /// <summary>
        /// Initializes a new instance of Texture.
        /// </summary>
        /// <param name="name">The type reader name of this asset.</param>
        /// <param name="sourceTexture">The backing XNA texture.</param>
        public Texture(string name, Texture2D sourceTexture)
            : base(name)
        {
            mSourceTexture = sourceTexture;
            if (sourceTexture != null)
            {
                mSize = new Vector2(sourceTexture.Width, sourceTexture.Height);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Optional folder added before every relative path; when null, paths go to the content
        /// manager unchanged.
        /// </summary>
        public static string LoadPath { get; set; }

        /// <summary>
        /// Returns the width of the texture.
        /// </summary>
        public int Width
        {
            // Read live from the XNA texture, unlike Size, so this throws when the source texture
            // is null.
            get { return mSourceTexture.Width; }
        }

        /// <summary>
        /// Returns the height of the texture.
        /// </summary>
        public int Height
        {
            get { return mSourceTexture.Height; }
        }

        /// <summary>
        /// Returns the length of the texture (Width X Height).
        /// </summary>
        public int Length
        {
            // Pixel count; a 64 by 32 texture gives 2048.
            get { return Width * Height; }
        }

        /// <summary>
        /// Returns the size of the texture.
        /// </summary>
        public Vector2 Size
        {
            get
            {
                return mSize;
            }
        }

        /// <summary>
        /// Returns the format used by this texture.
        /// </summary>
        public SurfaceFormat Format
        {
            get { return mSourceTexture.Format; }
        }

        /// <summary>
        /// Returns the underlying XNA texture.
        /// </summary>
        public Texture2D SourceTexture
        {
            get { return mSourceTexture; }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Loads a texture managed asset.
        /// </summary>
        /// <param name="relativePath">The file path of this asset.</param>
        /// <returns>A texture managed asset.</returns>
        public static Texture Load(string relativePath, bool associate)
        {
            // The content manager is always asked first, even when an associated texture already
            // exists.
            Texture2D xnaTexture = AssetManager.ContentManager.Load<Texture2D>(LoadPath != null ? Path.Combine(LoadPath, relativePath) : relativePath);
            Texture texture = null;
            if (associate)
            {
                // Lookup is by the relative path without LoadPath, so the same path under two load
                // paths shares one Texture.
                Texture queriedTexture = AssetManager.Find<Texture>(relativePath);
                if (queriedTexture == null)
                {
                    // The first load of a path registers it so later loads return this same
                    // instance.
                    texture = new Texture(relativePath, xnaTexture);
                    AssetManager.Associate(texture);
                }
                else
                {
                    texture = queriedTexture;
                }
            }
            else
            {
                // Unassociated textures are new wrappers each time and are not registered with the
                // asset manager.
                texture = new Texture(relativePath, xnaTexture);
            }
            return texture;
        }

        public static Texture Load(string relativePath)
        {
            return Load(relativePath, true);
        }

        #endregion

        /// <summary>
        /// Retrieves a copy of the texture data, and stores it in a user-specified buffer.
        /// </summary>
        /// <typeparam name="T">The type of the data array.</typeparam>
        /// <param name="buffer">The array in which to store the texture data.</param>
        public void GetData<T>(T[] buffer) where T : struct
        {
            mSourceTexture.GetData<T>(buffer);
        }

        #region Conversions

        public static implicit operator Texture2D(Texture texture)
        {
            // Passing a Texture where a Texture2D is expected yields the XNA texture directly; a
            // null Texture throws here.
            return texture.mSourceTexture;
        }

        #endregion
    }
}
