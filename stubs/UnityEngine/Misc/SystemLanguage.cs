// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22,
        Unknown = 42,
    }
}
