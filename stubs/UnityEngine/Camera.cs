// Stands in for UnityEngine.Camera as an orthographic camera filling the 720x1280 screen: orthographicSize is half
// the view height, aspect is the screen's; WorldToScreenPoint, ScreenToWorldPoint and ScreenPointToRay go through
// the camera's transform (position and rotation; it looks along its forward). Camera.main is the first enabled
// camera on a live object tagged "MainCamera".
// Leaves out perspective projection (and the orthographic switch), viewports and target textures, clipping planes
// (the ray starts at the near plane, 0.3), depth, culling masks, clear flags and rendering.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private const float NearClip = 0.3f;

        public static Camera main
        {
            get
            {
                var go = Host.FindGameObject(g => g.tag == "MainCamera" && IsOn(g.GetComponent<Camera>()));
                return go is null ? null : go.GetComponent<Camera>();
            }
        }

        public float orthographicSize { get; set; } = 5f;

        public float aspect => (float)Screen.width / Screen.height;

        // Screen x, y in pixels from the bottom left; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = (local.x / (orthographicSize * aspect) + 1) * 0.5f * Screen.width;
            float y = (local.y / orthographicSize + 1) * 0.5f * Screen.height;
            return new Vector3(x, y, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (position.x / Screen.width * 2 - 1) * orthographicSize * aspect;
            float y = (position.y / Screen.height * 2 - 1) * orthographicSize;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, NearClip)), transform.forward);
        }

        private static bool IsOn(Camera camera) => camera is not null && camera.enabled;
    }
}
