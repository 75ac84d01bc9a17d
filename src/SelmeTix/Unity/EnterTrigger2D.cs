/*
 * Raises OnTrigger when a collider entering this trigger is on a layer in layerMask. The default
 * mask of 0 lets nothing through until SetLayerMask is called.
 */
using System;
using UnityEngine;

namespace SelmeTix.Unity
{
    [RequireComponent(typeof(Collider2D), typeof(Rigidbody2D))]
    public class EnterTrigger2D : MonoBehaviour
    {
        [SerializeField] private LayerMask layerMask = 0;
        public event Action<Collider2D> OnTrigger;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            var objLayer = other.gameObject.layer;
            // For example, layer 3 tests bit 8 of the mask.
            var isLayerIn = (1 << objLayer) & layerMask.value;
            if (isLayerIn != 0)
            {
                OnTrigger?.Invoke(other);
            }
        }
    }
}
