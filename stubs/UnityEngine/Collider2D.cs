// Stands in for the 2D physics components as plain holders, enough for code that adds, reads and sets them; the
// simulation (contacts, triggers, queries) is not here.
// Leaves out everything but Collider2D.isTrigger (enabled comes from Behaviour), Rigidbody2D.velocity/isKinematic,
// and LayerMask.value/NameToLayer (a fixed table of the project's layers, -1 for an unknown name).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        public bool isKinematic { get; set; }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Wall", 8 }, { "Sword", 9 }, { "Monster", 10 }, { "Prop", 11 }, { "Hero", 12 }, { "Recycle", 13 }
        };

        public int value { get; set; }

        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static int NameToLayer(string layerName) => _layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }
}
