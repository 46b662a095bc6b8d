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
            Assert.Equal(1, pool.CountAll);

            var list = ListPool<int>.Get();
            list.Add(1);
            ListPool<int>.Release(list);
            Assert.Same(list, ListPool<int>.Get());
            Assert.Empty(list);

            using (HashSetPool<int>.Get(out var set))
                set.Add(2);
            Assert.Empty(HashSetPool<int>.Get());
            var dictionary = DictionaryPool<int, int>.Get();
            dictionary[1] = 1;
            DictionaryPool<int, int>.Release(dictionary);
            Assert.Empty(DictionaryPool<int, int>.Get());

            var receiver = GenericPool<Receiver>.Get();
            GenericPool<Receiver>.Release(receiver);
            Assert.Equal(1, receiver.released);
            Assert.Same(receiver, GenericPool<Receiver>.Get());
        }

        [Fact]
        public void PoolRefusesDoubleReleaseMissingCreateFunctionAndNonPositiveMaxSize()
        {
            var pool = new ObjectPool<List<int>>(() => new List<int>());
            var item = pool.Get();
            pool.Release(item);
            Assert.Throws<InvalidOperationException>(() => pool.Release(item));
            Assert.Throws<ArgumentNullException>(() => new ObjectPool<object>(null));
            Assert.Throws<ArgumentException>(() => new ObjectPool<object>(() => new object(), maxSize: 0));
        }
    }
}
