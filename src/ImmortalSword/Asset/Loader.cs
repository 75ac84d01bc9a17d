using AssetBundles;
using ImmortalSword.Battle.Config;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Battle.Player;
using SelmeTix.Time;
using SelmeTix.Unity;
using UnityEngine;
using UnityEngine.U2D;

namespace ImmortalSword.Asset
{
    /// <summary>
    /// Loads the battle's assets from the "battle" bundle. Each call resets the result it is given
    /// (or makes one) and completes it with the asset, or null when the asset is missing, on the
    /// next frame as a bundle load would: the callers' coroutines rely on it (MonsterFactory's
    /// loading must not end inside its Awake). Effects and audio clips complete at once, for
    /// Effect and Audio play them in the same call.
    /// </summary>
    public static class Loader
    {
        private const string BundleName = "battle";

        public static YieldResult<BattleArgs> LoadBattleArgs(YieldResult<BattleArgs> result)
        {
            return Load("BattleArgs", result);
        }

        public static YieldResult<SpriteAtlas> LoadMonsterAtlas(YieldResult<SpriteAtlas> result)
        {
            return Load("MonsterAtlas", result);
        }

        // Monsters and props alike: T is the prefab's root unit (MonsterUnit, or PropUnit for "Buff").
        public static YieldResult<T> LoadMonster<T>(string kind, YieldResult<T> result) where T : Unit
        {
            return Load("Monster/" + kind, result);
        }

        public static YieldResult<FeatureView> LoadFeatureView(YieldResult<FeatureView> result)
        {
            return Load("FeatureView", result);
        }

        public static YieldResult<Transform> LoadSelectableMark(YieldResult<Transform> result)
        {
            return Load("SelectableMark", result);
        }

        public static YieldResult<Border> LoadMonsterBorder(string shape, YieldResult<Border> result)
        {
            return Load("Border/" + shape, result);
        }

        public static YieldResult<Animator> LoadHero(string model, YieldResult<Animator> result = null)
        {
            return Load("Hero/" + model, result);
        }

        public static YieldResult<Sword> LoadSword(string path, YieldResult<Sword> result)
        {
            return Load("Sword/" + path, result);
        }

        public static YieldResult<Sprite> LoadSeasonSprite(string seasonName, YieldResult<Sprite> result)
        {
            return Load("Season/" + seasonName, result);
        }

        // The asset name is the effect's path in the Lua effect table.
        public static YieldResult<GameObject> LoadEffect(string path, YieldResult<GameObject> result)
        {
            return Load(path, result, true);
        }

        // The asset name is the sound's path in the Lua sound table.
        public static YieldResult<AudioClip> LoadAudioClip(string path, YieldResult<AudioClip> result)
        {
            return Load(path, result, true);
        }

        private static YieldResult<T> Load<T>(string assetName, YieldResult<T> result, bool atOnce = false) where T : Object
        {
            result ??= new YieldResult<T>();
            result.Reset();

            var asset = AssetBundleManager.Instance.LoadAsset<Object>(BundleName, assetName);
            // A prefab is asked for by its root component.
            var value = asset is GameObject go && typeof(T) != typeof(GameObject) ? go.GetComponent<T>() : asset as T;
            if (value == null)
            {
                Debug.LogError($"Asset not found: {BundleName}/{assetName} ({typeof(T).Name})");
            }
            if (atOnce)
            {
                result.Complete(value);
            }
            else
            {
                Timer.SetTimeout(0f, () => result.Complete(value), true);
            }
            return result;
        }
    }
}
