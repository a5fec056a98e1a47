// Stand-in for the bloom post-process component (BloomComponent and BloomSettings). Its shaders
// cannot be compiled here, so the scene is drawn straight to the back buffer without bloom.
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    public class BloomSettings
    {
        public static BloomSettings[] PresetSettings = { new BloomSettings() };
    }

    public class BloomComponent : DrawableGameComponent
    {
        public BloomSettings Settings { get; set; }

        public BloomComponent(Game game) : base(game) { }

        /// <summary>
        /// The real component would redirect drawing to its own render target here.
        /// </summary>
        public void BeginDraw() { }
    }
}
