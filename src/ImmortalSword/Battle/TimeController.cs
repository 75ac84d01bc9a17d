/*
 * Owns the battle's Time.timeScale. The requested scale is kept in _timeScale so pausing can force
 * 0 and resuming can restore it. While not paused and after OnEmitStart, Update counts left-button
 * releases that are not on FairyGUI UI into a click chain, which breaks after more than
 * _effectiveInterval unscaled seconds without a click. Round start and game release end that phase
 * and reset the scale to 1.
 */
using UnityEngine;

namespace ImmortalSword.Battle
{
    /// <summary>
    /// 战斗期间的时间控制
    /// </summary>
    public class TimeController : MonoBehaviour
    {
        private float _gameTimeScale = 1.5f;
        private float _timeScale;
        private bool _isPause;
        private bool _isAniming;
        
        /// <summary>
        /// The longest gap, in unscaled seconds, between clicks that still counts as the same
        /// chain.
        /// </summary>
        private float _effectiveInterval = 1f;
        private float _preClickTime;
        private float _clickCount;
        
        public void Update()
        {
            if (_isPause)
            {
                return;
            }
            
            if (!_isAniming)
            {
                return;
            }
            
            // 计数判断
            if (Input.GetMouseButtonUp(0) && !FairyGUI.Stage.isTouchOnUI)
            {
                // Unscaled time keeps chain timing independent of the current time scale. For
                // example, clicks at 10.0, 10.6 and 11.9 give counts 1, 2 and then 1.
                float now = Time.unscaledTime;
                if (now - _preClickTime > _effectiveInterval)
                {
                    _clickCount = 1;
                }
                else
                {
                    _clickCount += 1;
                }
                _preClickTime = now;
            }
            else
            {
                // 是否有超过间隔未点击，有则清空
                if (Time.unscaledTime - _preClickTime > _effectiveInterval)
                {
                    _clickCount = 0;
                }
            }
        }

        public void Initialize()
        {
            // This sets only the stored scale; Time.timeScale is left unchanged until SetTimeScale
            // or OnGameResume.
            _timeScale = 1f;
        }
        
        public void SetTimeConfig(float gameTimeScale)
        {
            _gameTimeScale = gameTimeScale;
        }

        public void OnRoundStart()
        {
            _isAniming = false;
            SetTimeScale(1f);
        }

        public void OnEmitStart()
        {
            _isAniming = true;
        }
        
        public void OnGameRelease()
        {
            _isAniming = false;
            SetTimeScale(1f);
        }
        
        public void OnGameResume()
        {
            _isPause = false;
            Time.timeScale = _timeScale;
        }
        
        public void OnGamePause()
        {
            _isPause = true;
            Time.timeScale = 0;
        }

        public void SetTimeScale(float value)
        {
            // Repeating the current value does nothing. While paused, a new value is only stored;
            // for example, SetTimeScale(2) during a pause keeps Time.timeScale at 0 until
            // OnGameResume applies 2.
            if (Mathf.Approximately(_timeScale, value))
            {
                return;
            }

            _timeScale = value;
            if (!_isPause)
            {
                // 战斗系统暂停，不改变timeScale
                Time.timeScale = value;
            }
        }
    }
}
