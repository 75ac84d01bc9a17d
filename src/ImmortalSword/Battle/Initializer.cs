/*
 * Bootstraps a battle scene. Awake disables multi-touch, adds an AudioListener if the scene has
 * none, and deactivates this object. An external timer then runs a coroutine that loads the battle
 * arguments, instantiates them, reactivates the object and calls BattleSystem.Initial.
 */
using System.Collections;
using ImmortalSword.Asset;
using ImmortalSword.Battle.Config;
using SelmeTix.Time;
using UnityEngine;

namespace ImmortalSword.Battle
{
    public class Initializer : MonoBehaviour
    {
        private void Awake()
        {
            // 不支持多点触摸，这里流程会初始化战斗系统
            Input.multiTouchEnabled = false;
            
            if (!FindObjectOfType<AudioListener>())
            {
                gameObject.AddComponent<AudioListener>();
            }
            
            gameObject.SetActive(false);
            // The coroutine runs through Timer rather than StartCoroutine because Unity cannot
            // start a coroutine on a GameObject that has just been deactivated.
            Timer.SetCoroutine(Initial());
        }
        
        private IEnumerator Initial()
        {
            var result = Loader.LoadBattleArgs(null);
            yield return result;

            // The loaded asset is instantiated before BattleSystem.Initial runs, and the object
            // comes back active in between.
            Instantiate(result.Value);
            gameObject.SetActive(true);
            BattleSystem.Initial();
        }
    }
}
