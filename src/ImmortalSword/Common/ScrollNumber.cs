/*
 * Shows an integer on a TextMesh and can animate it toward a new value. TweenTo records the
 * displayed value and the target, then plays a linear tween whose callback interpolates between
 * them and writes the text through LargeNumber. SetValue jumps to a value without animation.
 * Disabling the object interrupts a running tween, leaving the last value it showed.
 */
using System;
using UnityEngine;
using SelmeTix.Tween;


namespace ImmortalSword.Common
{
    [RequireComponent(typeof(TextMesh))]
    public class ScrollNumber : MonoBehaviour
    {
        private const float MaxDuration = 0.5f;  // 最大数值滚动时间(s)
        private const float TweenSpeed = 0.1f;   // 每秒数值滚动频率

        private int _value;                      // 数值
        private int _tweenStart;                 // 数值滚动初始值
        private int _tweenEnd;                   // 数值滚动终止值
        private float _initSize;                 // 字号

        private TextMesh _textMesh;
        private ITweenPlayer _tweenPlayer;


        public bool Active
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }


        /// <summary>
        /// 设置TextMesh文本
        /// </summary>
        private void SetText(int val)
        {
            var text = LargeNumber.Dispose(val);
            // Text of five or more characters is drawn at 85% of the starting size, so it stays
            // within the same width.
            _textMesh.characterSize = text.Length >= 5 ? _initSize * 0.85f : _initSize;
            _textMesh.text = text;
        }


        /// <summary>
        /// 动画回调
        /// </summary>
        /// <param name="x">当前进度</param>
        private void UpdateTween(float x)
        {
            // LerpUnclamped's result is truncated toward zero by the int cast.
            _value = (int)Mathf.LerpUnclamped(_tweenStart, _tweenEnd, x);
            SetText(_value);
        }


        private void Awake()
        {
            _textMesh = GetComponent<TextMesh>();

            _tweenPlayer = SimpleTween.Linear(UpdateTween, MaxDuration);
            // The TextMesh's size at Awake is the baseline for every later resize.
            _initSize = _textMesh.characterSize;
        }


        private void OnDisable()
        {
            if (_tweenPlayer.IsPlaying)
            {
                _tweenPlayer.Interrupt();
            }
        }


        /// <summary>
        /// 滚动到指定数值
        /// </summary>
        /// <param name="value">数值</param>
        public void TweenTo(int value)
        {
            // Starts from the last displayed value, so a retarget during a tween continues from
            // the number on screen.
            _tweenStart = _value;
            _tweenEnd = value;

            // Duration is 0.1 s per unit of difference, capped at 0.5 s: going from 7 to 10 takes
            // 0.3 s, and any jump of 5 or more takes 0.5 s.
            var duration = Mathf.Min(Math.Abs(_tweenEnd - _tweenStart) * TweenSpeed, MaxDuration);

            _tweenPlayer.Play(30f, false, duration);
        }


        /// <summary>
        /// 立即重置到指定数值
        /// </summary>
        /// <param name="value">数值</param>
        public void SetValue(int value)
        {
            _value = value;
            SetText(_value);
        }
    }
}
