/*
 * Holds the battle's factories so BattleSystem can reach them through one component. Monster,
 * sword and damage factories are assigned in the inspector; prop, rune and buff factories are
 * created as plain objects in Awake.
 */
using UnityEngine;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Battle.Enemy.Prop;
using ImmortalSword.Battle.Player;
using ImmortalSword.Battle.Player.Rune;
using ImmortalSword.Battle.Damage;
using ImmortalSword.Battle.Buff;


namespace ImmortalSword.Battle
{
    public class FactoryCluster : MonoBehaviour
    {
        [SerializeField]
        private MonsterFactory monster;

        [SerializeField]
        private SwordFactory sword;

        [SerializeField]
        private DamageFactory damage;

        private PropFactory _prop;
        private RuneFactory _rune;
        private BuffFactory _buff;


        public MonsterFactory Monster => monster;
        public SwordFactory Sword => sword;
        public DamageFactory Damage => damage;
        public PropFactory Prop => _prop;
        public RuneFactory Rune => _rune;
        public BuffFactory Buff => _buff;


        /// <summary>
        /// The Prop, Rune and Buff getters return null until Awake has run.
        /// </summary>
        private void Awake()
        {
            _prop = new PropFactory();
            _rune = new RuneFactory();
            _buff = new BuffFactory();
        }
    }
}
