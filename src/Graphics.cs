/*
 * Wraps a SpriteBatch so callers can draw without calling Begin and End themselves. The first draw
 * call opens a batch using the stored blend, sampler, depth, rasterizer, shader and transform
 * state. Flush ends that batch. While a batch is open, every state property throws on get or set,
 * because the open batch has already captured that state. Callers therefore follow this cycle: set
 * state or render target, draw, Flush, then change state and draw again. Reset, called after
 * Flush, binds the backbuffer, clears it and restores the same defaults the constructor sets.
 */
namespace LorreNor.KingSwing {
    using System.Text;
    
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    
    public class Graphics {
        /*======================================================================
         * Member Fields
         *====================================================================*/

        private SpriteBatch mSpriteBatch;
        /// <summary>
        /// Bound to the device as soon as it is assigned; null means the backbuffer.
        /// </summary>
        private RenderTarget2D mRenderTarget;
        private BlendState mBlendState;
        private SamplerState mSamplerState;
        private DepthStencilState mDepthStencilState;
        private RasterizerState mRasterizerState;
        private Shader mShader;

        /// <summary>
        /// Passed to SpriteBatch.Begin, so it transforms everything drawn in the next batch, for
        /// example a camera offset.
        /// </summary>
        private Matrix mTransform;

        /// <summary>
        /// A 1x1 white texture that is stretched and tinted to draw lines and filled rectangles, so
        /// no shape textures are needed.
        /// </summary>
        private Texture2D mPixel;

        /// <summary>
        /// True from the lazy Begin in CheckSpriteBatchState until Flush calls End; it guards every
        /// state property.
        /// </summary>
        bool mIsRendering;

        /*======================================================================
         * Constructors
         *====================================================================*/

        public Graphics(GraphicsDevice graphicsDevice) {
            mSpriteBatch = new SpriteBatch( graphicsDevice );

            mPixel = new Texture2D( graphicsDevice, 1, 1 );
            // White lets the draw color pass through unchanged as the tint.
            mPixel.SetData( new Color[] { Color.White } );

            // These defaults match the values Reset restores, so a fresh object and a reset object
            // draw the same way.
            mSamplerState = SamplerState.PointClamp;
            mBlendState = BlendState.AlphaBlend;
            mDepthStencilState = DepthStencilState.None;
            mRasterizerState = RasterizerState.CullCounterClockwise;
            mShader = null;
            mTransform = Matrix.Identity;
        }

        /*======================================================================
         * Member Properties
         *====================================================================*/

        public bool IsRendering {
            get { return mIsRendering; }
        }

        /// <summary>
        /// Unlike the other properties, the setter acts on the device at once instead of waiting
        /// for the next Begin.
        /// </summary>
        public RenderTarget2D RenderTarget {
            get {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before accessing the RenderTarget" );
                }

                return mRenderTarget;
            }

            set {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before setting a RenderTarget" );
                }

                mRenderTarget = value;
                // Setting null goes back to the backbuffer; Reset relies on this before it clears.
                mSpriteBatch.GraphicsDevice.SetRenderTarget( mRenderTarget );
            }
        }

        /// <summary>
        /// Only stored here; the value takes effect when CheckSpriteBatchState next begins a batch.
        /// </summary>
        public BlendState BlendState {
            get {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before accessing the BlendState" );
                }

                return mBlendState;
            }

            set {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before setting the BlendState" );
                }

                mBlendState = value;
            }
        }

        public SamplerState SamplerState {
            get {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before accessing the SamplerState" );
                }

                return mSamplerState;
            }

            set {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before setting the SamplerState" );
                }

                mSamplerState = value;
            }
        }

        public DepthStencilState DepthStencilState {
            get {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before accessing the DepthStencilState" );
                }

                return mDepthStencilState;
            }

            set {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before setting the DepthStencilState" );
                }

                mDepthStencilState = value; 
            }
        }
       
        public RasterizerState RasterizerState {
            get {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before accessing the RasterizerState" );
                }

                return mRasterizerState; 
            }

            set { 
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before setting the RasterizerState" );
                }

                mRasterizerState = value; 
            }
        }

        public Matrix Transform {
            get {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before accessing the Transform" );
                }

                return mTransform;
            }

            set {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before setting the Transform" );
                }

                mTransform = value;
            }
        }

        /// <summary>
        /// Passed as the effect to SpriteBatch.Begin; null draws with the batch's default effect.
        /// </summary>
        public Shader Shader {
            get {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before accessing the Shader" );
                }

                return mShader;
            }

            set {
                if ( mIsRendering ) {
                    throw new System.InvalidOperationException( "Call Flush() before setting the Shader" );
                }

                mShader = value;
            } 
        }

        /*======================================================================
         * Member Methods
         *====================================================================*/

        public void DrawRenderTarget( RenderTarget2D renderTarget, Vector2 position ) {
            // Every draw method goes through CheckSpriteBatchState, so the first draw after a
            // Flush opens a new batch with the current state.
            CheckSpriteBatchState();
            mSpriteBatch.Draw( renderTarget, position, Color.White );
        }

        public void DrawRenderTarget( RenderTarget2D renderTarget, Color color, Vector2 position ) {
            CheckSpriteBatchState();
            mSpriteBatch.Draw( renderTarget, position, color  );
        }

        public void DrawTexture( Texture texture, Vector2 position ) {
            CheckSpriteBatchState();
            mSpriteBatch.Draw( texture, position, Color.White );
        }

        public void DrawTexture( Texture texture, Vector2 position, float rotation ) {
            DrawTexture( texture, Color.White, position, rotation, Vector2.One, Vector2.Zero, SpriteEffects.None, 0.0f );
        }

        public void DrawTexture( Texture texture, Vector2 position, SpriteEffects effects ) {
            DrawTexture( texture, Color.White, position, 0.0f, Vector2.One, Vector2.Zero, effects, 0.0f );
        }

        public void DrawTexture( Texture texture, Vector2 position, float rotation, SpriteEffects effects ) {
            DrawTexture( texture, Color.White, position, rotation, Vector2.One, Vector2.Zero, effects, 0.0f );
        }

        public void DrawTexture( Texture texture, Color tint, Vector2 position ) {
            CheckSpriteBatchState();
            mSpriteBatch.Draw( texture, position, tint );
        }

        public void DrawTexture( Texture texture, Color tint, Rectangle destRect ) {
            CheckSpriteBatchState();
            mSpriteBatch.Draw( texture, destRect, tint );
        }

        /// <summary>
        /// Draws the whole texture stretched to a float destination rectangle by scaling, since the
        /// integer Rectangle overload cannot take fractional sizes.
        /// </summary>
        public void DrawTexture( Texture texture, Color tint, RectangleF destRect ) {
            CheckSpriteBatchState();
            Vector2 position = new Vector2( destRect.X, destRect.Y );
            // Scale is destination size divided by texture size; for a 32x16 texture and a 64x8
            // destination this gives (2, 0.5).
            Vector2 scale = new Vector2( destRect.Width / texture.Width, destRect.Height / texture.Height );
            mSpriteBatch.Draw( texture, position, null, tint, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
        }

        public void DrawTexture( Texture texture, Color tint, Vector2 position, Rectangle sourceRect ) {
            // An empty or negative source rectangle draws nothing and does not open a batch.
            if ( sourceRect.Width > 0 && sourceRect.Height > 0 ) {
                CheckSpriteBatchState();
                mSpriteBatch.Draw( texture, position, sourceRect, tint );
            }
        }

        public void DrawTexture( Texture2D texture, Color tint, Rectangle sourceRect, RectangleF destRect ) {
            // The size check also keeps the scale below from dividing by a zero source width or
            // height.
            if ( sourceRect.Width > 0 && sourceRect.Height > 0 ) {
                CheckSpriteBatchState();
                Vector2 position = new Vector2( destRect.X, destRect.Y );
                // For example, a 16x16 source cell drawn into a 48x8 destination gives scale (3,
                // 0.5).
                Vector2 scale = new Vector2( destRect.Width / sourceRect.Width, destRect.Height / sourceRect.Height );
                mSpriteBatch.Draw( texture, position, sourceRect, tint, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
            }

        }

        public void DrawTexture( Texture texture, Color color, Vector2 position, float rotation, Vector2 scale ) {
            CheckSpriteBatchState();
            mSpriteBatch.Draw( texture, position, null, color, rotation, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
        }

        public void DrawTexture( Texture texture, Color tint, Vector2 position, float rotation, Vector2 scale, Vector2 origin, SpriteEffects effects, float depth = 0 ) {
            CheckSpriteBatchState();
            mSpriteBatch.Draw( texture, position, null, tint, rotation, origin, scale, effects, depth );
        }

        public void DrawSprite( Sprite sprite, int frame, Vector2 position ) {
            CheckSpriteBatchState();
            // Each frame entry is the top-left texel of that frame in the texture, and all frames
            // share the sprite's single Size; both are truncated to integers to form the source
            // rectangle.
            Vector2 location = sprite.Frames[frame];
            Vector2 size = sprite.Size;
            mSpriteBatch.Draw( sprite.Texture, position, new Rectangle( (int)location.X, (int)location.Y, (int)size.X, (int)size.Y ), Color.White );
        }

        public void DrawSprite( Sprite sprite, int frame, Vector2 position, Color tint ) { 
            CheckSpriteBatchState();
            Vector2 location = sprite.Frames[frame];
            Vector2 size = sprite.Size;
            mSpriteBatch.Draw( sprite.Texture, position, new Rectangle( (int)location.X, (int)location.Y, (int)size.X, (int)size.Y ), tint );
        }

        public void DrawSprite( Sprite sprite, int frame, Vector2 position, SpriteEffects spriteEffects, Color tint ) {
            CheckSpriteBatchState();
            Vector2 location = sprite.Frames[frame];
            Vector2 size = sprite.Size;
            // These overloads draw from the top-left corner, with no origin, at unit scale and
            // depth 0.
            mSpriteBatch.Draw( sprite.Texture, position, new Rectangle( (int)location.X, (int)location.Y, (int)size.X, (int)size.Y ), tint, 0.0f, Vector2.Zero, 1.0f, spriteEffects, 0.0f );
        }

        public void DrawSprite( Sprite sprite, int frame, Vector2 position, float rotation, SpriteEffects spriteEffects, Color tint ) {
            CheckSpriteBatchState();
            Vector2 location = sprite.Frames[frame];
            Vector2 size = sprite.Size;
            mSpriteBatch.Draw( sprite.Texture, position, new Rectangle( (int)location.X, (int)location.Y, (int)size.X, (int)size.Y ), tint, rotation, Vector2.Zero, 1.0f, spriteEffects, 0.0f );
        }

        public void DrawSprite( Sprite sprite, int frame, Color tint, Vector2 position ) {
            // The Color-before-position overloads all funnel into the full version below, filling
            // in zero rotation, unit scale, a top-left origin and no effects.
            DrawSprite( sprite, frame, tint, position, 0.0f, Vector2.One, Vector2.Zero, SpriteEffects.None, 0.0f );
        }

        public void DrawSprite( Sprite sprite, int frame, Color tint, Vector2 position, float depth ) {
            DrawSprite( sprite, frame, tint, position, 0.0f, Vector2.One, Vector2.Zero, SpriteEffects.None, depth );
        }

        public void DrawSprite( Sprite sprite, int frame, Color tint, Vector2 position, float rotation, Vector2 scale, float depth ) {
            DrawSprite( sprite, frame, tint, position, rotation, scale, Vector2.Zero, SpriteEffects.None, depth );
        }

        /// <summary>
        /// The origin is in source-rectangle pixels and is the point the sprite rotates and scales
        /// about; BloodDroplet passes the sprite's own origin here.
        /// </summary>
        public void DrawSprite( Sprite sprite, int frame, Color tint, Vector2 position, float rotation, Vector2 scale, Vector2 origin, SpriteEffects effects, float depth ) {
            CheckSpriteBatchState();
            Vector2 location = sprite.Frames[frame];
            Vector2 size = sprite.Size;
            mSpriteBatch.Draw( sprite.Texture, position, new Rectangle( (int)location.X, (int)location.Y, (int)size.X, (int)size.Y ), tint, rotation, origin, scale, effects, depth );
        }

        public void DrawLine( Vector2 start, Vector2 end, float thickness, Color color ) {

            // Angle and length of the segment; from (0,0) to (0,10) this gives rotation π/2 and
            // length 10.
            float rotation = (float)System.Math.Atan2( end.Y - start.Y, end.X - start.X ),
                  length = Vector2.Distance( start, end );
            CheckSpriteBatchState();
            // The white pixel is scaled to length by thickness and rotated about its top-left
            // corner. The line starts exactly at start, and its thickness extends to one side:
            // down for a horizontal line, toward negative X for a line pointing down.
            mSpriteBatch.Draw( mPixel, start, null, color, rotation, Vector2.Zero, new Vector2( length, thickness ), SpriteEffects.None, 0.0f );
        }

        public void DrawRectangle( Rectangle rect, Color color ) {
            CheckSpriteBatchState();
            // The four one-pixel edges are offset so they fall inside the rectangle: for
            // (0,0,10,5), the top is drawn at y 0 and the bottom at y 4. The left edge is drawn at
            // x 1 and the right at x 10, and because vertical lines grow toward negative X these
            // cover columns 0 and 9.
            DrawLine( new Vector2( rect.X, rect.Y ), new Vector2( rect.X + rect.Width, rect.Y ), 1.0f, color );
            DrawLine( new Vector2( rect.X, rect.Y + rect.Height - 1 ), new Vector2( rect.X + rect.Width, rect.Y + rect.Height - 1 ), 1.0f, color );
            DrawLine( new Vector2( rect.X + 1, rect.Y + 1 ), new Vector2( rect.X + 1, rect.Y + rect.Height - 1 ), 1.0f, color );
            DrawLine( new Vector2( rect.X + rect.Width, rect.Y + 1 ), new Vector2( rect.X + rect.Width, rect.Y + rect.Height - 1 ), 1.0f, color );
        }

        public void DrawRectangle( RectangleF rect, Color color ) {
            CheckSpriteBatchState();
            // Same edge layout as the integer overload, using float coordinates.
            DrawLine( new Vector2( rect.X, rect.Y ), new Vector2( rect.X + rect.Width, rect.Y ), 1.0f, color );
            DrawLine( new Vector2( rect.X, rect.Y + rect.Height - 1.0f ), new Vector2( rect.X + rect.Width, rect.Y + rect.Height - 1.0f ), 1.0f, color );
            DrawLine( new Vector2( rect.X + 1.0f, rect.Y + 1.0f ), new Vector2( rect.X + 1.0f, rect.Y + rect.Height - 1.0f ), 1.0f, color );
            DrawLine( new Vector2( rect.X + rect.Width, rect.Y + 1.0f ), new Vector2( rect.X + rect.Width, rect.Y + rect.Height - 1.0f ), 1.0f, color );
        }

        public void DrawFilledRectangle( Rectangle destRect, Color color ) {
            CheckSpriteBatchState();
            // Stretches the white pixel over the rectangle and tints it with the color.
            mSpriteBatch.Draw( mPixel, destRect, color );
        }

        public void DrawFilledRectangle( RectangleF destRect, Color color ) {
            // A 1x1 source rectangle makes the scale equal the destination size, so fractional
            // rectangles fill exactly.
            DrawTexture( mPixel, color, new Rectangle( 0, 0, 1, 1 ), destRect );
        }

        public void DrawText( Font font, string text, Color color, Vector2 position ) {
            CheckSpriteBatchState();
            mSpriteBatch.DrawString( font, text, position, color );
        }

        public void DrawText( Font font, StringBuilder text, Color color, Vector2 position ) {
            CheckSpriteBatchState();
            mSpriteBatch.DrawString( font, text, position, color );
        }

        public void DrawOutlinedText( Font font, string text, Color outlineColor, Color color, Vector2 position ) {
            DrawOutlinedText( font, text, outlineColor, color, position, 1.0f );
        }

        public void DrawOutlinedText( Font font, string text, Color outlineColor, Color color, Vector2 position, float scale ) {
            CheckSpriteBatchState();
            // Draws the outline color four times, shifted diagonally by one scaled pixel, then
            // draws the main text on top. In deferred mode sprites draw in call order, so the text
            // must come last to cover the middle.
            mSpriteBatch.DrawString( font, text, position + new Vector2( scale, scale ), outlineColor, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
            mSpriteBatch.DrawString( font, text, position + new Vector2( -scale, -scale ), outlineColor, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
            mSpriteBatch.DrawString( font, text, position + new Vector2( -scale, scale ), outlineColor, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
            mSpriteBatch.DrawString( font, text, position + new Vector2( scale, -scale ), outlineColor, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
            mSpriteBatch.DrawString( font, text, position, color, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
        }

        public void DrawOutlinedText( Font font, StringBuilder text, Color outlineColor, Color color, Vector2 position ) {
            DrawOutlinedText( font, text, outlineColor, color, position, 1.0f );
        }

        public void DrawOutlinedText( Font font, StringBuilder text, Color outlineColor, Color color, Vector2 position, float scale ) {
            CheckSpriteBatchState();
            // The same outline steps as the string overload, for StringBuilder text.
            mSpriteBatch.DrawString( font, text, position + new Vector2( scale, scale ), outlineColor, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
            mSpriteBatch.DrawString( font, text, position + new Vector2( -scale, -scale ), outlineColor, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
            mSpriteBatch.DrawString( font, text, position + new Vector2( -scale, scale ), outlineColor, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
            mSpriteBatch.DrawString( font, text, position + new Vector2( scale, -scale ), outlineColor, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
            mSpriteBatch.DrawString( font, text, position, color, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f );
        }

        /// <summary>
        /// Flush the graphics to the RenderTarget and out to the backbuffer
        /// The caller must call Flush before ending the rendering by the 
        /// GraphisDevice.
        /// </summary>
        public void Flush() {
            // Does nothing when no batch is open, so it can be called at any time; state
            // properties can be changed only after it has run.
            if ( mIsRendering ) {
                mSpriteBatch.End();
                mIsRendering = false;
            }
        }

        /// <summary>
        /// Clear the graphics using the specified color. This changes the 
        /// entire RenderTarget's color.
        /// </summary>
        /// <param name="color">The color to clear to</param>
        public void Clear( Color color ) {
            // Acts on the device directly, outside the batch, on whatever render target is
            // currently bound, and does not check IsRendering.
            mSpriteBatch.GraphicsDevice.Clear( color ); 
        }

        /// <summary>
        /// Call this after flushing to set everything to a default state
        /// </summary>
        /// <param name="color">The clear color</param>
        public void Reset( Color color ) {
            if ( mIsRendering ) {
                throw new System.InvalidOperationException( "Call Flush() before resetting" );
            }

            // Goes through the RenderTarget setter so the backbuffer is bound before Clear, which
            // then clears the backbuffer, not the last target.
            RenderTarget = null;
            Clear( color );
            // Restores the constructor's defaults; these assign the fields directly, since the
            // guard above has already checked that no batch is open.
            mSamplerState = SamplerState.PointClamp;
            mBlendState = BlendState.AlphaBlend;
            mDepthStencilState = DepthStencilState.None;
            mRasterizerState = RasterizerState.CullCounterClockwise;
            mShader = null;
            mTransform = Matrix.Identity;
        }

        /*======================================================================
         * Private Methods
         *====================================================================*/

        private void CheckSpriteBatchState() {
            // Begins only once per batch, with deferred sorting. The state fields are read at this
            // moment, which is why the properties refuse changes until Flush ends the batch.
            if ( !mIsRendering ) {
                mSpriteBatch.Begin( SpriteSortMode.Deferred, mBlendState, mSamplerState, mDepthStencilState, 
                                    mRasterizerState, mShader, mTransform );
                mIsRendering = true;
            }
        }
    }
}
