/*
 * Turns mouse or touch input into aiming and launching for the player's sword through a small
 * state machine that Update dispatches every frame. ReadyAim arms it. A held touch outside the UI,
 * or auto aiming (which sweeps an angle back and forth), moves it to Aiming. There, each frame
 * feeds a direction and angle to up to three LineDrawer previews plus an optional mirrored one.
 * Releasing calls StartEmit, which settles each drawer's direction and hit point, hands them to
 * the Immortal and returns to Disable. Dragging far downward cancels the aim instead, and
 * ReadySelect switches input to picking a monster collider.
 */
using System;
using System.Linq;
using DG.Tweening;
using FairyGUI;
using ImmortalSword.Battle.Config;
using SelmeTix.Algorithm;
using UnityEngine;

namespace ImmortalSword.Battle.Player
{
    public class Controller : MonoBehaviour
    {
        /// <summary>
        /// Capacity of each LineDrawer's aim history queue; once it is full, the oldest record is
        /// dropped before a new one is added.
        /// </summary>
        internal const int MaxAimRecords = 64;
        internal const float RaycastDistance = 100;

        [SerializeField] LineRenderer line = null;
        /// <summary>
        /// Number of LineRenderer clones each drawer creates; a path with N reflections uses N + 1
        /// of them, which is why SetReflectTimes clamps to maxLines - 1.
        /// </summary>
        [SerializeField] int maxLines;
        [SerializeField] int initReflectTimes;
        [SerializeField] float lineTile;
        /// <summary>
        /// Upper bound on the length of the final segment after the last reflection.
        /// </summary>
        [SerializeField] float maxReflectLength;
        /// <summary>
        /// Half-width in degrees of the allowed emit cone around straight up; the mirror drawer
        /// uses the same width around 180.
        /// </summary>
        [SerializeField] float maxEmitAngle;
        [SerializeField] float fineAimAngle;

        /// <summary>
        /// Slot 0 is filled in InitLines and slots 1 and 2 only by EnableMultipleLine, after which
        /// they stay allocated, so loops null-check every slot.
        /// </summary>
        private readonly LineDrawer[] _lindDrawers = new LineDrawer[3];
        private LineDrawer _mirrorLineDrawer;
        private Camera _camera;
        private Immortal _immortal;
        private SwordConfig _swordConfig;

        private bool _isMirrorEnable;
        private bool _isAutoAiming;
        private float _autoAimingAngle;
        /// <summary>
        /// Degrees added per frame while auto aiming; its sign flips at each edge of the cone and
        /// carries over from one aim to the next.
        /// </summary>
        private float _autoAimingSpeed = 1f;

        private int _reflectTimes;
        /// <summary>
        /// How many drawer slots are driven: 1 normally, 3 after EnableMultipleLine.
        /// </summary>
        private int _lineCount = 1;
        private Controller.State _state;
        private bool _touching;
        /// <summary>
        /// Records whether the current auto-aim press began over the UI, so that its release does
        /// not fire.
        /// </summary>
        private bool _touchStartOnUi;

        /// <summary>
        /// Flag shared by several users; OnForbiddenChanged deactivates the GameObject when it
        /// reports marked and reactivates it otherwise.
        /// </summary>
        private SharedFlag _forbidden;

        public event Action<Collider2D> OnSelectUnit;

        public int ReflectTimes => _reflectTimes;

        public bool InSelecting => _state == State.SelectUnit;

        public bool IsMirrorEnable => _isMirrorEnable;

        /// <summary>
        /// Each caller marks or unmarks under its own user object, and the controller registers
        /// itself as one of those users.
        /// </summary>
        public void SetForbidden(object user, bool value)
        {
            if (value)
            {
                _forbidden.Mark(user);
            }
            else
            {
                _forbidden.Unmark(user);
            }
        }

        /// <summary>
        /// Starts in Disable and marks itself forbidden, so the object stays deactivated until
        /// OnGameInit removes that mark.
        /// </summary>
        void Start()
        {
            _state = State.Disable;
            _reflectTimes = initReflectTimes;
            _camera = Camera.main;
            _immortal = BattleSystem.Immortal;
            _swordConfig = BattleSystem.Args.sword;

            _forbidden = new SharedFlag(OnForbiddenChanged);

            InitLines();

            _forbidden.Mark(this);
        }

        void InitLines()
        {
            // The serialized line is only a template for the clones and is never drawn itself.
            line.enabled = false;
            var lineDrawer = GetLineDrawer();
            lineDrawer.SetLimitAngle(-maxEmitAngle, maxEmitAngle);
            lineDrawer.SetReflectTimes(_reflectTimes);
            _lindDrawers[0] = lineDrawer;
            _lindDrawers[0].SetRadius(_swordConfig.radius);
        }

        void OnForbiddenChanged(bool mark)
        {
            // Deactivating the GameObject also stops Update, so no input is read while forbidden.
            gameObject.SetActive(!mark);
        }

        public void OnGameInit()
        {
            _forbidden.Unmark(this);
        }

        /// <summary>
        /// Turns auto aiming off and, if a preview was showing, hides the active drawers' lines and
        /// stops the Immortal's aim; the state itself is left as it was.
        /// </summary>
        public void OnGameStart()
        {
            enabled = true;
            if (_isAutoAiming)
            {
                _isAutoAiming = false;
            }

            if (_state == State.Aiming)
            {
                for (int i = 0; i < _lineCount; i++)
                {
                    _lindDrawers[i]?.SetLinesVisible(false);
                }
                _immortal.StopAim();
            }
        }

        /// <summary>
        /// Pause, resume, game over and revive only toggle this component's enabled flag, which
        /// stops or restarts Update while keeping the current state.
        /// </summary>
        public void OnGamePause()
        {
            enabled = false;
        }

        public void OnGameResume()
        {
            enabled = true;
        }

        public void OnGameOver()
        {
            enabled = false;
        }

        public void OnGameRevive()
        {
            enabled = true;
        }

        /// <summary>
        /// Hides any preview, then re-marks the controller so the GameObject is deactivated as it
        /// is at startup.
        /// </summary>
        public void OnGameRelease()
        {
            Disable();
            _forbidden.Mark(this);
        }

        /// <summary>
        /// Casts a 3D ray from the camera through the mouse position against TouchMask and keeps
        /// the hit's x and y; a miss yields the world origin.
        /// </summary>
        Vector2 GetTouchPoint()
        {
            var screenPos = Input.mousePosition;
            if (Physics.Raycast(_camera.ScreenPointToRay(screenPos), out var hit, RaycastDistance, CustomLayer.TouchMask))
            {
                return hit.point;
            }

            return Vector2.zero;
        }

        /// <summary>
        /// Hides all three drawer slots and the mirror, not only the active count, so lines left
        /// over from multi-line mode are cleared as well.
        /// </summary>
        public void Disable()
        {
            if (_state == State.Aiming)
            {
                for (int i = 0; i < _lindDrawers.Length; i++)
                {
                    _lindDrawers[i]?.SetLinesVisible(false);
                }
                _mirrorLineDrawer?.SetLinesVisible(false);
                _immortal.StopAim();
            }

            _state = State.Disable;
        }

        public void SetAutoAiming(bool value)
        {
            _isAutoAiming = value;
        }

        /// <summary>
        /// Emit points are copied from the Immortal here, so this must run before aiming for the
        /// previews to start at the right place.
        /// </summary>
        public void ReadyAim()
        {
            _state = State.ReadyAim;
            for (int i = 0; i < _lineCount; i++)
            {
                _lindDrawers[i]?.SetEmitPoint(_immortal.GetEmitPoint(i));
            }

            _mirrorLineDrawer?.SetEmitPoint(_immortal.GetMirrorEmitPoint());
        }

        /// <summary>
        /// The mirror drawer is created once and reused; DisableMirrorLine only clears the flag and
        /// leaves the drawer allocated.
        /// </summary>
        public void EnableMirrorLine()
        {
            _isMirrorEnable = true;
            if (_mirrorLineDrawer == null)
            {
                _mirrorLineDrawer = GetLineDrawer();
                // Cone centered on 180 degrees, that is pointing down, matching the angles
                // GetMirrorAngle produces.
                _mirrorLineDrawer.SetLimitAngle(180 - maxEmitAngle, 180 + maxEmitAngle);
                _mirrorLineDrawer.SetRadius(_swordConfig.radius);
            }
        }

        public void DisableMirrorLine()
        {
            _isMirrorEnable = false;
        }

        /// <summary>
        /// Lazily creates drawers 1 and 2 with the same cone and radius as drawer 0;
        /// DisableMultipleLine keeps them and only lowers the count.
        /// </summary>
        public void EnableMultipleLine()
        {
            _lineCount = 3;
            for (int i = 1; i < _lineCount; i++)
            {
                var lineDrawer = _lindDrawers[i];
                if (lineDrawer == null)
                {
                    lineDrawer = GetLineDrawer();
                    lineDrawer.SetLimitAngle(-maxEmitAngle, maxEmitAngle);
                    lineDrawer.SetRadius(_swordConfig.radius);
                    _lindDrawers[i] = lineDrawer;
                }
            }
        }

        public void DisableMultipleLine()
        {
            _lineCount = 1;
        }

        /// <summary>
        /// Each drawer gets its own maxLines LineRenderer clones parented to this transform, along
        /// with the current reflection count.
        /// </summary>
        LineDrawer GetLineDrawer()
        {
            var ret = new LineDrawer();
            ret.Init(transform, line, maxLines, maxReflectLength, lineTile);
            ret.SetReflectTimes(_reflectTimes);
            return ret;
        }

        public void ReadySelect()
        {
            _state = State.SelectUnit;
        }

        public void SetReflectTimes(int times)
        {
            // With maxLines 5, a request of 8 becomes 4. All slots and the mirror are updated, so
            // drawers that are currently inactive are already correct when they are used again.
            _reflectTimes = Math.Min(times, maxLines - 1);
            for (int i = 0; i < _lindDrawers.Length; i++)
            {
                _lindDrawers[i]?.SetReflectTimes(_reflectTimes);
            }
            _mirrorLineDrawer?.SetReflectTimes(_reflectTimes);
        }

        /// <summary>
        /// Shows and resets each active drawer's lines before its first update so no earlier path
        /// is displayed, then tells the Immortal that aiming has begun.
        /// </summary>
        void StartAim(Vector2 dir, float angle)
        {
            for (int i = 0; i < _lineCount; i++)
            {
                var lindDrawer = _lindDrawers[i];
                if (lindDrawer != null)
                {
                    lindDrawer.SetLinesVisible(true, true);
                    lindDrawer.StartAiming(dir, angle);
                }

                // The mirror receives the input reflected: the y component is flipped and the
                // angle is taken as 180 minus it.
                if (_isMirrorEnable)
                {
                    var mirrorAngle = GetMirrorAngle(angle);
                    var mirrorDir = GetMirrorDir(dir);
                    _mirrorLineDrawer?.SetLinesVisible(true, true);
                    _mirrorLineDrawer?.StartAiming(mirrorDir, mirrorAngle);
                }
            }

            _immortal.StartAim();
            _state = State.Aiming;
        }

        /// <summary>
        /// Manual aim takes the recorded direction from about 0.2 seconds before release (see
        /// ApplyBestDirection), while auto aim keeps the current sweep direction. Each drawer's
        /// result goes to the Immortal under its slot index.
        /// </summary>
        void StartEmit()
        {
            for (int i = 0; i < _lineCount; i++)
            {
                var lineDrawer = _lindDrawers[i];
                if (lineDrawer != null)
                {
                    if (_isAutoAiming)
                    {
                        lineDrawer.ApplyLastDirection();
                    }
                    else
                    {
                        lineDrawer.ApplyBestDirection();
                    }

                    lineDrawer.CleanRecord();
                    lineDrawer.SetLinesVisible(false);
                    _immortal.SetAnimResult(i, lineDrawer.HitPoint, lineDrawer.Direction);
                }
            }
            
            // Keyed on the mirror drawer existing rather than on _isMirrorEnable.
            if (_mirrorLineDrawer != null)
            {
                if (_isAutoAiming)
                {
                    _mirrorLineDrawer.ApplyLastDirection();
                }
                else
                {
                    _mirrorLineDrawer.ApplyBestDirection();
                }

                _mirrorLineDrawer.CleanRecord();
                _mirrorLineDrawer.SetLinesVisible(false);
                _immortal.SetMirrorAnimResult(_mirrorLineDrawer.HitPoint, _mirrorLineDrawer.Direction);
            }

            _immortal.StartEmit();
            _state = State.Disable;
        }

        /// <summary>
        /// Moving to CancelAim makes Update wait for the touch to lift before returning to
        /// ReadyAim, so the same press cannot restart aiming.
        /// </summary>
        void CancelAim()
        {
            for (int i = 0; i < _lineCount; i++)
            {
                _lindDrawers[i]?.SetLinesVisible(false);
            }
            _mirrorLineDrawer?.SetLinesVisible(false);
            _immortal.StopAim();
            _state = State.CancelAim;
        }

        void Update()
        {
            switch (_state)
            {
                case State.Disable:
                    break;
                case State.ReadyAim:
                    DetectAimStart();
                    break;
                case State.Aiming:
                    UpdateAiming();
                    break;
                case State.CancelAim:
                    WaitAimCanceled();
                    break;
                case State.SelectUnit:
                    WaitSelectUnit();
                    break;
            }
        }

        bool IsTouch()
        {
            return Input.GetMouseButton(0);
        }

        bool IsTouchEnd()
        {
            return Input.GetMouseButtonUp(0);
        }

        bool IsTouchStart()
        {
            return Input.GetMouseButtonDown(0);
        }

        /// <summary>
        /// Auto aim begins at once at angle 0, straight up. Manual aim needs a held touch that is
        /// not over the FairyGUI stage, and it starts only when the drag angle lies strictly inside
        /// the cone; with maxEmitAngle 60, a touch at 60 degrees or more keeps waiting.
        /// </summary>
        void DetectAimStart()
        {
            if (_isAutoAiming)
            {
                _autoAimingAngle = 0;
                var dir = GetAutoAimingDirection(_autoAimingAngle);
                StartAim(dir, 0);
            }
            else
            {
                if (!IsTouch())
                {
                    return;
                }

                if(Stage.isTouchOnUI)
                {
                    return; 
                }

                var touchPoint = GetTouchPoint();
                // Vector from drawer 0's emit point to the touch; its length is kept because the
                // cancel check uses it.
                var dir = _lindDrawers[0].GetDirection(touchPoint);
                var angle = GetDragAngle(dir);
                if (angle > -maxEmitAngle && angle < maxEmitAngle)
                {
                    StartAim(dir, angle);
                }
            }
        }

        void UpdateAiming()
        {
            if (_isAutoAiming)
            {
                // In auto mode a tap fires the shot: the press records whether it landed on the
                // UI, and the matching release fires only if it did not.
                if (IsTouchStart())
                {
                    _touchStartOnUi = Stage.isTouchOnUI;
                    return;
                }

                if (IsTouchEnd())
                {
                    if (_touchStartOnUi)
                    {
                        return;
                    }
                    
                    BattleSystem.EmitStart();
                    StartEmit();
                    return;
                }

                UpdateAutoAimingAngle();
                var angle = _autoAimingAngle;
                var autoAimingDirection = GetAutoAimingDirection(_autoAimingAngle);
                for (int i = 0; i < _lineCount; i++)
                {
                    _lindDrawers[i]?.UpdateAiming(autoAimingDirection, angle);
                }

                if (_isMirrorEnable)
                {
                    var dir = GetMirrorDir(autoAimingDirection);
                    var mirrorAngle = GetMirrorAngle(angle);
                    _mirrorLineDrawer?.UpdateAiming(dir, mirrorAngle);
                }
            }
            else if (IsTouch())
            {
                var touchPoint = GetTouchPoint();
                var dir = _lindDrawers[0].GetDirection(touchPoint);
                var angle = GetDragAngle(dir);

                // A drag more than 150 degrees away from straight up and more than 2 units from
                // the emit point cancels the aim; the drawers below still receive this frame's
                // input while their lines are hidden.
                if (Mathf.Abs(angle) > 150 && dir.magnitude > 2)
                {
                    CancelAim();
                }

                for (int i = 0; i < _lineCount; i++)
                {
                    _lindDrawers[i]?.UpdateAiming(dir, angle);
                }

                if (_isMirrorEnable)
                {
                    var mirrorDir = GetMirrorDir(dir);
                    var mirrorAngle = GetMirrorAngle(angle);
                    _mirrorLineDrawer?.UpdateAiming(mirrorDir, mirrorAngle);
                }
            }
            else
            {
                BattleSystem.EmitStart();
                StartEmit();
            }
        }
        
        /// <summary>
        /// Ping-pongs the angle between the cone edges by one step per call. With maxEmitAngle 60
        /// and speed 1, the angle climbs 0, 1, ... 60. The step to 61 is clamped to 60 and flips
        /// the speed to -1, and the angle then descends to -60 and turns again.
        /// </summary>
        public void UpdateAutoAimingAngle()
        {
            _autoAimingAngle += _autoAimingSpeed;
            if (_autoAimingSpeed > 0)
            {
                if (_autoAimingAngle > maxEmitAngle)
                {
                    _autoAimingAngle = maxEmitAngle;
                    _autoAimingSpeed = -_autoAimingSpeed;
                }
            }
            else
            {
                if (_autoAimingAngle < -maxEmitAngle)
                {
                    _autoAimingAngle = -maxEmitAngle;
                    _autoAimingSpeed = -_autoAimingSpeed;
                }
            }
        }

        /// <summary>
        /// Angle in degrees measured from straight up, positive toward +x: 30 gives (0.5, 0.866).
        /// </summary>
        static Vector2 GetAutoAimingDirection(float angle)
        {
            return new Vector2(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad));
        }

        /// <summary>
        /// Unsigned angle from straight up, made negative when the direction points right: (1, 1)
        /// gives 45 degrees and returns -45, while (-1, 1) returns 45.
        /// </summary>
        float GetDragAngle(Vector2 dir)
        {
            var angle = Mathf.Acos(Vector2.Dot(Vector2.up, dir.normalized)) * Mathf.Rad2Deg;
            if (dir.x > 0)
            {
                return -angle;
            }

            return angle;
        }

        /// <summary>
        /// Reflects an angle across the horizontal axis: 30 becomes 150 and -20 becomes 200,
        /// landing in the mirror drawer's cone centered on 180.
        /// </summary>
        static float GetMirrorAngle(float angle)
        {
            Debug.Log(angle);
            return 180 - angle;
        }

        static Vector2 GetMirrorDir(Vector2 dir)
        {
            return new Vector2(dir.x, -dir.y);
        }

        void WaitAimCanceled()
        {
            if (!IsTouch())
            {
                _state = State.ReadyAim;
            }
        }

        /// <summary>
        /// A selection is a full press and release. The hit test uses the position at release and
        /// only colliders on the Monster layer. The state is not changed here, so selection
        /// continues until another state is set.
        /// </summary>
        void WaitSelectUnit()
        {
            if (!_touching)
            {
                if (IsTouch())
                {
                    _touching = true;
                }
            }
            else
            {
                if (!IsTouch())
                {
                    _touching = false;
                    var touchPoint = Input.mousePosition;
                    // A zero-radius overlap acts as a point test at the touch's world position.
                    var unitCollider = Physics2D.OverlapCircle(_camera.ScreenToWorldPoint(touchPoint), 0, 1 << CustomLayer.Monster);
                    if (unitCollider)
                    {
                        OnSelectUnit?.Invoke(unitCollider);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an evenly fanned emit path without any input by spreading count directions across
        /// the cone. With count 3 and maxEmitAngle 60, indices 0, 1 and 2 get -60, 0 and 60
        /// degrees; a count of 1 or less gets 0.
        /// </summary>
        public void GetAnimResult(int index, int count, Vector2 emitPoint, out Vector3 emitDest, out Vector3 emitDirection)
        {
            var angle = 0f;
            if (count > 1)
            {
                angle = Mathf.Lerp(-maxEmitAngle, maxEmitAngle, (float)index / (count - 1));
            }

            emitDirection = GetAutoAimingDirection(angle);
            var raycastHit = Physics2D.CircleCast(emitPoint, _swordConfig.radius, emitDirection, RaycastDistance, CustomLayer.ReflectMask);
            // The contact point is pushed out along the surface normal by the sword radius, giving
            // where the sword's center stops.
            emitDest = raycastHit.point + raycastHit.normal * _swordConfig.radius;
        }

        enum State
        {
            Disable,
            ReadyAim,
            Aiming,
            CancelAim,
            SelectUnit
        }
    }
}
