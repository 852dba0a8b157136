#!/usr/bin/env python3
# Writes the prebuilt DesktopGL .xnb files that the content builder can't make here:
# the silent sounds under Sounds/ and Shaders/Overlay.xnb (Overlay.fx as MGFX with a GLSL pixel
# shader). Content.mgcb copies them with /copy:. Run from anywhere: python3 make_xnb.py
import os, struct, zlib

SOUNDS = {name: 0.25 for name in (
    'Effects/BirdCall', 'Effects/Bubbles', 'Effects/Flapping', 'Effects/HitRock', 'Effects/Splash',
    'Effects/Squawk', 'Effects/Whoosh', 'Effects/Yell', 'UI/NavigateBackward', 'UI/NavigateForward',
    'UI/NavigateLeftRight', 'UI/NavigateUpDown')}
SOUNDS['Theme/Main'] = 2.0

# Overlay.fx for OpenGL; pairs with SpriteBatch's vertex shader (its varyings vFrontColor, vTexCoord0).
OVERLAY_GLSL = b'''#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform vec4 ps_uniforms_vec4[1];
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	vec4 c = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
	vec4 k = ps_uniforms_vec4[0];
	vec3 o = mix(2.0 * c.rgb * k.rgb, 1.0 - 2.0 * (1.0 - c.rgb) * (1.0 - k.rgb), step(0.5, c.rgb));
	gl_FragColor = vec4(mix(c.rgb, o, k.a), c.a);
}
'''

def string(text):
    # .NET BinaryWriter string: 7-bit encoded length (all ours are < 128) then UTF-8.
    data = text.encode()
    return bytes([len(data)]) + data


def xnb(reader, body):
    # XNB 5 for DesktopGL ('d'), uncompressed, one type reader, no shared resources.
    content = b'\x01' + string(reader) + struct.pack('<i', 0) + b'\x00' + b'\x01' + body
    return b'XNBd\x05\x00' + struct.pack('<i', 10 + len(content)) + content


def sound(seconds):
    samples = bytes(2 * int(22050 * seconds))
    fmt = struct.pack('<hhiihhh', 1, 1, 22050, 44100, 2, 16, 0)  # WAVEFORMATEX: PCM mono 16-bit
    return (struct.pack('<i', len(fmt)) + fmt + struct.pack('<i', len(samples)) + samples
            + struct.pack('<iii', 0, len(samples) // 2, int(seconds * 1000)))


def overlay():
    i32 = lambda v: struct.pack('<i', v)
    # Layout read by MonoGame 3.8.3's Effect.ReadEffect and Shader. One constant buffer: Color at offset 0.
    cbuffer = i32(1) + string('ps_uniforms_vec4') + struct.pack('<h', 16) + i32(1) + i32(0) + struct.pack('<H', 0)
    # One pixel shader: GLSL, sampler ps_s0 (2D, slot 0, no state) bound to parameter 1, cbuffer 0.
    shader = (i32(1) + b'\x00' + i32(len(OVERLAY_GLSL)) + OVERLAY_GLSL
              + b'\x01' + b'\x00\x00\x00' + b'\x00' + string('ps_s0') + b'\x01' + b'\x01\x00' + b'\x00')
    # Parameters: 0 Color (vector, single, 1x4, zero), 1 SpriteTexture (object, texture2D).
    params = (i32(2)
              + b'\x01\x03' + string('Color') + string('') + i32(0) + b'\x01\x04' + i32(0) + i32(0) + bytes(16)
              + b'\x03\x07' + string('SpriteTexture') + string('') + i32(0) + b'\x00\x00' + i32(0) + i32(0))
    # One technique, one pass: no vertex shader (SpriteBatch keeps its own), pixel shader 0, no states.
    techniques = i32(1) + string('Overlay') + i32(0) + i32(1) + string('P0') + i32(0) + i32(-1) + i32(0) + bytes(3)
    body = cbuffer + shader + params + techniques
    # Header: signature, version 10, profile 0 (OpenGL), effect cache key; the signature ends it again.
    mgfx = b'MGFX' + bytes([10, 0]) + struct.pack('<I', zlib.crc32(body)) + body + b'MGFX'
    return struct.pack('<i', len(mgfx)) + mgfx


root = os.path.dirname(os.path.abspath(__file__))
files = {os.path.join('Sounds', name + '.xnb'): xnb('Microsoft.Xna.Framework.Content.SoundEffectReader', sound(seconds))
         for name, seconds in SOUNDS.items()}
files[os.path.join('Shaders', 'Overlay.xnb')] = xnb('Microsoft.Xna.Framework.Content.EffectReader', overlay())
for name, data in files.items():
    path = os.path.join(root, name)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)
print(len(files), 'files')
