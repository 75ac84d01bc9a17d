/*
 * Plain data holder grouping an animator with emit and model points, scale, direction, destination
 * and damage ratio.
 */
using UnityEngine;

namespace ImmortalSword.Battle.Player
{
    public class ImmortalSeparation
    {
        public Animator Anim;
        public Vector3 EmitPoint;
        public Vector3 ModelPoint;
        public Vector3 ModelScale;
        public Vector3 Direction;
        public Vector3 Dest;
        public float DamageRatio;
    }
}
