// Stand-in for the ProjectMercury particle engine (ParticleEffect, Renderer and
// Renderers.SpriteBatchRenderer). Effects load from their .xnb files through ParticleEffectReader,
// but no particles are simulated or drawn.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury
{
    public class ParticleEffect
    {
        public string Name;

        public void LoadContent(ContentManager content) { }
        public void Initialise() { }
        public void Trigger(Vector2 position) { }
        public void Update(float deltaSeconds) { }
    }

    /// <summary>
    /// Reads the effect's name, the whole payload of its .xnb file.
    /// </summary>
    public class ParticleEffectReader : ContentTypeReader<ParticleEffect>
    {
        protected override ParticleEffect Read(ContentReader input, ParticleEffect existingInstance)
        {
            ParticleEffect effect = existingInstance ?? new ParticleEffect();
            effect.Name = input.ReadString();
            return effect;
        }
    }

    public abstract class Renderer
    {
        public IGraphicsDeviceService GraphicsDeviceService { get; set; }

        public virtual void LoadContent(ContentManager content) { }
        public virtual void RenderEffect(ParticleEffect effect) { }
    }
}

namespace ProjectMercury.Renderers
{
    public class SpriteBatchRenderer : Renderer { }
}
