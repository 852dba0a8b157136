/*
 * Builds flat-colored debug textures for circles, ellipses, rectangles, capsules and arbitrary
 * outlines. Each shape becomes triangle lists in display units, which are then rendered once into
 * an off-screen render target. Initialize must run first, because every shape ends in
 * CreateTexture, which uses the stored graphics device, the 1x1 white pixel and the shared
 * BasicEffect. Each public method centers its shape on the origin, sizes the target to the shape's
 * extent and wraps the result in a named Texture. CreateCircle forwards to CreateEllipse, and
 * CreateCapsule passes a Farseer capsule outline to CreateFromVertices.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Farseer;
using Farseer.Common;
using Farseer.Collision;
using Farseer.Common.Decomposition;

namespace LorreNor.KingSwing.DebugTools
{
    /// <summary>
    /// Provides methods for creating debugging textures.
    /// </summary>
    public class TextureFactory
    {
        /// <summary>
        /// Angular step for ellipses is 2π/32, but CreateEllipse emits only 30 triangles, because a
        /// fan anchored on one of 32 rim points needs 32 − 2 of them.
        /// </summary>
        private const int CircleSegments = 32;

        private static GraphicsDevice smGraphicsDevice;
        /// <summary>
        /// With this white pixel as the texture and wrap sampling, any texture coordinate samples
        /// white, so each drawn pixel takes the vertex color.
        /// </summary>
        private static Texture2D smPixel;
        private static BasicEffect smShader;

        /// <summary>
        /// Must be called with a live device before any Create method; calling it again replaces
        /// the shared device, pixel and effect.
        /// </summary>
        public static void Initialize(GraphicsDevice graphicsDevice)
        {
            smGraphicsDevice = graphicsDevice;

            smPixel = new Texture2D(graphicsDevice, 1, 1);
            smPixel.SetData<Color>(new Color[] { Color.White });

            smShader = new BasicEffect(graphicsDevice);
        }

        public static Texture CreateCapsule(string name, float height, float endRadius, int edges, Color color)
        {
            return CreateFromVertices(name, PolygonTools.CreateCapsule(height, endRadius, edges), color);
        }

        public static Texture CreateCircle(string name, float radius, Color color)
        {
            return CreateEllipse(name, radius, radius, color);
        }

        public static Texture CreateEllipse(string name, float rx, float ry, Color color)
        {
            // 90 vertices hold 30 triangles of 3 vertices each.
            VertexPositionColorTexture[] fill = new VertexPositionColorTexture[90];

            rx = Units.ToDisplayUnits(rx);
            ry = Units.ToDisplayUnits(ry);

            // The fan's shared vertex is the rim point at angle 0. Theta runs from delta to
            // 31·delta, so the last triangle ends one step before that point, and the 30 triangles
            // together close the 32-sided outline.
            Vector2 origin = new Vector2(rx, 0);
            float delta = (2 * (float)Math.PI) / CircleSegments;
            float theta = delta;

            for (int i = 0; i < 30; i++)
            {
                Vector2 v1 = new Vector2(rx * (float)Math.Cos(theta), ry * (float)Math.Sin(theta));
                Vector2 v2 = new Vector2(rx * (float)Math.Cos(theta + delta), ry * (float)Math.Sin(theta + delta));
                
                fill[3 * i].Position = new Vector3(origin, 0);
                fill[3 * i + 1].Position = new Vector3(v1, 0);
                fill[3 * i + 2].Position = new Vector3(v2, 0);

                fill[3 * i].TextureCoordinate = origin;
                fill[3 * i + 1].TextureCoordinate = v1;
                fill[3 * i + 2].TextureCoordinate = v2;

                fill[3 * i].Color = color;
                fill[3 * i + 1].Color = color;
                fill[3 * i + 2].Color = color;

                theta += delta;
            }

            List<VertexPositionColorTexture[]> triangles = new List<VertexPositionColorTexture[]>(1) { fill };

            // Example: a radius of 1 sim unit becomes 50 display units, so the ellipse spans −50
            // to 50 and the target is 100×100 pixels.
            return new Texture(name, CreateTexture((int)Math.Round(rx * 2), (int)Math.Round(ry * 2), triangles));
        }

        public static Texture CreateRectangle(string name, float width, float height, Color color)
        {
            if (width <= 0)
                throw new ArgumentException("Width must be greater than zero", "width");

            if (height <= 0)
                throw new ArgumentException("Height must be greater than zero", "height");

            // Sizes are rounded after conversion so the corners fall on whole pixels and match the
            // integer target size; for example, 2 sim units become a 100-pixel side.
            width = (float)Math.Round(Units.ToDisplayUnits(width));
            height = (float)Math.Round(Units.ToDisplayUnits(height));

            Vertices vertices = new Vertices();

            float halfWidth = width / 2;
            float halfHeight = height / 2;

            vertices.Add(new Vector2(-halfWidth, halfHeight));
            vertices.Add(new Vector2(halfWidth, halfHeight));
            vertices.Add(new Vector2(halfWidth, -halfHeight));
            vertices.Add(new Vector2(-halfWidth, -halfHeight));

            List<VertexPositionColorTexture[]> triangles = new List<VertexPositionColorTexture[]>(1);
            triangles.Add(new VertexPositionColorTexture[6]);

            // Both triangles share the corner 0 to corner 2 diagonal: (0,1,2) and (0,2,3).
            int[] indices = new int[] { 0, 1, 2, 0, 2, 3 };

            for (int i = 0; i < 6; i++)
            {
                triangles[0][i].Position = new Vector3(vertices[indices[i]], 0);
                triangles[0][i].TextureCoordinate = vertices[indices[i]];
                triangles[0][i].Color = color;
            }

            return new Texture(name, CreateTexture((int)width, (int)height, triangles));
        }

        public static Texture CreateFromVertices(string name, Vertices vertices, Color color)
        {
            // Works on a copy so the caller's vertices are neither scaled nor moved.
            Vertices points = new Vertices(vertices);

            // Multiplies by 50, the same factor Units.ToDisplayUnits applies, so the outline ends
            // up in display units; a shape 2 units wide becomes 100 wide.
            Vector2 scale = Vector2.One * Units.DisplayToSimUnitRatio;
            points.Scale(ref scale);

            // move points to origin
            AABB aabb = points.GetCollisionBox();
            // The box is measured before translating; later only its size is used, and translation
            // doesn't change it.
            points.Translate(-aabb.Center);

            List<Vertices> vertexList;

            // Concave outlines are split by ear clipping into convex pieces, because each piece is
            // drawn below as a fan from its first vertex, and a fan covers only a convex polygon
            // correctly.
            if (!points.IsConvex())
                vertexList = EarclipDecomposer.ConvexPartition(points);

            else
                vertexList = new List<Vertices>(1) { points };

            List<VertexPositionColorTexture[]> triangles = new List<VertexPositionColorTexture[]>(vertexList.Count);

            for (int i = 0; i < vertexList.Count; i++)
            {
                // A convex piece of n vertices gives n − 2 fan triangles, so a pentagon gives 3
                // triangles and 9 vertices; triangle j joins vertex 0 with the two vertices after
                // index j.
                triangles.Add(new VertexPositionColorTexture[3 * (vertexList[i].Count - 2)]);
                for (int j = 0; j < vertexList[i].Count - 2; j++)
                {
                    triangles[i][3 * j].Position = new Vector3(vertexList[i][0], 0);
                    triangles[i][3 * j + 1].Position = new Vector3(vertexList[i].NextVertex(j), 0);
                    triangles[i][3 * j + 2].Position = new Vector3(vertexList[i].NextVertex(j + 1), 0);

                    triangles[i][3 * j].TextureCoordinate = vertexList[i][0];
                    triangles[i][3 * j + 1].TextureCoordinate = vertexList[i].NextVertex(j);
                    triangles[i][3 * j + 2].TextureCoordinate = vertexList[i].NextVertex(j + 1);
                    
                    triangles[i][3 * j].Color = color;
                    triangles[i][3 * j + 1].Color = color;
                    triangles[i][3 * j + 2].Color = color;
                }
            }

            // The box size is truncated to int when passed on, so a shape 100.7 pixels wide gets a
            // 100-pixel target.
            Vector2 textureSize = new Vector2(aabb.UpperBound.X - aabb.LowerBound.X, aabb.UpperBound.Y - aabb.LowerBound.Y);

            return new Texture(name, CreateTexture((int)textureSize.X, (int)textureSize.Y, triangles));
        }

        private static Texture2D CreateTexture(int width, int height, List<VertexPositionColorTexture[]> fill)
        {
            PresentationParameters pp = smGraphicsDevice.PresentationParameters;
            // The render target itself is returned as the texture; its multisample count follows
            // the back buffer's presentation parameters.
            RenderTarget2D renderTarget = new RenderTarget2D(smGraphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.None, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);

            // Culling is off so triangles render whatever their winding order.
            smGraphicsDevice.RasterizerState = RasterizerState.CullNone;
            smGraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            smGraphicsDevice.SetRenderTarget(renderTarget);

            // A transparent clear leaves everything outside the shape see-through.
            smGraphicsDevice.Clear(Color.Transparent);

            // The orthographic volume is centered on the origin to match the centered vertices.
            // The negative height makes y grow downward, and the view shifts geometry by half a
            // pixel.
            smShader.Projection = Matrix.CreateOrthographic(width, -height, 0, 1);
            smShader.View = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
            smShader.TextureEnabled = true;
            smShader.Texture = smPixel;
            smShader.VertexColorEnabled = true;

            smShader.Techniques[0].Passes[0].Apply();

            for (int i = 0; i < fill.Count; i++)
                smGraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, fill[i], 0, fill[i].Length / 3);

            // Restores the back buffer as the render target; the rasterizer and sampler states set
            // above stay in effect for later drawing.
            smGraphicsDevice.SetRenderTarget(null);

            return renderTarget;
        }
    }
}
