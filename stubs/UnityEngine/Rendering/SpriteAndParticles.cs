// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
