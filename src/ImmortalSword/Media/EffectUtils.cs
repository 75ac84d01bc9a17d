/*
 * Plays battle visual effects by fixed id, on the shared BattleSystem.EffectLayer or on a given
 * transform. Position, rotation and scale are computed from legion geometry such as cells, lines
 * and columns, or from two end points. Hit and death effects check Game.GraphicsConfig switches
 * first. Straight-line effects are aimed with LookRotation and stretched along local z by the
 * distance they span. PlaySuck drives a TweenEffect created on first use, and linker effects come
 * from a PrefabPool built in the static constructor.
 */
using SelmeTix.Tween;
using SelmeTix.Unity;
using UnityEngine;

namespace ImmortalSword.Media
{
    public static class EffectUtils
    {
        public const int LEVEL_HIGHT = 0;
        public const int LEVEL_LOW = 1;
        
        /// <summary>
        /// Read from BattleSystem on every access, so it follows whichever layer the battle
        /// currently has.
        /// </summary>
        private static Transform EffectLayer => Battle.BattleSystem.EffectLayer;

        private static int _effectLevel;

        /// <summary>
        /// Runs once before the class is first used. It creates an EffectLinker GameObject to serve
        /// as the pool's prefab, passes 16 to the pool, then moves the prefab under the pool's
        /// Root.
        /// </summary>
        static EffectUtils()
        {
            var linkerObj = new GameObject("EffectLinker");
            var prefab = linkerObj.AddComponent<EffectLinker>();
            LinkerPool = new PrefabPool<EffectLinker>("EffectLinkers", prefab, 16);
            prefab.transform.SetParent(LinkerPool.Root);
        }

        #region Effect Utils

        private static readonly uint[] PointHits = { 1004u, 1005u, 1006u };
        private static TweenEffect _tweenEffect;

        /// <summary>
        /// pos and dir are ref parameters, so the z reset writes to the caller's variable; PlayHit
        /// passes its own parameters, so its callers are unaffected.
        /// </summary>
        private static void RandomPlay(System.Collections.Generic.IReadOnlyList<uint> effects, ref Vector3 pos, ref Vector3 dir)
        {
            // The int form of Random.Range excludes the upper bound, so the three PointHits give
            // index 0, 1 or 2.
            var index = Random.Range(0, effects.Count);
            var id = effects[index];

            pos.z = 0;
            // Forward stays +z and the up axis follows dir, so the effect lies in the z = 0 plane
            // with its y axis turned toward dir.
            var rot = Quaternion.LookRotation(Vector3.forward, dir);
            Effect.PlayOnParent(id, EffectLayer, pos, rot);
        }

        public static void PlayHit(Vector3 pos, Vector3 dir)
        {
            if(Game.GraphicsConfig.HitEnable) RandomPlay(PointHits, ref pos, ref dir);
        }

        /// <summary>
        /// The shake flag is set even when the death effect itself is disabled; only the shake
        /// switch (HitShakeEnable, read by CameraShake) drops the shake.
        /// </summary>
        public static void PlayHitDead(Vector2 pos)
        {
            if (Game.GraphicsConfig.DeadEffectEnable)
            {
                var vertical = Quaternion.identity;
                // A random spin of 0 to 180 degrees about z.
                vertical *= Quaternion.Euler(0, 0, Random.Range(0, 180f));  // Vertical
            
                Effect.PlayOnParent(1008u, EffectLayer, pos, vertical);
            }
            
            Battle.BattleSystem.CameraShake.BisOnShake = true;
        }

        public static void PlaySmoke(Vector3 pos)
        {
            Effect.PlayOnParent(1106u, EffectLayer, pos);
        }

        public static uint PlayDarkCloud(Vector3 pos)
        {
            return Effect.PlayOnParent(1102u, EffectLayer, pos);
        }

        public static void PlayCoin(Vector3 pos)
        {
            Effect.PlayOnParent(1101u, EffectLayer, pos);
        }

        public static void PlayLineHit(int line)
        {
            // Placed at the legion's centre for that line, on the effect layer.
            var pos = Battle.BattleSystem.MonsterLegion.LineCenter(line);
            Effect.PlayOnParent(1003, EffectLayer, pos);
        }

        public static void PlayColumnHit(int ln, int col)
        {
            var pos = Battle.BattleSystem.MonsterLegion.ColumnCenter(ln, col);
            Effect.PlayOnParent(1002, EffectLayer, pos);
        }
        
        /// <summary>
        /// Both copies sit at the same cell, given size 1, with up as -z. Each is aimed along its
        /// own direction, giving two crossing strokes.
        /// </summary>
        public static void PlayXShapedLightHit(int ln, int col, Vector3 dir1, Vector3 dir2)
        {
            var pos = Battle.BattleSystem.MonsterLegion.CellPosition(ln, col, 1);
            var rot1 = Quaternion.LookRotation(dir1, Vector3.back);
            var rot2 = Quaternion.LookRotation(dir2, Vector3.back);
            Effect.PlayOnParent(1007, EffectLayer, pos, rot1);
            Effect.PlayOnParent(1007, EffectLayer, pos, rot2);
        }

        public static void PlayChainHit(Vector2 start, Vector2 end)
        {
            // The Vector2 difference becomes a Vector3 with z = 0 when passed to LookRotation.
            var direction = end - start;

            var forward = Quaternion.LookRotation(direction, Vector3.forward);
            var length = direction.magnitude;
            // The effect's z axis is stretched to the distance. For example, start (0,0) and end
            // (3,4) give length 5 and scale (1,1,5).
            var sca = new Vector3(1, 1, length);
            
            Effect.PlayOnParent(1001u, EffectLayer, start, forward, sca);
        }

        /// <summary>
        /// The world direction is turned into the parent's local space because the effect takes a
        /// local rotation under parent. The returned handle lets UpdateTreatLine reshape the same
        /// effect as dest moves.
        /// </summary>
        public static uint PlayTreatLine(Transform parent, Vector3 dest)
        {
            var dir = dest - parent.position;
            var forward = Quaternion.LookRotation(parent.InverseTransformDirection(dir), Vector3.back);
            return Effect.PlayOnParent(1211u, parent, Vector3.zero, forward, new Vector3(1, 1, dir.magnitude));
        }

        public static void UpdateTreatLine(uint id, Transform parent, Vector3 dest)
        {
            var dir = dest - parent.position;
            var forward = Quaternion.LookRotation(parent.InverseTransformDirection(dir), Vector3.back);
            // Repeats PlayTreatLine's aim and length but updates the existing effect through
            // Effect.UpdateDimension instead of playing a new one.
            Effect.UpdateDimension(id, parent, Vector3.zero, forward, new Vector3(1, 1, dir.magnitude));
        }

        public static void PlaySuck(Transform parent, Vector3 start)
        {
            // Created once with EffectLayer as parent, EaseOut and local mode; later calls reuse
            // this instance.
            _tweenEffect ??= new TweenEffect(Battle.BattleSystem.EffectLayer, Curve.EaseOut, true);

            var end = Vector3.zero;
            const uint suckEffect = 1208;
            // Emit reparents the carrier to parent, so in local mode the effect flies from start,
            // in parent space, to the parent's origin over 0.8 seconds.
            _tweenEffect.Emit(suckEffect, parent, start, end, 0.8f);
        }

        public static uint PlayBuffDevour(Transform parent)
        {
            // Turning world +z into the parent's space keeps the effect's forward on world +z
            // whatever the parent's rotation.
            var forward = Quaternion.LookRotation(parent.InverseTransformDirection(Vector3.forward));
            return Effect.PlayOnParent(1205u, parent, Vector3.zero, forward);
        }

        public static uint PlayFireReviveLight(Transform parent)
        {
            var forward = Quaternion.LookRotation(parent.InverseTransformDirection(Vector3.forward));
            // Same world-facing rotation as PlayBuffDevour, offset one unit along the parent's
            // local z.
            var pos = new Vector3(0, 0, 1);
            return Effect.PlayOnParent(1202u, parent, pos, forward);
        }
        

        public static void PlaySecKill()
        {
            var pos = new Vector2(0, 1.5f);
            Effect.PlayOnParent(1210u, EffectLayer, pos);
        }
        #endregion

        public static void PlayDevourEffect(Transform parent)
        {
            Effect.PlayOnParent(1204u, parent);
        }
        
        public static void PlayHealEffect(Transform parent, int size)
        {
            var pos = Vector3.zero;
            var rot = Quaternion.identity;
            // Uniform scale from size, e.g. size 2 gives (2,2,2).
            var sca = new Vector3(size, size, size);
            Effect.PlayOnParent(1212u, parent, pos, rot, sca);
        }
        
        public static void PlayReviveEffect(Transform parent)
        {
            Effect.PlayOnParent(1203u, parent);
        }

        public static void PlaySummonEffect(Transform parent)
        {
            Effect.PlayOnParent(1201u, parent);
        }
        
        public static void PlayMoveEffect(Transform parent, int size)
        {
            var pos = Vector3.zero;
            var rot = Quaternion.identity;
            var sca = new Vector3(size, size, size);
            Effect.PlayOnParent(1207u, parent, pos, rot, sca);
        }
        
        public static uint PlayOnEffectLayer(uint id, Vector3 pos)
        {
            // An id of 0 plays nothing and returns 0.
            return id == 0u ? 0u : Effect.PlayOnParent(id, EffectLayer, pos);
        }
        
        #region Linker

        private static readonly PrefabPool<EffectLinker> LinkerPool;
        
        public static EffectLinker PlayLinker(uint id, Transform src, Transform dest)
        {
            // The pooled linker is fetched with src and then wired to the effect id and both
            // transforms.
            var linker = LinkerPool.Get(src);
            linker.Initial(id, src, dest);
            return linker;
        }
        
        public static void StopLinker(EffectLinker linker)
        {
            // The linker goes back to the pool first, then Release is called on it.
            LinkerPool.Recycle(linker);
            linker.Release();
        }

        #endregion
    }
}
