/*
 * Display takes a pooled TextMesh at the world position and starts tracking it. Update then raises
 * each number linearly and recycles it once its time reaches floatDuration or its object is gone.
 */
using System.Collections.Generic;
using SelmeTix.Unity;
using UnityEngine;

namespace ImmortalSword.Battle.Damage
{
    /// <summary>
    /// Shows hurt and heal numbers as pooled world-space texts that rise and then go back to the
    /// pool.
    /// </summary>
    public class DamageFactory : MonoBehaviour
    {
        private class Number
        {
            public TextMesh Text;
            public Vector3 Start;
            public float Time;
        }

        [SerializeField] private float floatHeight = 1f;
        [SerializeField] private float floatDuration = 0.8f;
        [SerializeField] private int maxPoolSize = 32;

        private readonly List<Number> _numbers = new List<Number>();
        private PrefabPool<TextMesh> _pool;

        private void Awake()
        {
            // The template is a bare TextMesh built in code and kept under the pool's root.
            var template = new GameObject("DamageNumber").AddComponent<TextMesh>();
            _pool = new PrefabPool<TextMesh>("DamageNumbers", template, maxPoolSize);
            template.transform.SetParent(_pool.Root);
        }

        public void Display(NumberType type, int value, Vector3 worldPos)
        {
            var text = _pool.Get(worldPos);
            // Treat shows as "+value"; anything else, such as Hurt, shows as "-value".
            text.text = (type == NumberType.Treat ? "+" : "-") + value;
            _numbers.Add(new Number { Text = text, Start = worldPos });
        }

        private void Update()
        {
            // Walks backward so RemoveAt does not skip the next entry.
            for (var i = _numbers.Count - 1; i >= 0; i--)
            {
                var number = _numbers[i];
                number.Time += Time.deltaTime;
                if (number.Time < floatDuration && number.Text)
                {
                    // For example, with floatHeight 1 and floatDuration 0.8, a number that is 0.4
                    // s old sits 0.5 units above its start.
                    number.Text.transform.position = number.Start + Vector3.up * (floatHeight * number.Time / floatDuration);
                    continue;
                }

                _numbers.RemoveAt(i);
                // A destroyed TextMesh compares false in Unity, so only live texts go back to the
                // pool.
                if (number.Text)
                {
                    _pool.Recycle(number.Text);
                }
            }
        }
    }
}
