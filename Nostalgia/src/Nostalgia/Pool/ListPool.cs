using System.Collections.Generic;

namespace Nostalgia.Pool
{
    /// <summary>Pooling for List</summary>
    public class ListPool<T> : CollectionPool<List<T>, T>
    {
    }
}
