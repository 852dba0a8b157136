#!/usr/bin/env python3
# Writes the flat placeholder PNGs under Graphics/ (sizes and fills from shared/placeholders.md).
# The art is missing; each texture is one RGBA colour. Run from anywhere: python3 make_placeholders.py
import os, struct, zlib

ROCKS = [(1, 2), (2, 2), (2, 3), (3, 3), (3, 4), (4, 3), (4, 4), (4, 5), (8, 2)]

TEXTURES = [
    ('Parallax/Background', 1280, 2160, '87b5e0ff'),
    ('Parallax/Stars', 1280, 1080, '00000000'),
    ('Parallax/SwishClouds', 1280, 96, 'ffffff66'),
    ('Parallax/FluffyClouds', 1280, 480, 'ffffff33'),
    ('Parallax/BackgroundMountains', 1280, 900, '6a7fa0ff'),
    ('Parallax/BackMountainFog', 1280, 500, 'ffffff26'),
    ('Parallax/MidgroundMountains', 1280, 600, '4b6b55ff'),
    ('Parallax/MidMountainFog', 1280, 300, 'ffffff26'),
    ('Parallax/RiverBase', 1280, 160, '2e5e8cff'),
    ('Parallax/River', 1280, 80, '3d7bbfcc'),
]
for w, h in ROCKS:
    for kind, fill in (('Mask', 'ffffffff'), ('Day', '8c7b68ff'), ('Night', '4b4d5eff')):
        TEXTURES.append(('Environment/Rock/%s/Rock%dx%d' % (kind, w, h), 50 * w, 50 * h, fill))
for i in range(1, 11):
    TEXTURES.append(('Environment/Blood/Blood%d' % i, 8, 8, 'a01010ff'))
TEXTURES += [
    ('Environment/Checkpoint/Checkpoint2Alt', 32, 64, 'e0c040ff'),
    ('Environment/Rope/Day/Vine', 1, 6, '3f7f2fff'),
    ('Environment/Rope/Night/Vine', 1, 6, '2a4a2aff'),
    ('Creature/Gorilla/Head', 36, 36, '6b4a35ff'),
    ('Creature/Gorilla/Body', 36, 50, '5a3d2bff'),
]
for side in ('Left', 'Right'):
    TEXTURES += [
        ('Creature/Gorilla/%sShoulder' % side, 14, 26, '5a3d2bff'),
        ('Creature/Gorilla/%sForearm' % side, 14, 30, '4a3223ff'),
        ('Creature/Gorilla/%sThigh' % side, 16, 20, '5a3d2bff'),
        ('Creature/Gorilla/%sFoot' % side, 22, 18, '4a3223ff'),
    ]
for i in range(1, 4):
    TEXTURES.append(('Creature/Gorilla/Feather%d' % i, 6, 14, 'd03a3aff'))
TEXTURES += [
    ('Creature/Parrot/Parrot', 96, 64, '2fb34aff'),
    ('Creature/Piranha/Piranha1', 128, 64, 'b03030ff'),
    ('Creature/Piranha/Piranha2', 256, 64, 'b03030ff'),
    ('Creature/Piranha/Piranha3', 256, 64, 'b03030ff'),
    ('Creature/Piranha/Piranha4', 256, 64, 'b03030ff'),
    ('UI/Button/A', 48, 48, '3cb44bff'),
    ('UI/Button/B', 48, 48, 'e6194bff'),
    ('UI/Button/X', 48, 48, '4363d8ff'),
    ('UI/Button/Y', 48, 48, 'ffe119ff'),
    ('UI/Button/LeftTrigger', 64, 48, 'a0a0a0ff'),
    ('UI/Button/RightTrigger', 64, 48, 'a0a0a0ff'),
    ('UI/Button/TrialA', 128, 128, '3cb44bff'),
    ('UI/Button/TrialPlus', 64, 64, 'ffffffff'),
    ('UI/Button/TrialThumbstick', 256, 128, '808080ff'),
    ('UI/Screen/Loading', 1280, 720, '101820ff'),
    ('UI/Screen/LoadingBar', 596, 46, '5fb85fff'),
    ('UI/Screen/QualetroLogo', 640, 360, 'f0f0f0ff'),
    ('UI/Screen/DGLogo', 640, 360, 'e8d8a0ff'),
    ('UI/Screen/Splash', 1280, 720, '1e3c5aff'),
    ('UI/Screen/MainMenu', 1280, 720, '27435eff'),
    ('UI/Screen/MainMenuCloud', 1280, 200, 'ffffff4d'),
    ('UI/Screen/SubMenu', 1280, 720, '23384dff'),
    ('UI/Screen/TutorialA', 1280, 720, '2b4257ff'),
    ('UI/Screen/TutorialB', 1280, 720, '2b4257ff'),
    ('UI/Screen/TutorialC', 1280, 720, '2b4257ff'),
    ('UI/Screen/TutorialD', 1280, 720, '2b4257ff'),
    ('UI/Screen/MenuUnderlay', 480, 48, '00000080'),
    ('UI/Screen/DirectionIndicatorHorizontal', 24, 32, 'ffffffff'),
    ('UI/Screen/DirectionIndicatorVertical', 32, 24, 'ffffffff'),
    ('UI/Screen/DeathMenu', 800, 600, '141414d9'),
    ('UI/Screen/LifeIcon', 32, 32, 'd94040ff'),
    ('UI/Screen/Day', 400, 225, '87ceebff'),
    ('UI/Screen/DayLarge', 500, 281, '87ceebff'),
    ('UI/Screen/Night', 400, 225, '1b2445ff'),
    ('UI/Screen/NightLarge', 500, 281, '1b2445ff'),
    ('UI/Screen/NightDisabled', 400, 225, '555555ff'),
    ('UI/Screen/VolumeBackground', 400, 40, '1e1e1eff'),
    ('UI/Screen/VolumeBar', 396, 36, '3fa0ffff'),
]


def chunk(kind, data):
    return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))


def png(width, height, rgba):
    rows = (b'\0' + bytes.fromhex(rgba) * width) * height
    header = struct.pack('>IIBBBBB', width, height, 8, 6, 0, 0, 0)
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', header) + chunk(b'IDAT', zlib.compress(rows, 9))
            + chunk(b'IEND', b''))


root = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'Graphics')
for name, width, height, fill in TEXTURES:
    path = os.path.join(root, name + '.png')
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(png(width, height, fill))
print(len(TEXTURES), 'textures')
