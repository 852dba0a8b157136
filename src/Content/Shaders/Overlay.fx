// Night tint for the whole scene: the overlay blend of Color over the scene, weighted by Color's
// alpha (GameplayManager sets alpha 1 at night and 0 by day). There is no effect compiler here, so
// make_xnb.py writes the same shader in GLSL to Overlay.xnb for DesktopGL, which Content.mgcb copies.
float4 Color;

Texture2D SpriteTexture;
sampler2D SpriteTextureSampler = sampler_state
{
    Texture = <SpriteTexture>;
}

float3 Overlay(float3 a, float3 b)
{
    return a < 0.5 ? 2 * a * b : 1 - 2 * (1 - a) * (1 - b);
}

float4 MainPS(float4 position : SV_POSITION, float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR
{
    float4 c = tex2D(SpriteTextureSampler, texCoord) * color;
    return float4(lerp(c.rgb, Overlay(c.rgb, Color.rgb), Color.a), c.a);
}

technique Overlay
{
    pass P0
    {
        PixelShader = compile ps_2_0 MainPS();
    }
}
