// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    // Only named by the editor stand-in's serialized property types.
    [Serializable]
    public struct Vector3Int
    {
        public int x;
        public int y;
        public int z;
    }
}
