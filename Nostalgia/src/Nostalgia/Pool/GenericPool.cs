namespace Nostalgia.Pool
{
    /// <summary>Pooling for any class type. Some methods are called from T if it implements a receiver interface</summary>
    public class GenericPool<T> where T : class, new()
    {
        /// <summary>
        /// Pooled types can reset their own state by implementing IReleaseReceiver. Other types go
        /// back into the pool unchanged.
        /// </summary>
        private static void OnRelease(T v)
        {
            (v as IReleaseReceiver)?.OnRelease();
        }

        internal static readonly ObjectPool<T> sharedPool = new ObjectPool<T>(
            createFunc: () => new T(), actionOnRelease: OnRelease);

        public static T Get()
        {
            return sharedPool.Get();
        }

        public static PooledObject<T> Get(out T value)
        {
            return sharedPool.Get(out value);
        }

        public static void Release(T toRelease)
        {
            sharedPool.Release(toRelease);
        }
    }
}
