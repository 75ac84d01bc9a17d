/*
 * Tween effect for Lua, placed under UIEffectLayer, with its curve picked by an integer cast to
 * TweenCurve. Emit takes screen coordinates and converts both ends to world space through the
 * stage camera before the base Emit.
 */
using UnityEngine;
using XLua;
using ImmortalSword.Media;
using TT = SelmeTix.Tween;


namespace ImmortalSword.LuaApi
{
    [LuaCallCSharp(GenFlag.No)]
    public class UITweenEffect : TweenEffect
    {
        public UITweenEffect(int curve) : base(null, null, false)
        {
            // Needs UIEffectLayer to have run Awake first, because Transform reads its singleton.
            SetParent(UIEffectLayer.Transform);
            SetCurve((TweenCurve)curve);
        }

        private void SetCurve(TweenCurve curve)
        {
            switch (curve)
            {
                case TweenCurve.EaseIn:
                    SetCurve(TT.Curve.EaseIn);
                    break;
                case TweenCurve.EaseOut:
                    SetCurve(TT.Curve.EaseOut);
                    break;
                case TweenCurve.EaseInOut:
                    SetCurve(TT.Curve.EaseInOut);
                    break;
                // Any value outside the three easing curves, including an undefined integer, falls
                // back to Linear.
                default:
                    SetCurve(TT.Curve.Linear);
                    break;
            }
        }

        public void SetCurve(int curve)
        {
            SetCurve((TweenCurve)curve);
        }

        public void Emit(uint id, float fx, float fy, float tx, float ty, float duration)
        {
            var camera = UIEffectLayer.Camera;

            var fp = new Vector2(fx, fy);
            // The point goes in with z 0, and the z of the world result is dropped when it is
            // stored back in a Vector2.
            fp = camera.ScreenToWorldPoint(fp);

            var tp = new Vector2(tx, ty);
            tp = camera.ScreenToWorldPoint(tp);

            Emit(id, fp, tp, duration);
        }

        public void Clear()
        {
            base.Clear();
        }
    }
}
