using System;

namespace Nostalgia.Pool
{
    /// PooledObject for using statement.
    /// This struct release an object to the associated pool when disposed.
    public struct PooledObject<T> : IDisposable where T : class
    {
        private readonly T m_ToReturn;
        private readonly IObjectPool<T> m_Pool;

        internal PooledObject(T value, IObjectPool<T> pool)
        {
            m_ToReturn = value;
            m_Pool = pool;
        }

        /// <summary>
        /// This is an explicit implementation, so it is reached through a using block or an
        /// IDisposable cast. Each call releases the same value again.
        /// </summary>
        void IDisposable.Dispose()
        {
            m_Pool.Release(m_ToReturn);
        }
    }
}
