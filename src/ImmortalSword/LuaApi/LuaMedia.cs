/*
 * Exposes camera, audio and effect controls to Lua through xLua, each method a direct forward to
 * BattleSystem.Camera, the Audio class, Effect or UIEffectLayer. Volume and on/off settings are
 * stored as Audio properties rather than passed through any object held by Lua. The PlayEffect
 * overloads return the uint produced by Effect.PlayOnParent, which is the kind of value that
 * StopEffect and StopEmitEffect take to end a given effect.
 */
using ImmortalSword.Media;
using UnityEngine;
using XLua;

namespace ImmortalSword.LuaApi
{
    [LuaCallCSharp]
    public static class LuaMedia
    {
        #region Camera

        /// <summary>
        /// Sets the enabled flag of the object held in BattleSystem.Camera.
        /// </summary>
        public static void SetBattleCameraEnable(bool enable)
        {
            Battle.BattleSystem.Camera.enabled = enable;
        }
        
        #endregion
        
        #region Audio

        public static void SetMusicVolume(float value)
        {
            Audio.MusicVolume = value;
        }

        public static void SetSoundVolume(float value)
        {
            Audio.SoundVolume = value;
        }

        public static void SetVoiceVolume(float value)
        {
            Audio.VoiceVolume = value;
        }

        /// <summary>
        /// PlaySound entry
        /// </summary>
        public static void PlaySound(uint id)
        {
            // Sounds requested from Lua always go to SoundLayer.Default.
            Audio.PlaySound(id, SoundLayer.Default);
        }

        public static void PlayVoice(uint id)
        {
            Audio.PlayVoice(id);
        }

        public static void SetMusicOn(bool enabled)
        {
            Audio.MusicOn = enabled;
        }
        
        public static void SetSoundOn(bool enabled)
        {
            Audio.SoundOn = enabled;
        }

        public static void PauseMusic()
        {
            Audio.PauseMusic();
        }

        public static void ResumeMusic()
        {
            Audio.ResumeMusic();
        }

        #endregion

        #region Effect

        /// <summary>
        /// The id and preheat count reach Effect.Preheat unchanged.
        /// </summary>
        public static void PreloadEffect(uint id, int preheat) 
        {
            Effect.Preheat(id, preheat);
        }

        /// <summary>
        /// The four overloads differ in how many of position, rotation and scale they pass; the
        /// shorter forms take whatever defaults Effect.PlayOnParent applies.
        /// </summary>
        public static uint PlayEffect(uint id, Transform parent, Vector3 pos, Quaternion rot, Vector3 sca)
        {
            return Effect.PlayOnParent(id, parent, pos, rot, sca);
        }

        public static uint PlayEffect(uint id, Transform parent, Vector3 pos, Quaternion rot)
        {
            return Effect.PlayOnParent(id, parent, pos, rot);
        }

        public static uint PlayEffect(uint id, Transform parent, Vector3 pos)
        {
            return Effect.PlayOnParent(id, parent, pos);
        }

        public static uint PlayEffect(uint id, Transform parent)
        {
            return Effect.PlayOnParent(id, parent);
        }

        /// <summary>
        /// Calls Effect.Stop, while StopEmitEffect calls Effect.StopEmit; TweenEffect uses the
        /// StopEmit form when a flight ends.
        /// </summary>
        public static void StopEffect(uint entity)
        {
            Effect.Stop(entity);
        }

        public static void SetUIEffectLayerVisible(bool visible)
        {
            UIEffectLayer.SetVisible(visible);
        }
        
        public static void StopEmitEffect(uint entity)
        {
            Effect.StopEmit(entity);
        }
        #endregion
    }
}
