/*
 * Moves its transform once at Start to a point inside the battle scene's rectangle, which is
 * centred on the origin and sized by BattleSystem.Args.scene.Size. The point is chosen by a
 * normalised anchor plus a world-space offset, after which the component destroys itself.
 */
using UnityEngine;

namespace ImmortalSword.Battle
{
    /// <summary>
    /// 场景最终要适配横、竖屏，难做到，Unity已经没有自动适配代码，如果是左边对齐则不能右边对齐
    /// 只能算出适配的偏移位置单步适配场景的位置
    /// </summary>
    public class SceneAdapt : MonoBehaviour
    {
        [SerializeField] private Vector2 anchor = Vector2.zero;
        [SerializeField] private Vector2 offset = Vector2.zero;

        private void Start()
        {
            Adapt();
            Destroy(this);
        }

        private void Adapt()
        {
            Vector2 scene = BattleSystem.Args.scene.Size;
            Transform tf = transform;
            Vector3 left = new Vector3(-scene.x * 0.5f, -scene.y * 0.5f, tf.position.z);
            // For example, a 20×10 scene with anchor (1, 0.5) and offset (-1, 0) gives left (-10,
            // -5) and dest (-10+20-1, -5+5+0) = (9, 0). z is kept from the current position.
            Vector3 dest = new Vector3(left.x + scene.x * anchor.x + offset.x, left.y + scene.y * anchor.y + offset.y, left.z);
            tf.position = dest;
        }
    }
}
