/*
 * Applies one color or shared material to every SpriteRenderer under this object, including its
 * own, as a group. Awake caches the renderers once and seeds both values from the first one. The
 * getters return those cached values rather than reading the renderers.
 */
using UnityEngine;

namespace SelmeTix.Unity
{
    public class SpriteCluster : MonoBehaviour
    {
        private SpriteRenderer[] _sprites;

        private Color _color;
        private Material _sharedMaterial;

        private void Awake()
        {
            _sprites = GetComponentsInChildren<SpriteRenderer>();
            if (_sprites.Length == 0)
            {
                // With no renderers, Color stays at default (0,0,0,0) and the material stays null;
                // the setters then loop over nothing.
                return;
            }

            var first = _sprites[0];
            _color = first.color;
            _sharedMaterial = first.sharedMaterial;
        }

        public Color Color
        {
            get => _color;
            set
            {
                _color = value;

                var sprites = _sprites;
                int n = sprites.Length;
                for (int i = 0; i < n; i++)
                {
                    sprites[i].color = value;
                }
            }
        }

        public Material SharedMaterial
        {
            get => _sharedMaterial;
            set
            {
                _sharedMaterial = value;

                var sprites = _sprites;
                int n = sprites.Length;
                for (int i = 0; i < n; i++)
                {
                    sprites[i].sharedMaterial = value;
                }
            }
        }
    }
}
