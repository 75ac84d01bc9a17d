/*
 * Flies pooled effects along straight paths. Each Entity owns a "Carrier" GameObject, plays an
 * effect on it and moves it from start to end with a one-dimensional tween shaped by a curve, in
 * world or parent-local coordinates. When the tween ends, the entity stops emission, moves the
 * carrier's first child to the carrier's parent and recycles itself into the TweenCache, which
 * raises OnCompleteOne with the end point. TweenEffect forwards to that cache. Changes to parent
 * and curve apply only to entities created afterwards, since each entity captures them at
 * construction.
 */
using System;
using SelmeTix.Algorithm;
using SelmeTix.Tween;
using UnityEngine;

namespace ImmortalSword.Media
{
    public class TweenEffect
    {
        private readonly TweenCache _cache;

        /// <summary>
        /// Subscriptions go straight to the cache's event, which fires with each entity's end point
        /// when it is recycled.
        /// </summary>
        public event Action<Vector3> OnCompleteOne
        {
            add => _cache.OnCompleteOne += value;
            remove => _cache.OnCompleteOne -= value;
        }

        public TweenEffect(Transform parent, Func<float, float> curve, bool isLocal)
        {
            _cache = new TweenCache(parent, curve, isLocal);
        }

        public void SetParent(Transform parent)
        {
            _cache.SetParent(parent);
        }

        public void SetCurve(Func<float, float> curve)
        {
            _cache.SetCurve(curve);
        }

        /// <summary>
        /// Without a parent argument the carrier keeps whatever parent it last had, which for a
        /// reused entity may be one set by the other overload.
        /// </summary>
        public void Emit(uint id, Vector3 start, Vector3 end, float duration)
        {
            _cache.Get().Emit(id, start, end, duration);
        }

        public void Emit(uint id, Transform parent, Vector3 start, Vector3 end, float duration)
        {
            var e = _cache.Get();
            // Reparenting with worldPositionStays false means that in local mode start and end are
            // read in the new parent's space.
            e.SetParent(parent);
            e.Emit(id, start, end, duration);
        }

        public void Clear()
        {
            _cache.Clear();
        }
        
        class Entity
        {
            private readonly TweenCache _cache;
            private readonly ITweenPlayer _player;
            private readonly Transform _carrier;
            private readonly bool _isLocal;
            
            private Vector3 _start;
            private Vector3 _end;
            private uint _effectId;
            public Vector3 StartPoint => _start;
            public Vector3 EndPoint => _end;

            public Entity(Transform parent, TweenCache cache, Func<float, float> curve, bool local)
            {
                _cache = cache;
                _isLocal = local;
                // Local mode writes localPosition, so start and end are in the parent's space;
                // otherwise they are world positions.
                if (local)
                {
                    _player = SimpleTween.OneDimension(UpdateLocalPosition, curve, 0);
                }
                else
                {
                    _player = SimpleTween.OneDimension(UpdatePosition, curve, 0);
                }
                // OnComplete is chained after the tween, and the chained player replaces the field
                // so that Play runs both.
                _player = _player.Then(OnComplete);
                
                var carrierObj = new GameObject("Carrier");
                _carrier = carrierObj.transform;
                
                _carrier.SetParent(parent, false);
            }

            public void SetParent(Transform parent)
            {
                _carrier.SetParent(parent, false);
            }

            private void UpdatePosition(float t)
            {
                // LerpUnclamped lets curve values outside 0..1 overshoot; t = 1.1 lands 10% of the
                // path beyond end.
                _carrier.position = Vector3.LerpUnclamped(_start, _end, t);
            }

            private void UpdateLocalPosition(float t)
            {
                _carrier.localPosition = Vector3.LerpUnclamped(_start, _end, t);
            }

            public void Emit(uint id, Vector3 start, Vector3 end, float duration)
            {
                _start = start;
                _end = end;
                // The carrier's z axis faces from start to end, with up as -z.
                var rot = Quaternion.LookRotation(_end - _start, Vector3.back);
                if (_isLocal)
                    _carrier.localRotation = rot;
                else
                    _carrier.rotation = rot;
                // The effect is parented to the carrier so it moves with it; its handle is kept
                // for StopEmit on completion.
                _effectId = Effect.PlayOnParent(id, _carrier);
                
                _player.Play(false, duration);
            }

            private void OnComplete()
            {
                Effect.StopEmit(_effectId);
                _effectId = 0u;
                
                // true keeps the child's world pose, so it stays where the flight ended while the
                // carrier returns to the pool.
                if (_carrier.childCount > 0)
                {
                    _carrier.GetChild(0).SetParent(_carrier.parent, true);
                }
                _cache.Recycle(this);
            }

            public void Release()
            {
                // Called from the cache's DestroyInstance; destroys the carrier along with
                // anything still under it.
                UnityEngine.Object.Destroy(_carrier.gameObject);
            }
        }

        class TweenCache : Pool<Entity>
        {
            private readonly bool _local;
            private Transform _parent;
            private Func<float, float> _curve;

            public event Action<Vector3> OnCompleteOne;
            
            public TweenCache(Transform parent, Func<float, float> curve, bool local)
            {
                _parent = parent;
                _curve = curve;
                _local = local;
            }

            public void SetParent(Transform parent)
            {
                _parent = parent;
            }

            public void SetCurve(Func<float, float> curve)
            {
                _curve = curve;
            }
            
            protected override Entity CreateInstance()
            {
                return new Entity(_parent, this, _curve, _local);
            }
            
            protected override void DestroyInstance(Entity inst)
            {
                inst.Release();
            }

            public override bool Recycle(Entity entity)
            {
                // The base recycle runs first, and the event then fires with the end point
                // whatever the base result.
                var ret = base.Recycle(entity);
                OnCompleteOne?.Invoke(entity.EndPoint);
                return ret;
            }
        }
    }
}
