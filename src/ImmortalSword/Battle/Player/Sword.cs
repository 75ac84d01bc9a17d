/*
 * Drives one flying sword through a small state machine: idle or ready near its owner, emitted
 * along a tweened curve, moved by 2D physics and bounced off what it hits, then steered home when
 * recycled. Emit and Reflect cast a circle ahead to find the next contact and tween the body there
 * kinematically along a cubic Bezier. When that tween completes, the body switches to a dynamic
 * Rigidbody2D. Collisions report monster hits to FightingRule and call Immortal.RecycleSword on
 * the recycle layer. FixedUpdate corrects physics drift in EmitPhysic and runs homing or resting
 * whenever not emitted; a BuffList holds its buffs.
 */
using UnityEngine;
using ImmortalSword.Media;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Battle.Buff;
using SelmeTix.Tween;
using System;
using SelmeTix.Unity;
using ImmortalSword.XLua;
using ImmortalSword.Asset;
using ImmortalSword.Battle.Config;

namespace ImmortalSword.Battle.Player
{
    public class Sword : MonoBehaviour, IBuffTarget
    {
        [SerializeField] Transform modelTrans;
        [SerializeField] TrailRenderer trail1;
        [SerializeField] TrailRenderer trail2;
        /// <summary>
        /// True from a recycle pose request until the sword gets within 0.1 of its recycle
        /// position.
        /// </summary>
        public bool Recycling => _recycling;

        SwordConfig _config;

        Transform _trans;
        Rigidbody2D _rigid;
        Animator _anim;
        Immortal _immortal;
        BuffList _buffs;
        Quaternion _modelOriginRotation;

        /// <summary>
        /// _dir is the intended heading and _speed its speed; physics drift is corrected toward
        /// them each fixed step.
        /// </summary>
        Vector3 _dir;
        float _speed;

        /// <summary>
        /// Holds the Immortal's round at the last emit; CanEmit compares against it.
        /// </summary>
        int _emitRound;
        int _basicDamage;
        int _additionDamage;

        bool _recycling;
        /// <summary>
        /// Home target in the parent's local space, used both while homing and while resting.
        /// </summary>
        Vector3 _recyclePosition;
        Quaternion _recycleRotation;

        SwordState _state;
        Action<Sword> _recycleCompleteAct;

        /// <summary>
        /// The cubic Bezier sampled by the move tween, with four control points: start, sideways
        /// offset, a point along the chord, and end.
        /// </summary>
        Vector3 _moveFrom;
        Vector3 _moveDest;
        Vector3 _moveOffset;
        Vector3 _moveRevise;
        Vector3 _emitScale;
        ITweenPlayer _tweenMove;
        ITweenPlayer _tweenScale;
        ITweenPlayer _tweenTrailTime;
        /// <summary>
        /// Last circle-cast hit from Reflect; UpdateEmitPhysic reuses its normal when the body
        /// stops.
        /// </summary>
        RaycastHit2D _reflectForecast;

        void Awake()
        {
            _trans = transform;
            _anim = modelTrans.GetComponent<Animator>();
            _rigid = GetComponent<Rigidbody2D>();
            // Starts kinematic so nothing moves by physics until an emit tween finishes.
            _rigid.isKinematic = true;
            _immortal = BattleSystem.Immortal;
            _buffs = new BuffList(this);
            // A trail time of 0 keeps the trails empty until an emit sets trailTime.
            trail1.time = 0f;
            trail2.time = 0f;
            _state = SwordState.Idle;
            _config = BattleSystem.Args.sword;
            _emitScale = Vector3.one * _config.emitScale;
            GetComponent<CircleCollider2D>().radius = _config.radius;
            _modelOriginRotation = modelTrans.localRotation;

            // The move tween starts with duration 0; TweenMove passes the real duration on each
            // Play.
            _tweenMove = SimpleTween.ThreeDimension(UpdateTweenMove, TweenMoveCurve, 0f, false)
                .Then(OnTweenMoveComplete);

            _tweenScale = SimpleTween.EaseOut(UpdateTweenScale, _config.scaleDuration, false);

            // Fades the trails out over 0.5 seconds after a recycle, then disables them.
            _tweenTrailTime = SimpleTween.EaseOut(UpdateTrailTime, 0.5f, false)
                .Then(OnTrailTimeTweenComplete);
        }

        public int Index { get; set; }
        public int SwordId { get; set; }
        public int BasicDamage => _basicDamage;
        public int Damage => _basicDamage + _additionDamage;
        public bool IsCopy { get; private set; }
        public bool IsSeparation { get; private set; }

        /// <summary>
        /// True for states at or after EmitTween in the enum, so the order of SwordState values
        /// matters.
        /// </summary>
        public bool Emitted => (int)_state >= (int)SwordState.EmitTween;
        public int EmitRound => _emitRound;
        public Vector2 Direction => _dir;

        public Vector3 LocalPosition
        {
            get { return _trans.localPosition; }
            set
            {
                // Clearing the trails after a jump keeps them from drawing a streak across the
                // move.
                _trans.localPosition = value;
                trail1.Clear();
                trail2.Clear();
            }
        }

        public void InitDamage(int value)
        {
            // Base damage is kept at 1 or more, and any earlier reinforcement is dropped.
            _basicDamage = value < 1 ? 1 : value;
            _additionDamage = 0;
        }

        public void Reinforce(float ratio)
        {
            // Reinforce replaces the bonus, while Add and DelReinforce adjust it. Each uses the
            // truncated (int)(base × ratio), so base 7 with ratio 0.5 adds 3. Adding and then
            // deleting the same ratio cancels exactly while the base is unchanged.
            _additionDamage = (int)(_basicDamage * ratio);
        }

        public void AddReinforce(float ratio)
        {
            _additionDamage += (int)(_basicDamage * ratio);
        }

        public void DelReinforce(float ratio)
        {
            _additionDamage -= (int)(_basicDamage * ratio);
        }

        public Vector3 Position => _trans.position;

        void UpdateTweenMove(Vector3 pos)
        {
            _trans.position = pos;
        }

        Vector3 TweenMoveCurve(float t)
        {
            return Curve.Bezier3D(t, _moveFrom, _moveOffset, _moveRevise, _moveDest);
        }

        /// <summary>
        /// Hands the sword from the tween to physics: a dynamic body moving at _speed along _dir.
        /// </summary>
        void OnTweenMoveComplete()
        {
            _rigid.isKinematic = false;
            _rigid.velocity = _dir * _speed;
            _state = SwordState.EmitPhysic;
        }

        void UpdateTweenScale(float t)
        {
            // Unclamped, so an easing value past 1 scales beyond emitScale.
            modelTrans.localScale = Vector3.LerpUnclamped(Vector3.one, _emitScale, t);
        }

        void UpdateTrailTime(float t)
        {
            float value = Mathf.LerpUnclamped(_config.trailTime, 0f, t);
            trail1.time = value;
            trail2.time = value;
        }

        void OnTrailTimeTweenComplete()
        {
            trail1.enabled = false;
            trail2.enabled = false;
        }

        public void Initial(Action<Sword> onRecycleComplete, bool isCopy = false, bool isSeparation = false)
        {
            IsCopy = isCopy;
            IsSeparation = isSeparation;
            _emitRound = 0;
            _recycleCompleteAct = onRecycleComplete;
            // The pooled sword's heading comes from its current forward with z dropped, keeping
            // motion in the 2D plane.
            _dir = _trans.forward;
            _dir.z = 0f;
            _speed = _config.emitSpeed;
            _state = SwordState.Idle;
        }

        /// <summary>
        /// Clears buffs, stops the body and interrupts any tween that is playing.
        /// </summary>
        public void Release()
        {
            ClearBuffs();
            _rigid.isKinematic = true;
            _rigid.velocity = Vector2.zero;
            if (_tweenMove.IsPlaying)
            {
                _tweenMove.Interrupt(true);
            }
            if (_tweenScale.IsPlaying)
            {
                _tweenScale.Interrupt(true);
            }
            if (_tweenTrailTime.IsPlaying)
            {
                _tweenTrailTime.Interrupt(true);
            }
        }

        public void OnGameStart()
        {
            _emitRound = 0;
        }

        public void Ready()
        {
            // Only an idle sword can be readied; its animator is stopped so UpdateReady's pose
            // takes over.
            if (_state != SwordState.Idle)
            {
                return;
            }
            _anim.enabled = false;
            _state = SwordState.Ready;
        }

        public void CancelReady(Vector3 forward)
        {
            if (_state != SwordState.Ready)
            {
                return;
            }
            _anim.enabled = true;
            // Sets the resting rotation that UpdateRecycleTransform eases toward.
            _recycleRotation = Quaternion.LookRotation(forward, Vector3.back);
            _state = SwordState.Idle;
        }

        void TweenMove(Vector3 origin, Vector3 dest, Vector3 dir)
        {
            _rigid.isKinematic = true;
            _rigid.velocity = Vector2.zero;
            _speed = _config.emitSpeed;
            _dir = dir.normalized;
            _trans.rotation = Quaternion.LookRotation(_dir, Vector3.back);
            _moveFrom = origin;
            _moveDest = dest;

            // normal is dir turned 90° in the plane. The side control point lies off the start by
            // distance × bezierFactor1 × a random value in [-1, 1], so each flight bends a random
            // way. The second control point sits bezierFactor2 of the way along the chord.
            Vector3 dest_line = dest - origin;
            float distance = dest_line.magnitude;
            Vector3 normal = Quaternion.Euler(0f, 0f, 90f) * dir.normalized;
            float factor = distance * _config.bezierFactor1 * UnityEngine.Random.Range(-1f, 1f);
            _moveOffset = _moveFrom + normal * factor;
            _moveRevise = Vector3.Lerp(_moveFrom, _moveDest, _config.bezierFactor2);

            // Duration is distance / emitSpeed, so 10 units at speed 20 take 0.5 s.
            _tweenMove.Play(false, distance / _config.emitSpeed);
            _state = SwordState.EmitTween;
        }

        public bool CanEmit(int round)
        {
            // Allows one emit per round: the sword must not be emitted and its last emit round
            // must be below round.
            return !Emitted && _emitRound < round;
        }

        public void Emit(Vector3 origin, Vector3 dest, Vector3 dir)
        {
            if (Emitted)
            {
                return;
            }
            // Records the Immortal's current round for CanEmit.
            _emitRound = _immortal.Round;
            _anim.enabled = false;
            // Resets the model from its idle animation pose before flying.
            modelTrans.localPosition = Vector3.zero;
            modelTrans.localRotation = _modelOriginRotation;
            trail1.time = _config.trailTime;
            trail2.time = _config.trailTime;
            trail1.enabled = true;
            trail2.enabled = true;
            TweenMove(origin, dest, dir);
            _tweenScale.Play();
        }

        public void Emit(Vector3 dir)
        {
            Vector2 v_dir = dir;
            Vector3 origin = _trans.position;
            DetectDestination(ref v_dir, out RaycastHit2D hit);
            // hit.point plus normal × radius is where the circle's center sits when it touches the
            // surface, so the flight ends at contact.
            Vector3 dest = hit.point + hit.normal * _config.radius;
            Emit(origin, dest, dir);
        }

        public void Stop()
        {
            if (!Emitted)
            {
                return;
            }
            // Freezes the body and ends any move tween; OnCollisionEnter2D does not reflect in
            // this state.
            _state = SwordState.Immobility;
            _rigid.isKinematic = true;
            _rigid.velocity = Vector2.zero;
            _tweenMove.Interrupt(false);
        }

        public bool Recycle(Vector3 position, Vector3 forward)
        {
            // Returns false for a sword that is not emitted; otherwise it ends the flight and
            // starts homing to position.
            if (!Emitted)
            {
                return false;
            }
            _state = SwordState.Idle;
            _rigid.isKinematic = true;
            _rigid.velocity = Vector2.zero;
            _tweenMove.Interrupt(false);
            InternalAdjustRecyclePose(position, forward);
            return true;
        }

        void OnRecycleComplete()
        {
            // Homing ends: the animator comes back on, the scale and trail-fade tweens play, and
            // the callback from Initial runs last.
            _recycling = false;
            _anim.enabled = true;
            _tweenScale.Play(false, true);
            _tweenTrailTime.Play();
            _recycleCompleteAct?.Invoke(this);
        }

        void InternalAdjustRecyclePose(Vector3 position, Vector3 forward)
        {
            _recycling = true;
            _recyclePosition = position;
            _recycleRotation = Quaternion.LookRotation(forward, Vector3.back);
        }

        public void AdjustRecyclePose(Vector3 position, Vector3 forward)
        {
            // A ready sword keeps its pose, and the request is ignored.
            if (_state == SwordState.Ready)
            {
                return;
            }
            // A sword not yet homing starts at full speed on a random heading with trails on, so
            // its return flight curves in from a random side.
            if (!_recycling)
            {
                _speed = _config.emitSpeed;
                _dir = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f)) * Vector3.up;
                trail1.time = _config.trailTime;
                trail2.time = _config.trailTime;
                trail1.enabled = true;
                trail2.enabled = true;
            }
            InternalAdjustRecyclePose(position, forward);
        }

        void ChangeDirection(Vector3 dir)
        {
            _dir = dir.normalized;
            _rigid.velocity = _dir * _speed;
            _trans.rotation = Quaternion.LookRotation(_dir, Vector3.back);
        }

        void UpdateEmitPhysic()
        {
            // vel is normalized, so it has unit length while moving and is zero when stopped,
            // because Unity returns zero for very small vectors.
            Vector2 vel = _rigid.velocity.normalized;
            // Within about 8° of the heading, only the speed is restored.
            if (Vector3.Dot(vel, _dir) > 0.99f)
            {
                _rigid.velocity = _dir * _speed;
                return;
            }
            // While moving but off course, the new heading is the normalized difference of actual
            // and intended directions: intended (1,0) and actual (0,1) give (-1,1).
            if (vel.sqrMagnitude > 0.01f)
            {
                ChangeDirection((Vector3)vel - _dir);
                return;
            }
            // A stopped body is bounced using the last forecast normal from Reflect.
            Reflect(0, _reflectForecast.normal);
        }

        void UpdateReady()
        {
            // Uses local x and z as a direction in the x–y plane for the resting rotation.
            Vector3 p = _trans.localPosition;
            p.y = p.z;
            p.z = 0f;
            _recycleRotation = Quaternion.LookRotation(p, Vector3.back);
        }

        void UpdateRecycleTransform()
        {
            if (_recycling)
            {
                float delta_time = Time.fixedDeltaTime;
                Vector3 p1 = _trans.localPosition;
                Vector3 p2 = _recyclePosition - p1;
                // Turns _dir toward the target by at most recycleAngleSpeed × fixedDeltaTime
                // degrees per step; 360 °/s and 0.02 s give 7.2°.
                Quaternion.FromToRotation(_dir, p2).ToAngleAxis(out float angle, out Vector3 normal);
                float delta_angle = _config.recycleAngleSpeed * delta_time;
                if (angle > delta_angle)
                {
                    angle = delta_angle;
                }
                else if (angle < -delta_angle)
                {
                    angle = -delta_angle;
                }
                _dir = Quaternion.AngleAxis(angle, normal) * _dir;
                // Moves along the new heading and slows by recycleSlowdown per second, never below
                // recycleMinSpeed.
                Vector3 deltavec = _dir * (_speed * delta_time);
                p1 += deltavec;
                p2 -= deltavec;
                _trans.localPosition = p1;
                _trans.localRotation = Quaternion.LookRotation(_dir);
                _speed = Mathf.Max(_speed - _config.recycleSlowdown * delta_time, _config.recycleMinSpeed);
                // p2 is the remaining offset after this step; within 0.1 units, homing completes.
                if (p2.magnitude < 0.1f)
                {
                    OnRecycleComplete();
                }
            }
            else
            {
                // A resting sword snaps to its slot and eases 10% per step toward
                // _recycleRotation.
                _trans.localPosition = _recyclePosition;
                _trans.rotation = Quaternion.Lerp(_trans.rotation, _recycleRotation, 0.1f);
            }
        }

        public Vector3 UpdateRecyclePosition(Quaternion deltaRotate)
        {
            _recyclePosition = deltaRotate * _recyclePosition;
            return _recyclePosition;
        }

        void FixedUpdate()
        {
            if (_state == SwordState.EmitPhysic)
            {
                UpdateEmitPhysic();
            }
            else if (_state == SwordState.Ready)
            {
                UpdateReady();
            }
            // Runs exactly when Emitted is false.
            if ((int)_state < (int)SwordState.EmitTween)
            {
                UpdateRecycleTransform();
            }
        }

        void OnCollisionEnter2D(Collision2D other)
        {
            if (!Emitted)
            {
                return;
            }
            // Only the first contact point is used.
            ContactPoint2D contact = other.contacts[0];
            GameObject oth = other.gameObject;
            if (oth.layer == CustomLayer.Recycle)
            {
                // Recycle layer: the Immortal takes the sword back, and the sword is placed one
                // radius off the contact without a bounce.
                _immortal.RecycleSword(this);
                _trans.position = contact.point + contact.normal * _config.radius;
                return;
            }
            if (oth.layer == CustomLayer.Monster)
            {
                EffectUtils.PlayHit(contact.point, -_dir);
                // A monster hit is reported and the sword still bounces below.
                BattleSystem.FightingRule.HitUnit(this, contact.collider);
            }
            // A homing sword passes on without reflecting.
            if (_recycling)
            {
                return;
            }
            Vector2 normal = contact.normal;
            // Against a circle collider, the normal runs from the circle's center to the contact,
            // giving a radial bounce.
            if (contact.collider is CircleCollider2D circleCollider)
            {
                normal = (contact.point - (Vector2)circleCollider.transform.position).normalized;
            }
            if (_state != SwordState.Immobility)
            {
                Reflect(oth.layer, normal);
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (!Emitted)
            {
                return;
            }
            GameObject oth = other.gameObject;
            if (oth.layer == CustomLayer.Monster)
            {
                // Trigger hits never bounce; monster triggers also play the hit effect, while prop
                // triggers only report.
                EffectUtils.PlayHit(_trans.position, -_dir);
                BattleSystem.FightingRule.HitUnit(this, other);
                return;
            }
            if (oth.layer == CustomLayer.Prop)
            {
                BattleSystem.FightingRule.HitUnit(this, other);
            }
        }

        public void Reflect(Vector2 normal)
        {
            if (Emitted)
            {
                Reflect(0, normal);
            }
        }

        void Reflect(int layer, Vector2 normal)
        {
            Vector2 dir = Vector2.Reflect(_dir, normal);
            // On a wall, a nearly horizontal old heading with |x| - |y| > 0.99 gets a small
            // downward tilt: _dir (1,0) reflects to (-1,0) and becomes (-1,-0.02), so the path is
            // not exactly level.
            if (layer == CustomLayer.Wall && Mathf.Abs(_dir.x) - Mathf.Abs(_dir.y) > 0.99f)
            {
                dir += new Vector2(0f, -0.02f);
            }
            // If the cast finds a surface ahead, the sword tweens there; otherwise physics carries
            // it along the new heading.
            if (DetectDestination(ref dir, out _reflectForecast))
            {
                Vector2 prediction = _reflectForecast.point + _reflectForecast.normal * _config.radius;
                TweenMove(_trans.position, prediction, dir);
                return;
            }
            ChangeDirection(dir);
        }

        bool DetectDestination(ref Vector2 dir, out RaycastHit2D hit)
        {
            Vector3 origin = _trans.position;
            // Casts the sword's circle up to 100 units along dir against CustomLayer.HitMask.
            hit = Physics2D.CircleCast(origin, _config.radius, dir, 100f, CustomLayer.HitMask);
            // A cast that hit nothing has no collider; the dot check rejects hits behind the origin.
            return hit.collider != null && Vector2.Dot(hit.point - (Vector2)origin, dir) > 0;
        }

        public bool Immobiliting => _state == SwordState.Immobility;

        public void BeImmobility(Transform parent)
        {
            // Stops flight, then pins the sword to parent at a random offset of up to 0.4 on x and
            // y and 0.3 toward negative z, with a tilted facing. Trails are switched off and
            // cleared.
            Stop();
            _trans.SetParent(parent);
            float range = 0.4f;
            _trans.localPosition = new Vector3(UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range), _trans.localPosition.z - 0.3f);
            Vector3 eulerOffset = Vector3.zero;
            eulerOffset.x = (UnityEngine.Random.Range(0.5f, 1f) * UnityEngine.Random.value) < 0.5f ? -1f : 1f;
            eulerOffset.y = (UnityEngine.Random.Range(0.5f, 1f) * UnityEngine.Random.value) < 0.5f ? -1f : 1f;
            _trans.rotation = Quaternion.LookRotation(Vector3.forward + eulerOffset);
            trail1.enabled = false;
            trail2.enabled = false;
            trail1.Clear();
            trail2.Clear();
        }

        public void RelieveImmobility(Transform parent)
        {
            // Only reparents and re-enables trails; the state set by Stop is left as it is.
            _trans.SetParent(parent);
            trail1.enabled = true;
            trail2.enabled = true;
        }

        public void OnPoolRecycle()
        {
            // SwordFactory.Recycle calls this to clear the trails before returning the sword to
            // its pool.
            trail1.Clear();
            trail2.Clear();
        }

        public void SetTrailEnable(bool enable)
        {
            trail1.enabled = enable;
            trail2.enabled = enable;
        }

        #region  BUFF
        public void AddBuff(BuffType type, int rounds, int arg0 = 0, int arg1 = 0)
        {
            // Buff calls are passed to BuffList; AddBuff passes 0 as the second Add argument.
            _buffs.Add(type, 0, rounds, arg0, arg1);
        }

        public void RemoveBuff(BuffType type)
        {
            _buffs.Remove(type);
        }

        public void InheritBuffs(Sword other)
        {
            // Takes over the other sword's buffs through BuffList.Inherit.
            _buffs.Inherit(other._buffs);
        }

        public void TriggerBuffs()
        {
            _buffs.Trigger();
        }

        public void ClearBuffs()
        {
            _buffs.Clear();
        }
        #endregion
    }
}
