using System.Collections.Generic;

namespace Nostalgia.Pool
{
    /// <summary>Pooling for Dictionary</summary>
    public class DictionaryPool<TKey, TValue>
        : CollectionPool<Dictionary<TKey, TValue>, KeyValuePair<TKey, TValue>>
    {
    }
}
