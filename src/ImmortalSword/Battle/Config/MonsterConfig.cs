/*
 * Every field is public and serializable, so values saved with the BattleArgs prefab replace these
 * defaults. The two AnimationCurve fields and the two Material fields get no value in code, so
 * they come only from that serialized data.
 */
using System;
using UnityEngine;

namespace ImmortalSword.Battle.Config
{
    /// <summary>
    /// Monster timings and looks; durations and intervals are in seconds.
    /// </summary>
    [Serializable]
    public class MonsterConfig
    {
        public float moveDuration = 0.3f;
        public float roundInterval = 1f;
        public float propSwitchInterval = 1f;
        public float scaleTo = 1.1f;
        public AnimationCurve scaleCurve;
        public float scaleDuration = 0.2f;
        public AnimationCurve hurtCurve;
        public float hurtDuration = 0.2f;
        public Color hurtColor = Color.white;
        public float dissolveDuration = 0.5f;
        public float hpHideDuration = 0.3f;
        public float beDevourDuration = 0.5f;
        public Material iconDissolveMat;
        public Material borderDissolveMat;
    }
}
