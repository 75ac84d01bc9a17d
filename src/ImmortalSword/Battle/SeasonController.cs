/*
 * Drives the battle background's season sprite and its season particle effect. OnEnable resets to
 * spring and, if switching is enabled, starts an interval timer that cycles spring to winter with
 * a cross-fade. Night is entered only through EnterBossNight and stops the cycle until
 * ExitBossNight picks a random daytime season. Sprites are looked up per season index and loaded
 * by coroutine when the slot is empty. The effect depends on a static enable flag and on a quality
 * level read from PlayerPrefs and updated by the "EVENT_QUALITY" message. Static setters reach the
 * live instance through _instance, or just store the flag for the next enable.
 */
using System;
using System.Collections;
using ImmortalSword.Asset;
using ImmortalSword.Media;
using SelmeTix.Time;
using UnityEngine;

namespace ImmortalSword.Battle
{
    public class SeasonController : MonoBehaviour
    {
        public int switchInterval = 60;
        public SpriteRenderer backSeasonRenderer;
        public SpriteRenderer foreSeasonRenderer;
        
        /// <summary>
        /// These are indexed by the season constants 0–4; _spriteCaches is sized to match.
        /// </summary>
        private readonly string[] _seasonNames = new[] {"spring", "summer", "autumn", "winter", "night"};
        private static readonly int ID_ChangeAlpha = Animator.StringToHash("ChangeAlpha");

        /// <summary>
        /// Only quality 1 suppresses season effects; every other value allows them.
        /// </summary>
        private const int QualityLow = 1;
        
        // 季节常量值
        private const int SeasonSpring = 0;
        private const int SeasonSummer = 1;
        private const int SeasonAutumn = 2;
        private const int SeasonWinter = 3;
        private const int SeasonNight = 4;

        // 季节粒子特效
        private const uint SpringEffect = 101;
        private const uint AutumnEffect = 102;
        private const uint WinterEffect = 103;
        
        
        /// <summary>
        /// These are static so the static setters can record a choice while no instance exists; the
        /// next OnEnable and DisplaySeason then use it.
        /// </summary>
        private static bool _seasonEffectEnable = true;
        private static bool _seasonSwitchEnable = true;
        private static SeasonController _instance;

        private Animator _switchAnim;
        private UnityEngine.U2D.SpriteAtlas _headAtlas;

        /// <summary>
        /// 0 means no interval is running. StartSwitch creates one only in that state, so it never
        /// stacks a second timer.
        /// </summary>
        private uint _switchTimer;
        private int _season;
        /// <summary>
        /// The handle of the playing effect; 0 means none, which is what IsEffectPlaying tests.
        /// </summary>
        private uint _effect;
        private int _quality;

        public bool IsNight => _season == SeasonNight;
        
        private Action _switchSeasonAction;
        private Delegate _delegateQualityChange;
        private Sprite[] _spriteCaches;
        
        private void Awake()
        {
            _instance = this;
            _spriteCaches = new Sprite[_seasonNames.Length];
            _switchAnim = GetComponent<Animator>();
            // The delegates are built once, so the object registered in Start is the same one
            // removed in OnDestroy, and each StartSwitch reuses the same action.
            _switchSeasonAction = SwitchSeason;
            _delegateQualityChange = new Action<int>(OnQualityChange);
        }

        private void Start()
        {
            XLuaMessenger.AddListener("EVENT_QUALITY", _delegateQualityChange);
        }

        public void OnDestroy()
        {
            XLuaMessenger.RemoveListener("EVENT_QUALITY", _delegateQualityChange);
            _delegateQualityChange = null;
        }

        private void OnEnable()
        {
            // This defaults to 2 when no preference is saved, which allows effects.
            _quality = PlayerPrefs.GetInt("Quality", 2);
            // Every enable restarts at spring and swaps the sprite directly without a fade.
            _season = SeasonSpring;
            DisplaySeason(false);
            
            if (_seasonSwitchEnable)
            {
                StartSwitch();
            }
        }
        
        private void RandomSeason(bool crossFade)
        {
            // The integer Random.Range excludes its upper bound, so the result is 0–3 and never
            // night.
            _season = UnityEngine.Random.Range(0, SeasonNight);
            DisplaySeason(crossFade);
        }

        private void OnDisable()
        {
            StopSwitch();
            if (IsEffectPlaying)
            {
                StopSeasonEffect();
            }
        }
        
        private void OnApplicationQuit()
        {
            StopSwitch();
            if (IsEffectPlaying)
            {
                StopSeasonEffect();
            }
        }
        
        private void StartSwitch()
        {
            if (_switchTimer == 0)
            {
                _switchTimer = Timer.SetInterval(switchInterval, _switchSeasonAction, false);
            }
        }

        private void StopSwitch()
        {
            if (_switchTimer > 0)
            {
                Timer.CancelInterval(ref _switchTimer);
            }
        }
        
        private void SwitchSeason()
        {
            if (_season == SeasonNight)
            {
                return;
            }

            // Steps wrap over the four daytime seasons: autumn 2 → winter 3 → (3+1)%4 = 0, which
            // is spring. At night the timer keeps firing but returns early.
            _season = (_season + 1) % SeasonNight;
            DisplaySeason(true);
        }

        private void OnQualityChange(int quality)
        {
            _quality = quality;
            UpdateQuality();
        }
        
        /// <summary>
        /// Summer and night have no effect id and yield 0, which PlaySeasonEffect treats as "no
        /// effect".
        /// </summary>
        private uint GetEffectId()
        {
            switch (_season)
            {
                case SeasonWinter: return WinterEffect;
                case SeasonSpring: return SpringEffect;
                case SeasonAutumn: return AutumnEffect;
                default: return 0;
            }
        }

        private bool IsEffectPlaying => _effect != 0;
        
        private void PlaySeasonEffect()
        {
            // Any current effect is stopped first so only one handle is tracked. Switching to
            // summer or night therefore leaves no effect playing.
            if (IsEffectPlaying)
            {
                StopSeasonEffect();
            }

            uint effectId = GetEffectId();
            if (effectId == 0)
            {
                return;
            }
            
            _effect = EffectUtils.PlayOnEffectLayer(effectId, Vector3.zero);
        }

        private void StopSeasonEffect()
        {
            Effect.StopEmit(_effect);
            _effect = 0;
        }
        
        private void DisplaySeason(bool crossFade)
        {
            Sprite sprSeason = _spriteCaches[_season];
            // An empty slot defers the display to the LoadAndShow coroutine, so the sprite and
            // effect change a frame or more later.
            if (sprSeason == null)
            {
                string seasonName = _seasonNames[_season];
                StartCoroutine(LoadAndShow(seasonName, crossFade));
            }
            else
            {
                DisplaySeason(sprSeason, crossFade);
            }
        }
        
        private void DisplaySeason(Sprite sprSeason, bool crossFade)
        {
            if (crossFade)
            {
                Sprite sprFore = foreSeasonRenderer.sprite;
                CrossFadeSeason(sprFore, sprSeason);
            }
            else
            {
                foreSeasonRenderer.sprite = sprSeason;
            }
            
            // When effects are disabled or quality is low, an effect that is already playing is
            // left as it is here.
            if (_seasonEffectEnable && _quality != QualityLow)
            {
                PlaySeasonEffect();
            }
        }

        /// <summary>
        /// When an instance exists, the internal setter starts or stops the timer right away.
        /// Otherwise only the flag changes, and OnEnable acts on it.
        /// </summary>
        public static void SetSeasonSwitchEnable(bool enable)
        {
            if (_instance)
            {
                _instance.SetSeasonSwitchEnableInternal(enable);
            }
            else
            {
                _seasonSwitchEnable = enable;
            }
        }
        
        private void SetSeasonSwitchEnableInternal(bool enable)
        {
            // The early return for an unchanged value keeps Start/StopSwitch from running twice.
            // The branch below tests the old value, so a move from on to off stops the timer.
            if (_seasonSwitchEnable == enable)
            {
                return;
            }

            if (_seasonSwitchEnable)
            {
                StopSwitch();
            }
            else
            {
                StartSwitch();
            }
            
            _seasonSwitchEnable = enable;
        }
        
        public static void SetSeasonEffectEnable(bool enable)
        {
            if (_instance)
            {
                _instance.SetSeasonEffectEnableInternal(enable);
            }
            else
            {
                _seasonEffectEnable = enable;
            }
        }

        private void SetSeasonEffectEnableInternal(bool enable)
        {
            if (_seasonEffectEnable == enable)
            {
                return;
            }

            // On low quality this only records the flag; UpdateQuality starts the effect later if
            // quality rises.
            bool qualityEnable = _quality != QualityLow;
            if (_seasonEffectEnable)
            {
                if (qualityEnable && IsEffectPlaying)
                {
                    StopSeasonEffect();
                }
            }
            else if (qualityEnable && !IsEffectPlaying)
            {
                PlaySeasonEffect();
            }
            
            _seasonEffectEnable = enable;
        }

        public void DisableSeasonEffect()
        {
            // This only clears the flag; unlike SetSeasonEffectEnable, it does not stop an effect
            // that is already playing.
            _seasonEffectEnable = false;
        }

        public void EnterBossNight()
        {
            // Night has no effect id, so DisplaySeason stops the current particle effect and plays
            // none.
            _season = SeasonNight;
            DisplaySeason(true);
        }

        public void ExitBossNight()
        {
            RandomSeason(true);
        }

        private void UpdateQuality()
        {
            // Quality changes only start or stop the effect: it starts when allowed and missing,
            // and stops when quality drops to low.
            bool qualityEnable = _quality != QualityLow;

            if (_seasonEffectEnable && qualityEnable && !IsEffectPlaying)
            {
                PlaySeasonEffect();
            }
            else if (!qualityEnable && IsEffectPlaying)
            {
                StopSeasonEffect();
            }
        }
        
        private IEnumerator LoadAndShow(string seasonName, bool crossFade)
        {
            var result = Loader.LoadSeasonSprite(seasonName, null);
            yield return result;
            DisplaySeason(result.Value, crossFade);
        }

        private void CrossFadeSeason(Sprite oldSeason, Sprite newSeason)
        {
            // The outgoing sprite moves to the back renderer, and the ChangeAlpha state replays
            // from time 0 to fade between the two.
            backSeasonRenderer.sprite = oldSeason;
            foreSeasonRenderer.sprite = newSeason;
            _switchAnim.Play(ID_ChangeAlpha, 0, 0f);
        }
    }
}
