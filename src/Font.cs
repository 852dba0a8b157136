/*
 * Wraps a SpriteFont as a named asset, built either from a font loaded through the shared content
 * manager or from raw glyph data. The static constructor finds SpriteFont's non-public
 * eight-argument constructor by reflection once. The raw-data constructor invokes it with the
 * wrapped texture and the supplied tables. Load reads the font from LoadPath joined with the
 * relative path and, when asked, reuses or registers the asset under that relative path. Measuring
 * and the implicit conversion forward to the wrapped font.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LorreNor.KingSwing
{
    public class Font : Asset
    {
        /// <summary>
        /// Set once by the static constructor. GetConstructor gives null when no constructor has
        /// exactly these eight parameter types in this order.
        /// </summary>
        private static ConstructorInfo smInternalConstructor;

        private SpriteFont mSourceFont;

        static Font()
        {
            Type[] constructorTypes = new Type[8]{typeof(Texture2D),
                                                  typeof(List<Rectangle>),
                                                  typeof(List<Rectangle>),
                                                  typeof(List<char>),
                                                  typeof(int),
                                                  typeof(float),
                                                  typeof(List<Vector3>),
                                                  typeof(char?)};
            Font.smInternalConstructor = typeof(SpriteFont).GetConstructor(System.Reflection.BindingFlags.Instance
                                                                     | System.Reflection.BindingFlags.NonPublic,
                                                                     null, constructorTypes, null);
        }

        public Font(String name, SpriteFont sourceFont) : base(name)
        {
            if (sourceFont == null)
            {
                throw new ArgumentNullException("sourceFont");
            }

            this.mSourceFont = sourceFont;
        }

        /// <summary>
        /// Arguments are passed to the reflected constructor in the same order as the type list in
        /// the static constructor. The texture is unwrapped to its SourceTexture first.
        /// </summary>
        public Font(string name, Texture texture, List<Rectangle> glyphData, List<Rectangle> croppingData,
                    List<char> characterMap, int lineSpacing, float spacing, List<Vector3> kerningData, char? defaultCharacter)
            : base(name)
        {
            this.mSourceFont = (SpriteFont)Font.smInternalConstructor.Invoke(new object[8]{texture.SourceTexture,
                                                                                           glyphData, croppingData,
                                                                                           characterMap, lineSpacing,
                                                                                           spacing, kerningData,
                                                                                           defaultCharacter});
        }

        /// <summary>
        /// Must be set before Load is called, since Path.Combine throws on a null path.
        /// </summary>
        public static string LoadPath { get; set; }

        public int LineSpacing
        {
            get
            {
                return this.mSourceFont.LineSpacing;
            }
        }

        public SpriteFont SourceFont
        {
            get
            {
                return this.mSourceFont;
            }
        }

        public static implicit operator SpriteFont(Font font)
        {
            return font.mSourceFont;
        }

        /// <summary>
        /// The font is always loaded from the content manager first, even when an associated Font
        /// already exists. With associate set, an existing asset found under relativePath is
        /// returned in place of a new wrapper. Otherwise the new wrapper is registered so later
        /// calls reuse it.
        /// </summary>
        public static Font Load(string relativePath, bool associate)
        {
            var sourceFont = AssetManager.ContentManager.Load<SpriteFont>(Path.Combine(Font.LoadPath, relativePath));
            Font font = null;

            if (associate)
            {
                var candidate = AssetManager.Find<Font>(relativePath);

                if (candidate == null)
                {
                    font = new Font(relativePath, sourceFont);
                    AssetManager.Associate<Font>(font);
                }
                else
                {
                    font = candidate;
                }
            }
            else
            {
                font = new Font(relativePath, sourceFont);
            }

            return font;
        }

        public static Font Load(string relativePath)
        {
            return Load(relativePath, true);
        }

        public Vector2 MeasureText(String text)
        {
            return this.mSourceFont.MeasureString(text);
        }

        public Vector2 MeasureText(StringBuilder stringBuilder)
        {
            return this.mSourceFont.MeasureString(stringBuilder);
        }
    }
}
