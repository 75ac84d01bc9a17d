/*
 * Draws the textured preview of a sword's path and settles its final direction. Controller sets
 * the limits, radius and emit point, then calls StartAiming once and UpdateAiming every frame.
 * Each update turns the change in drag angle into a clamped aim angle, records it with a
 * timestamp, and traces the path with circle casts that reflect off walls, one LineRenderer per
 * segment. On release, ApplyBestDirection or ApplyLastDirection fixes the direction and hit point
 * that HitPoint and Direction expose.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ImmortalSword.Battle.Player
{
    public class LineDrawer
    {
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        List<LineRenderer> _lineList;
        List<Material> _matList;

        float _minEmitAngle;
        float _maxEmitAngle;
        float _maxReflectLength;
        float _lineTile;
        float _aimScale;

        Vector2 _center;
        Vector2 _direction;
        Vector2 _displayDirection;
        Vector2 _hitPoint;

        float _radius;
        float _aimAngle;
        float _dragAngle;
        Queue<AimRecord> _aimQueue;
        int _reflectTimes;

        public Vector2 HitPoint => _hitPoint;
        public Vector3 Direction => _direction;

        public void Init(Transform root, LineRenderer line, int maxLines, float maxReflectLength, float lineTile)
        {
            // Aim changes are applied one to one; nothing in the drawer changes this scale
            // afterwards.
            _aimScale = 1f;
            _maxReflectLength = maxReflectLength;
            _lineTile = lineTile;
            _aimQueue = new Queue<AimRecord>(Controller.MaxAimRecords);
            _lineList = new List<LineRenderer>(maxLines);
            _matList = new List<Material>(maxLines);
            for (int i = 0; i < maxLines; i++)
            {
                // Reading material on each clone gives it its own material instance, so scaling
                // one segment's texture does not affect the others.
                var simulateLine = Object.Instantiate(line, root);
                simulateLine.enabled = false;
                _lineList.Add(simulateLine);
                _matList.Add(simulateLine.material);
            }
        }

        public void SetLimitAngle(float minEmitAngle, float maxEmitAngle)
        {
            _minEmitAngle = minEmitAngle;
            _maxEmitAngle = maxEmitAngle;
        }

        public void SetReflectTimes(int times)
        {
            _reflectTimes = times;
        }

        public void SetRadius(float radius)
        {
            _radius = radius;
        }

        public void SetEmitPoint(Vector3 point)
        {
            _center = point;
        }

        /// <summary>
        /// Both angles start at the given value, so the first update sees a delta of zero and the
        /// aim starts exactly where the drag began.
        /// </summary>
        public void StartAiming(Vector3 dir, float angle)
        {
            _direction = dir;
            _dragAngle = angle;
            _aimAngle = angle;
            
            UpdateAiming(dir, angle);
        }
        
        public void UpdateAiming(Vector3 dir, float angle)
        {
            _direction = dir;
            UpdateAimDirection(angle);
            DrawReflectLines();
        }
        
        void DrawReflectLines()
        {
            var from = _center;
            var dir = _direction;
            
            // A path with N reflections uses line indices 0 to N, so _reflectTimes must stay below
            // the number of clones.
            for (int i = 0; i < _reflectTimes; i++)
            {
                Reflect(from, dir, out var hit, out var reflect);
                DrawLine(from, hit, i);
                from = hit;
                dir = reflect;
            }
            
            Reflect(from, dir, out var hitPoint, out var direction);
            // Only the last segment is length-capped; the reflected segments run all the way to
            // their wall.
            if ((hitPoint - from).magnitude > _maxReflectLength)
            {
                hitPoint = from + dir * _maxReflectLength;
            }
            DrawLine(from, hitPoint, _reflectTimes);
        }

        void DrawLine(Vector2 start, Vector2 end, int index)
        {
            var line = _lineList[index];
            var mat = _matList[index];
            
            line.SetPosition(0, start);
            line.SetPosition(1, end);
            var l = (start - end).magnitude;
            // A 4-unit segment with lineTile 2 gets an x scale of 8, so texture repeats grow with
            // segment length.
            mat.SetTextureScale(MainTexId, new Vector2(l * _lineTile, 1));
        }

        void Reflect(Vector2 point, Vector2 dir, out Vector2 hit, out Vector2 reflect)
        {
            var hitPoint = Physics2D.CircleCast(point, _radius, dir, Controller.RaycastDistance, CustomLayer.ReflectMask);
            // The contact point is moved off the wall by the radius along the normal, placing the
            // circle's center at contact; the next segment starts from there.
            hit = hitPoint.point + hitPoint.normal * _radius;
            reflect = Vector2.Reflect(dir, hitPoint.normal).normalized;
        }

        public void SetLinesVisible(bool visible, bool reset = false)
        {
            for (int i = 0; i <= _reflectTimes; i++)
            {
                SetLineVisible(_lineList[i], visible, reset);
            }
        }

        void SetLineVisible(LineRenderer lr, bool visible, bool reset)
        {
            lr.enabled = visible;
            if (reset)
            {
                // Collapsing both ends to the emit point keeps a freshly shown line from
                // displaying its previous path.
                lr.SetPosition(0, _center);
                lr.SetPosition(1, _center);
            }
        }

        /// <summary>
        /// Aim follows changes in the drag angle rather than its value. The delta is wrapped into
        /// -180 to 180, so a drag from 170 to -170 counts as +20, not -340. The sum is clamped to
        /// the limits, and the incoming direction is replaced by up rotated by the aim angle; for
        /// example, 30 gives (-0.5, 0.866).
        /// </summary>
        void UpdateAimDirection(float angle)
        {
            var deltaAngle = angle - _dragAngle;
            _dragAngle = angle;

            if (deltaAngle > 180)
            {
                deltaAngle -= 360;
            }
            else if (deltaAngle < -180)
            {
                deltaAngle += 360;
            }

            _aimAngle = Mathf.Clamp(_aimAngle + deltaAngle * _aimScale, _minEmitAngle, _maxEmitAngle);
            
            RecordAim();

            _direction = Quaternion.Euler(0, 0, _aimAngle) * Vector3.up;
        }

        private void RecordAim()
        {
            if (_aimQueue.Count == Controller.MaxAimRecords)
            {
                _aimQueue.Dequeue();
            }

            _aimQueue.Enqueue(new AimRecord(Time.unscaledTime, _aimAngle));
        }

        public void CleanRecord()
        {
            _aimQueue.Clear();
        }

        /// <summary>
        /// Drops records from the oldest until one is newer than 0.2 seconds ago in unscaled time,
        /// then uses its angle. With records at 9.7, 9.85 and 9.95 and a time of 10.0, the 9.85
        /// angle wins. If no record is that recent, the current direction stays.
        /// </summary>
        public void ApplyBestDirection()
        {
            // apply recent aiming dir
            var time = Time.unscaledTime - 0.2f;
            while (_aimQueue.Count > 0)
            {
                var record = _aimQueue.Dequeue();
                if (record.Time > time)
                {
                    _direction = Quaternion.Euler(0, 0, record.Angle) * Vector3.up;
                    break;
                }
            }

            // cast to config distance
            var hitPoint = Physics2D.CircleCast(_center, _radius, _direction, Controller.RaycastDistance, CustomLayer.ReflectMask);
            _hitPoint = (Vector3)hitPoint.point + (Vector3)(hitPoint.normal * _radius);
        }
        
        public void ApplyLastDirection()
        {
            var hitPoint = Physics2D.CircleCast(_center, _radius, _direction, Controller.RaycastDistance, CustomLayer.ReflectMask);
            _hitPoint = (Vector3)hitPoint.point + (Vector3)(hitPoint.normal * _radius);
        }

        /// <summary>
        /// Not normalized, because the caller uses its length as well as its angle.
        /// </summary>
        public Vector2 GetDirection(Vector2 touchPoint)
        {
            return touchPoint - _center;
        }

        private struct AimRecord
        {
            public readonly float Time;
            public readonly float Angle;

            public AimRecord(float time, float angle)
            {
                Time = time;
                Angle = angle;
            }
        }
    }
}
