using UnityEngine;

namespace ImmortalSword.Battle
{
    /// <summary>
    /// Shakes its own transform once each time BisOnShake is set, then clears the flag; the
    /// player's HitShakeEnable switch drops the shake. A shake started during another restarts it
    /// around the same rest position.
    /// </summary>
    public class CameraShake : MonoBehaviour
    {
        [SerializeField] private float duration = 0.2f;
        [SerializeField] private float amplitude = 0.1f;

        private Vector3 _restPosition;
        private float _remain;

        public bool BisOnShake { get; set; }

        private void Update()
        {
            if (BisOnShake && !Game.GraphicsConfig.HitShakeEnable)
            {
                BisOnShake = false;
            }

            if (BisOnShake)
            {
                BisOnShake = false;
                if (_remain <= 0)
                {
                    _restPosition = transform.localPosition;
                }
                _remain = duration;
            }

            if (_remain <= 0)
            {
                return;
            }

            _remain -= Time.deltaTime;
            if (_remain <= 0)
            {
                transform.localPosition = _restPosition;
                return;
            }

            // The offset fades out linearly over the shake.
            var power = amplitude * _remain / duration;
            transform.localPosition = _restPosition + new Vector3(Random.Range(-power, power), Random.Range(-power, power), 0);
        }
    }
}
