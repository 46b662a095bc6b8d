/*
 * Checks the pools' reuse rules: a released object is what the next Get returns, ListPool empties
 * a list on release, GenericPool calls OnRelease on an IReleaseReceiver, a second release of the
 * same object throws, and releases beyond maxSize go to the destroy callback.
 */
using System;
using System.Collections.Generic;
using Nostalgia.Pool;
using Xunit;

namespace Nostalgia.Tests.Runtime
{
    public class PoolTests
    {
        private class Receiver : IReleaseReceiver
        {
            public int released;
            public void OnRelease() { released++; }
        }

        [Fact]
        public void PoolsHandBackReleasedObjectsClearedAndTellTheReceiver()
        {
            var pool = new ObjectPool<object>(() => new object());
            var first = pool.Get();
            pool.Release(first);
            Assert.Same(first, pool.Get());
            // CountAll stays 1 because the second Get reused the released object rather than
            // calling the factory again.
            Assert.Equal(1, pool.CountAll);

            var list = ListPool<int>.Get();
            list.Add(1);
            ListPool<int>.Release(list);
            Assert.Same(list, ListPool<int>.Get());
            Assert.Empty(list);

            var receiver = GenericPool<Receiver>.Get();
            GenericPool<Receiver>.Release(receiver);
            Assert.Equal(1, receiver.released);
            Assert.Same(receiver, GenericPool<Receiver>.Get());
        }

        [Fact]
        public void PoolRefusesDoubleReleaseAndDestroysWhatIsReleasedPastMaxSize()
        {
            var pool = new ObjectPool<List<int>>(() => new List<int>());
            var item = pool.Get();
            pool.Release(item);
            Assert.Throws<InvalidOperationException>(() => pool.Release(item));

            var destroyed = 0;
            var small = new ObjectPool<object>(() => new object(), actionOnDestroy: o => destroyed++, maxSize: 2);
            var items = new[] { small.Get(), small.Get(), small.Get() };
            foreach (var o in items)
                small.Release(o);
            // With maxSize 2 the first two releases are pooled and the third is destroyed, so
            // CountAll falls from 3 to 2 and none is active.
            Assert.Equal(1, destroyed);
            Assert.Equal(2, small.CountAll);
            Assert.Equal(0, small.CountActive);
        }
    }
}
