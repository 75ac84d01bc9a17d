/*
 * Defines physics layer indices and bit masks for collision filtering, plus a MonoBehaviour that
 * survives scene loads. It holds static app and resource version strings and a graphics config
 * created on first read. It forwards application pause events to a Lua-side main proxy that is
 * looked up on first use.
 */
using System;
using ImmortalSword.Battle.Config;
using ImmortalSword.XLua.Interface;
using Native;
using UnityEngine;

namespace ImmortalSword
{
    public static class CustomLayer
    {
        //是否穿过墙壁障碍物
        public static readonly int Wall = LayerMask.NameToLayer("Wall");
        public static readonly int Sword = LayerMask.NameToLayer("Sword");
        public static readonly int Monster = LayerMask.NameToLayer("Monster");
        public static readonly int Prop = LayerMask.NameToLayer("Prop");

        public static readonly int Hero = LayerMask.NameToLayer("Hero");
        public static readonly int Recycle = LayerMask.NameToLayer("Recycle");

        //需要碰撞检测的层
        public static readonly int TouchMask = 1 << Wall;

        //镜面反射
        public static readonly int ReflectMask = ((1 << Wall) | (1 << Monster));

        //碰撞检测 狗粮箱 幸运草
        public static readonly int HitMask = ReflectMask | (1 << Recycle) | ( 1 << Prop);

        public static readonly int MonsterMask = 1 << Monster;
    }

    public class Game : MonoBehaviour
    {
        public static String AppVersion { get; set; }
        public static string ResVersion { get; set; }

        private IMainProxy _mainProxy;


        private static GraphicsConfig _graphicsConfig;

        private IMainProxy MainProxy
        {
            get
            {
                // A failed lookup yields null, so the lookup is retried on every access and the ?.
                // at the pause call simply skips forwarding.
                if (_mainProxy == null)
                {
                    _mainProxy = LuaInterfaceHelper.GetMainProxy();
                }

                return _mainProxy;
            }
        }

        private void Awake()
        {
            // Keeps this object alive across scene changes so pause events keep reaching the Lua
            // proxy.
            DontDestroyOnLoad(gameObject);
        }

        public static GraphicsConfig GraphicsConfig => _graphicsConfig ?? (_graphicsConfig = new GraphicsConfig());

        private void OnApplicationPause(bool isPaused)
        {
            MainProxy?.OnApplicationPause(isPaused);
        }
    }
}
