using UnityEngine;

namespace ImmortalSword.Media
{
    /// <summary>
    /// Keeps an effect stretched from one transform to another while both move: the effect sits
    /// at src, faces dest along its local z, and its z scale is the distance.
    /// </summary>
    public class EffectLinker : MonoBehaviour
    {
        private Transform _src;
        private Transform _dest;
        private uint _effect;

        public void Initial(uint effectId, Transform src, Transform dest)
        {
            _src = src;
            _dest = dest;
            _effect = Effect.PlayOnParent(effectId, transform);
            Follow();
        }

        public void Release()
        {
            Effect.Stop(_effect);
            _effect = 0;
            _src = null;
            _dest = null;
        }

        private void Update()
        {
            Follow();
        }

        private void Follow()
        {
            if (_effect == 0 || !_src || !_dest)
            {
                return;
            }

            var trans = transform;
            trans.position = _src.position;
            var dir = _dest.position - trans.position;
            if (dir == Vector3.zero)
            {
                return;
            }

            trans.rotation = Quaternion.LookRotation(dir, Vector3.back);
            Effect.UpdateDimension(_effect, trans, Vector3.zero, Quaternion.identity, new Vector3(1, 1, dir.magnitude));
        }
    }
}
