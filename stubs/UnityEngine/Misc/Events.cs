// Stand-in for Unity (UnityEngine.Events), written from this project's calls. Not Unity's code.
namespace UnityEngine.Events
{
    // The project only imports this namespace; a callback type keeps it present.
    public delegate void UnityAction();
}
