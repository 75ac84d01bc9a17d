/*
 * On start, sets the attached camera's orthographic size to half the battle scene's configured
 * height, so the full height fits the screen vertically.
 */
using UnityEngine;
using ImmortalSword.Battle.Config;


namespace ImmortalSword.Battle
{
    public class AdaptedCamera : MonoBehaviour
    {
        private Camera _camera;

        private void Start()
        {
            _camera = GetComponent<Camera>();
            Adapt();
        }

        private void Adapt()
        {
            SceneConfig sceneConfig = BattleSystem.Args.scene;

            // 适配屏幕高度
            _camera.orthographicSize = sceneConfig.Size.y * 0.5f;
        }
    }
}
