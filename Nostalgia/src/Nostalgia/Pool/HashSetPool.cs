using System.Collections.Generic;

namespace Nostalgia.Pool
{
    /// <summary>Pooling for HashSet</summary>
    public class HashSetPool<T> : CollectionPool<HashSet<T>, T>
    {}
}
