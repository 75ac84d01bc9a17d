/*
 * Plain data holder for one mirrored emission: points, direction, destination and damage ratio.
 */
using UnityEngine;

namespace ImmortalSword.Battle.Player
{
    public class MirrorEmitData
    {
        public Vector3 EmitPoint;
        public Vector3 ModelPoint;
        public Vector3 Direction;
        public Vector3 Dest;
        public float DamageRatio;
    }
}
