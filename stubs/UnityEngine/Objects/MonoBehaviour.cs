// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
    }
}
