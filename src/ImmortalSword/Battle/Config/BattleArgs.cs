using UnityEngine;

namespace ImmortalSword.Battle.Config
{
    /// <summary>
    /// The battle's tuning values, loaded as a prefab and found by BattleSystem.
    /// </summary>
    public class BattleArgs : MonoBehaviour
    {
        public SceneConfig scene;
        public MonsterConfig monster;
        public SwordConfig sword;
        public ImmortalConfig immortal;
    }
}
