// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public sealed class PhysicsMaterial2D : Object
    {
    }
}
