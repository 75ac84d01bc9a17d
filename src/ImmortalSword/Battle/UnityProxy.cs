/*
 * Holds inspector-assigned init and release UnityEvents. OnBattleReady forwards the end of the
 * opening animation to BattleSystem.MonsterRoundStart.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ImmortalSword.Battle
{
    /// <summary>
    /// Unity事件的代理处理
    /// </summary>
    public class UnityProxy : MonoBehaviour
    {
        public UnityEvent onInit;
        public UnityEvent onRelease;

        /// <summary>
        /// 战斗开场动画结束后，将开始战斗
        /// </summary>
        public void OnBattleReady()
        {
            BattleSystem.MonsterRoundStart();
        }
    }
}
