using System;
using System.Collections.Generic;
using Localization;
using Debug = UnityEngine.Debug;

namespace Nostalgia.Pool
{
    /// Managed pool container. It instantiates, destroys and rents pooled objects.
    /// You can specify the element count to be pooled by capacity.
    public class ObjectPool<T> : IDisposable, IObjectPool<T> where T : class
    {
        /// <summary>
        /// Idle items sit in a stack, so Get hands back the most recently released element first.
        /// </summary>
        internal readonly Stack<T> idleItems;
        private readonly Func<T> m_CreateFunc;
        private readonly Action<T> m_ActionOnGet;
        private readonly Action<T> m_ActionOnRelease;
        private readonly Action<T> m_ActionOnDestroy;
        private readonly int m_MaxSize;
        internal bool collectionCheck;

        /// The number of instances that were created.
        /// This counts instances managed by the pool and instances still held by user code. Instances destroyed outside of the pool are not counted.
        public int CountAll { get; private set; }

        /// The number of instances that are active.
        /// This counts instances that have been allocated via "Get" and are still valid (not released to the pool).
        public int CountActive { get { return CountAll - CountInactive; } }

        /// The number of instances that are inactive.
        /// This counts instances that are currently in the pool and available to be retrieved.
        public int CountInactive { get { return idleItems.Count; } }

        /// Constructor.
        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            if (createFunc == null)
                throw new ArgumentNullException(StringTable.GetString95());

            // maxSize limits only the idle stack, not the number of elements created in total.
            if (maxSize <= 0)
                throw new ArgumentException(StringTable.GetString96(), StringTable.GetString97());

            idleItems = new Stack<T>(defaultCapacity);
            m_CreateFunc = createFunc;
            m_MaxSize = maxSize;
            m_ActionOnGet = actionOnGet;
            m_ActionOnRelease = actionOnRelease;
            m_ActionOnDestroy = actionOnDestroy;
            this.collectionCheck = collectionCheck;
        }

        /// Get an unused object from the pool.
        public T Get()
        {
            T element;
            // Only newly created elements raise CountAll; reused ones are already counted.
            if (idleItems.Count == 0)
            {
                element = m_CreateFunc();
                CountAll++;
            }
            else
            {
                element = idleItems.Pop();
            }

            // The get callback runs for both new and reused elements.
            m_ActionOnGet?.Invoke(element);
            return element;
        }

        /// Get an unused object from the pool.
        public PooledObject<T> Get(out T v)
        {
            // v receives the same element that the returned PooledObject wraps with this pool.
            return new PooledObject<T>(v = Get(), this);
        }

        public void Release(T element)
        {
            // The double-release check scans the whole idle stack. It is skipped when the stack is
            // empty or collectionCheck is off.
            if (collectionCheck && idleItems.Count > 0 && idleItems.Contains(element))
                throw new InvalidOperationException(StringTable.GetString98());
            // The release callback runs even when the element is then destroyed because the pool
            // is full.
            m_ActionOnRelease?.Invoke(element);

            // With maxSize 3 and 3 idle items, a fourth release destroys the element and lowers
            // CountAll instead of pooling it.
            if (CountInactive < m_MaxSize)
            {
                idleItems.Push(element);
                return;
            }

            CountAll--;
            m_ActionOnDestroy?.Invoke(element);
        }

        public void Clear()
        {
            // Only idle items are passed to the destroy callback; rented elements stay with their
            // holders.
            if (m_ActionOnDestroy != null)
            {
                foreach (var item in idleItems)
                    m_ActionOnDestroy(item);
            }
            idleItems.Clear();
            CountAll = 0;
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
