#!/usr/bin/env python3
"""Builds the placeholder content into src/Content: flat-colour textures, silent sounds and songs,
DejaVu Sans fonts, and the particle effects that the ProjectMercury stand-in reads.
Needs ImageMagick's convert, sox, and mgcb 3.8.1.303 at $MGCB (default /tmp/mgcb/mgcb)."""
import os, struct, subprocess, sys, tempfile

OUT = os.path.dirname(os.path.abspath(__file__))
MGCB = os.environ.get("MGCB", "/tmp/mgcb/mgcb")

# name: (width, height, colour)
TEXTURES = {
    "blank": (1, 1, "white"), "gradient": (64, 64, "#1c2440"), "uiGame": (820, 170, "#1a1a2a"),
    "arrow": (96, 96, "#ff8c0080"), "background": (512, 512, "#101830"), "combatDiv": (1280, 4, "gray"),
    "combathealth": (260, 90, "#202020"), "sback": (772, 590, "#101828c0"), "startup": (1280, 200, "#182038"),
    "stats": (180, 60, "#202030c0"), "tback": (772, 590, "#101828c0"),
    "highlightTile": (16, 16, "#ffff0060"), "highlightTileRed": (16, 16, "#ff000060"),
    "notifyBg": (1280, 64, "#00000090"), "notifyBgSmall": (1280, 48, "#00000090"),
    "title": (600, 100, "#304080"), "subtitle": (300, 30, "#6070a0"), "vs": (150, 150, "#803030"),
    "Missiles/missile": (8, 16, "yellow"),
    # pad buttons in their usual colours: A green, B red, X blue, Y yellow
    "Buttons/xboxControllerButtonA": (64, 64, "#30a030"), "Buttons/xboxControllerButtonB": (64, 64, "#c03030"),
    "Buttons/xboxControllerButtonX": (64, 64, "#3050d0"), "Buttons/xboxControllerButtonY": (64, 64, "#d0c030"),
}
for i, c in enumerate(["#000008", "#02020c", "#040410", "#000010"], 1):
    TEXTURES["Background/bg%d" % i] = (512, 512, c)
for kind, c in (("Combat", "#100808"), ("Mining", "#080c10")):
    for i in (1, 2):
        TEXTURES["Background/%s/%s%d" % (kind, kind.lower(), i)] = (640, 1024, c)
BLOCKS = {"a": "#303030", "c": "#c0e0ff", "g": "#8a5a40", "i": "#d8d8e8", "k": "#40c040", "n": "#00000000",
          "p": "#ff4060", "r": "#505050", "s": "#7080a0", "t": "#c04040", "u": "#40a0ff", "w": "#c060ff",
          "x": "#ffa030", "y": "#60e0e0", "z": "#406040"}
for letter, c in BLOCKS.items():
    TEXTURES["BlockTextures/" + letter] = (16, 16, c)

FONTS = {"menufont": 24, "debugFont": 12, "uiFont": 14, "notifyFont": 18, "planetFont": 18,
         "combatFont": 22, "combatFontSmall": 14, "BigQuartz": 36}
SONGS = ["MenuIntro", "MenuPause", "MenuPlanet", "Flight1", "Flight2", "Flight3", "Fight1", "Fight2", "Mining"]
SOUNDS = ["Engine/engineburn", "Ship/alarm", "Ship/docking", "Ship/radio1", "Ship/radio2", "Ship/radio3",
          "Ship/radio4", "Weapon/fire", "Explosion/exp1", "Explosion/exp2", "Explosion/exp3", "Explosion/exp4",
          "Menu/blip1", "Menu/blip2"]
EFFECTS = ["BeamMeUp", "BasicExplosion", "SimpleRain", "MissileTrailPlayer", "MissileTrailEnemy", "Nuke"]
EFFECT_READER = "ProjectMercury.ParticleEffectReader, DorvaBex"

FONT_XML = """<?xml version="1.0" encoding="utf-8"?>
<XnaContent xmlns:Graphics="Microsoft.Xna.Framework.Content.Pipeline.Graphics">
  <Asset Type="Graphics:FontDescription">
    <FontName>DejaVu Sans</FontName><Size>%d</Size><Spacing>0</Spacing><UseKerning>true</UseKerning>
    <Style>Regular</Style><DefaultCharacter>*</DefaultCharacter>
    <CharacterRegions><CharacterRegion><Start>&#32;</Start><End>&#126;</End></CharacterRegion></CharacterRegions>
  </Asset>
</XnaContent>
"""


def seven_bit(n):
    out = bytearray()
    while n >= 0x80:
        out.append(n & 0x7F | 0x80)
        n >>= 7
    out.append(n)
    return bytes(out)


def xnb_string(s):
    b = s.encode("utf-8")
    return seven_bit(len(b)) + b


def effect_xnb(name):
    body = seven_bit(1) + xnb_string(EFFECT_READER) + struct.pack("<i", 0) + seven_bit(0) + seven_bit(1) + xnb_string(name)
    return b"XNBd" + bytes([5, 0]) + struct.pack("<i", 10 + len(body)) + body


def main():
    src = tempfile.mkdtemp()
    lines = ["/outputDir:" + OUT, "/intermediateDir:" + os.path.join(src, "obj"), "/platform:DesktopGL",
             "/profile:Reach", "/compress:False"]

    def add(path, importer, processor):
        lines.extend(["#begin " + path, "/importer:" + importer, "/processor:" + processor, "/build:" + path])

    for name, (w, h, colour) in TEXTURES.items():
        path = os.path.join(src, name + ".png")
        os.makedirs(os.path.dirname(path), exist_ok=True)
        subprocess.check_call(["convert", "-size", "%dx%d" % (w, h), "xc:" + colour, "PNG32:" + path])
        add(name + ".png", "TextureImporter", "TextureProcessor")
    for name, size in FONTS.items():
        with open(os.path.join(src, name + ".spritefont"), "w") as f:
            f.write(FONT_XML % size)
        add(name + ".spritefont", "FontDescriptionImporter", "FontDescriptionProcessor")
    for name, processor in [("Audio/Music/" + s, "SongProcessor") for s in SONGS] + \
                           [("Audio/SFX/" + s, "SoundEffectProcessor") for s in SOUNDS]:
        path = os.path.join(src, name + ".wav")
        os.makedirs(os.path.dirname(path), exist_ok=True)
        # the Vorbis encoder behind SongProcessor refuses mono 22 kHz, so every sound is 44.1 kHz stereo
        subprocess.check_call(["sox", "-n", "-r", "44100", "-c", "2", "-b", "16", path, "trim", "0", "0.5"])
        add(name + ".wav", "WavImporter", processor)

    with open(os.path.join(src, "Content.mgcb"), "w") as f:
        f.write("\n".join(lines) + "\n")
    env = dict(os.environ, DOTNET_ROLL_FORWARD="Major")
    subprocess.check_call([MGCB, "/@:Content.mgcb"], cwd=src, env=env)

    os.makedirs(os.path.join(OUT, "EffectLibrary"), exist_ok=True)
    for name in EFFECTS:
        with open(os.path.join(OUT, "EffectLibrary", name + ".xnb"), "wb") as f:
            f.write(effect_xnb(name))


if __name__ == "__main__":
    sys.exit(main())
