/*
 * Exercises the SelmeTix pools: PrefabPool hands out instances, either placed in the world or
 * under a parent, and takes them back up to its capacity, while ComponentPool adds and removes
 * components on one object. Instances a pool does not keep are destroyed. Unity applies a destroy
 * only after a frame, so those tests step Host.Frame before checking.
 */
using System;
using SelmeTix.Algorithm;
using SelmeTix.Unity;
using UnityEngine;
using Xunit;

namespace Tests.SelmeTix
{
    public class PoolTests : World
    {
        private class Marker : MonoBehaviour
        {
        }

        [Fact]
        public void PrefabPoolPlacesParksAndRefusesARepeatedRecycle()
        {
            var prefab = Host.NewPrefab("Coin").AddComponent<Marker>();
            // The last argument is the capacity, four here.
            var pool = new PrefabPool<Marker>("CoinPool", prefab, 4);
            var parent = new GameObject("Parent").transform;
            parent.position = new Vector3(10, 0, 0);

            var posed = pool.Get(new Vector3(1, 2, 0), Quaternion.Euler(0, 0, 90));
            // A parent at x = 10 plus a local y of 1 gives the world position (10, 1, 0).
            var child = pool.Get(parent, new Vector3(0, 1, 0));

            Assert.Null(posed.transform.parent);
            Assert.Equal(new Vector3(1, 2, 0), posed.transform.position);
            Assert.Equal(90, posed.transform.eulerAngles.z, 3);
            Assert.Equal(parent, child.transform.parent);
            Assert.Equal(new Vector3(10, 1, 0), child.transform.position);

            Assert.True(pool.Recycle(posed));
            Assert.True(pool.IsRecycled(posed));
            Assert.False(posed.gameObject.activeInHierarchy);
            // Recycling an instance that is already parked throws instead of storing it twice.
            var ex = Assert.Throws<Exception>(() => pool.Recycle(posed));
            Assert.Equal("Repeated recycle", ex.Message);

            // The parked instance is the next one handed out.
            Assert.Same(posed, pool.Get());
        }

        [Fact]
        public void FullPoolDestroysWhatItDoesNotKeep()
        {
            var prefab = Host.NewPrefab("Coin").AddComponent<Marker>();
            // A capacity of one keeps a and leaves no room for b, so recycling b returns false and
            // b is destroyed.
            var pool = new PrefabPool<Marker>("CoinPool", prefab, 1);
            var a = pool.Get();
            var b = pool.Get();

            Assert.True(pool.Recycle(a));
            Assert.False(pool.Recycle(b));
            Host.Frame();

            // Unity's overloaded equality reports a destroyed object as null.
            Assert.True(b == null);
            Assert.False(a == null);
        }

        [Fact]
        public void PreheatFillsAndClearDestroysIdleInstances()
        {
            var go = new GameObject("Holder");
            var pool = new ComponentPool<Marker>(go, 2);
            // Preheat stops at the capacity of two even though five are asked for.
            pool.Preheat(5);
            Assert.Equal(2, go.GetComponents<Marker>().Length);

            pool.Clear();
            Host.Frame();

            Assert.Empty(go.GetComponents<Marker>());
        }
    }
}
