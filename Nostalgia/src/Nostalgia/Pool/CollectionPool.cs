/*
 * Gives each closed collection type one shared static ObjectPool. Collections are made with their
 * parameterless constructor and cleared on release, so a returned collection comes back empty. The
 * Get(out) overload returns a handle that releases the collection when disposed.
 */
using System.Collections.Generic;

namespace Nostalgia.Pool
{
    /// <summary>Pooling for collection</summary>
    public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        /// <summary>
        /// Static fields are per closed generic type, so each TCollection/TItem pair gets its own
        /// pool.
        /// </summary>
        internal static readonly ObjectPool<TCollection> sharedPool = new ObjectPool<TCollection>(
            createFunc: () => new TCollection(), actionOnRelease: l => l.Clear());

        public static TCollection Get()
        {
            return sharedPool.Get();
        }

        public static PooledObject<TCollection> Get(out TCollection value)
        {
            return sharedPool.Get(out value);
        }

        public static void Release(TCollection toRelease)
        {
            sharedPool.Release(toRelease);
        }
    }
}
