/*
 * Plays the mirror-hit sound whenever another 2D collider hits this object.
 */
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player
{
    public class Mirror : MonoBehaviour
    {
        protected virtual void OnCollisionEnter2D(Collision2D other)
        {
            // 碰到镜子时出音效
            AudioUtils.PlayMirrorHit();
        }
    }
}
