/*
 * A single scene object, through StaticBehaviour, that exposes its transform and the "Stage
 * Camera" camera statically. Awake throws if that camera object is missing, and SetVisible toggles
 * the whole layer.
 */
using System;
using UnityEngine;
using SelmeTix.Unity;


namespace ImmortalSword.LuaApi
{
    public class UIEffectLayer : StaticBehaviour<UIEffectLayer>
    {
        private Transform _trans;
        private Camera _camera;


        public static Transform Transform => Inst._trans;
        public static Camera Camera => Inst._camera;


        protected override void Awake()
        {
            base.Awake();
            _trans = transform;

            var go = GameObject.Find("Stage Camera");
            if (go)
            {
                _camera = go.GetComponent<Camera>();
            }
            else
            {
                throw new Exception("Cannot find 'Stage Camera' in scene");
            }
        }

        public static void SetVisible(bool visible)
        {
            Transform.gameObject.SetActive(visible);
        }
    }
}
