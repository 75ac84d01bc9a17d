/*
 * Effect prefabs are loaded once per id and cached, instantiated under a hidden inactive root, and
 * handed out from per-id stacks of idle instances. Playing an effect pops or instantiates an
 * instance, files it under a fresh nonzero entity number, and places it at the given local
 * transform under a parent. Stopping removes the number and sends the instance back under the
 * root, at once or after a timer. Recycle and Spawn both pass over instances that Unity has
 * already destroyed.
 */
using System.Collections.Generic;
using ImmortalSword.Asset;
using ImmortalSword.Data;
using SelmeTix.Time;
using UnityEngine;

namespace ImmortalSword.Media
{
    /// <summary>
    /// Plays effects by id: the prefab path comes from Repository.Effect, instances are pooled per
    /// id, and each play returns an entity id (0 = nothing played) for UpdateDimension and the
    /// Stop calls. Instances no one stops stay until StopAll or until their parent is destroyed.
    /// </summary>
    public static class Effect
    {
        // Seconds a stopped emitter keeps its particles before it goes back to the pool.
        private const float EmitLinger = 1f;

        /// <summary>
        /// Pairs an instance with its effect id, so Recycle knows which idle stack it goes back to.
        /// </summary>
        private struct Instance
        {
            public uint Id;
            public GameObject Obj;
        }

        private static readonly Dictionary<uint, GameObject> Prefabs = new Dictionary<uint, GameObject>();
        private static readonly Dictionary<uint, Stack<GameObject>> Idle = new Dictionary<uint, Stack<GameObject>>();
        /// <summary>
        /// Keyed by entity number rather than effect id, so several instances of one effect can
        /// play at once.
        /// </summary>
        private static readonly Dictionary<uint, Instance> Playing = new Dictionary<uint, Instance>();
        private static Transform _root;
        /// <summary>
        /// The last entity number handed out; past uint.MaxValue it wraps to 0, which the loop in
        /// PlayOnParent skips.
        /// </summary>
        private static uint _nextEntity;

        private static Transform Root
        {
            get
            {
                if (!_root)
                {
                    var go = new GameObject("Effects");
                    // The root stays inactive, so instances parked under it are hidden while their
                    // own active flag is left alone; moving one under an active parent shows it.
                    go.SetActive(false);
                    _root = go.transform;
                    // A new root means the old one was destroyed with every instance parked under
                    // it, so the idle stacks hold only dead objects and are dropped.
                    Idle.Clear();
                }
                return _root;
            }
        }

        public static uint PlayOnParent(uint id, Transform parent)
        {
            return PlayOnParent(id, parent, Vector3.zero, Quaternion.identity, Vector3.one);
        }

        public static uint PlayOnParent(uint id, Transform parent, float sizeScale)
        {
            return PlayOnParent(id, parent, Vector3.zero, Quaternion.identity, Vector3.one * sizeScale);
        }

        public static uint PlayOnParent(uint id, Transform parent, Vector3 localPos)
        {
            return PlayOnParent(id, parent, localPos, Quaternion.identity, Vector3.one);
        }

        public static uint PlayOnParent(uint id, Transform parent, Vector3 localPos, Quaternion localRot)
        {
            return PlayOnParent(id, parent, localPos, localRot, Vector3.one);
        }

        public static uint PlayOnParent(uint id, Transform parent, Vector3 localPos, Quaternion localRot, Vector3 localScale)
        {
            var obj = Spawn(id);
            if (obj == null)
            {
                // Playing never holds 0, so Stop(0), StopEmit(0) and UpdateDimension(0, ...) find
                // nothing.
                return 0;
            }

            // Advances to the next free nonzero number, skipping 0 and numbers still playing; with
            // 1 still playing, a counter at uint.MaxValue goes to 0, then 1, and stops at 2.
            do
            {
                _nextEntity++;
            } while (_nextEntity == 0 || Playing.ContainsKey(_nextEntity));

            Playing[_nextEntity] = new Instance { Id = id, Obj = obj };
            Place(obj.transform, parent, localPos, localRot, localScale);
            return _nextEntity;
        }

        public static void UpdateDimension(uint entity, Transform parent, Vector3 localPos, Quaternion localRot, Vector3 localScale)
        {
            // The Obj check passes over an instance destroyed with its parent; its entry stays in
            // Playing until it is stopped.
            if (Playing.TryGetValue(entity, out var inst) && inst.Obj)
            {
                Place(inst.Obj.transform, parent, localPos, localRot, localScale);
            }
        }

        public static void Stop(uint entity)
        {
            if (Playing.Remove(entity, out var inst))
            {
                Recycle(inst);
            }
        }

        /// <summary>
        /// The instance stays where it is, so emitted particles can finish, and is pooled later.
        /// </summary>
        public static void StopEmit(uint entity)
        {
            if (Playing.Remove(entity, out var inst))
            {
                // The entry goes now, so the number is free at once and a second stop finds
                // nothing; the timer runs on scaled time, so a zero time scale holds the instance
                // back.
                Timer.SetTimeout(EmitLinger, () => Recycle(inst));
            }
        }

        public static void StopAll()
        {
            // Instances already passed to StopEmit are no longer in Playing; they go back to the
            // pool only when their own timer fires.
            foreach (var inst in Playing.Values)
            {
                Recycle(inst);
            }
            // Cleared after the loop, because removing entries during the foreach would break its
            // enumeration.
            Playing.Clear();
        }

        public static void Preheat(uint id, int count)
        {
            var prefab = GetPrefab(id);
            // A missing prefab makes the loop run zero times; each new instance goes straight onto
            // the idle stack, so the next Spawn of that id pops it.
            for (var i = 0; prefab != null && i < count; i++)
            {
                Recycle(new Instance { Id = id, Obj = Object.Instantiate(prefab, Root, false) });
            }
        }

        private static GameObject GetPrefab(uint id)
        {
            // A missing prefab is remembered as null; a destroyed one is loaded again.
            if (!Prefabs.TryGetValue(id, out var prefab) || (!ReferenceEquals(prefab, null) && !prefab))
            {
                var path = Repository.Effect.Get(id);
                prefab = string.IsNullOrEmpty(path) ? null : Loader.LoadEffect(path, null).Value;
                if (prefab == null)
                {
                    Debug.LogWarning($"Effect {id} has no prefab");
                }
                Prefabs[id] = prefab;
            }
            return prefab;
        }

        private static GameObject Spawn(uint id)
        {
            // Instances destroyed with an earlier parent are dropped from the pool.
            if (Idle.TryGetValue(id, out var idle))
            {
                while (idle.Count > 0)
                {
                    var obj = idle.Pop();
                    // Destroyed objects test false, so they are popped and discarded until a live
                    // one turns up or the stack runs out.
                    if (obj)
                    {
                        return obj;
                    }
                }
            }

            var prefab = GetPrefab(id);
            // A new instance starts under the inactive root and stays there until Place reparents
            // it.
            return prefab != null ? Object.Instantiate(prefab, Root, false) : null;
        }

        private static void Place(Transform trans, Transform parent, Vector3 localPos, Quaternion localRot, Vector3 localScale)
        {
            // With false, the values set next are local to the new parent and the old world
            // position is not kept.
            trans.SetParent(parent, false);
            trans.localPosition = localPos;
            trans.localRotation = localRot;
            trans.localScale = localScale;
        }

        private static void Recycle(Instance inst)
        {
            // Passes over instances that were destroyed, for example along with a parent they were
            // placed under.
            if (!inst.Obj)
            {
                return;
            }

            // Back under the inactive root, which hides the instance and takes it out from under
            // any parent that could later be destroyed.
            inst.Obj.transform.SetParent(Root, false);
            if (!Idle.TryGetValue(inst.Id, out var idle))
            {
                Idle[inst.Id] = idle = new Stack<GameObject>();
            }
            idle.Push(inst.Obj);
        }
    }
}
