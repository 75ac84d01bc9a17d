// Stands in for UnityEngine.LineRenderer and TrailRenderer as holders (nothing is drawn): a line keeps its
// two positions (as the game's prefab has), a trail its time.
// Leaves out positionCount, widths, colours, world/local space, corner and cap vertices, trail emission and every
// other member.

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private readonly Vector3[] _positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;

        public Vector3 GetPosition(int index) => _positions[index];
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;

        // Drops the drawn trail; a holder keeps none.
        public void Clear()
        {
        }
    }
}
