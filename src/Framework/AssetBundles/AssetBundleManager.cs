using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Loads bundles by name and keeps them while a loader holds them or they are resident.
    /// </summary>
    public class AssetBundleManager
    {
        private static AssetBundleManager _instance;

        private readonly Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();
        private readonly HashSet<string> _residents = new HashSet<string>();

        public static AssetBundleManager Instance => _instance ?? (_instance = new AssetBundleManager());

        /// <summary>
        /// Starts the login stage afresh: bundles of an earlier run that are gone are dropped.
        /// </summary>
        public IEnumerator Initialize_login()
        {
            var gone = new List<string>();
            foreach (var pair in _bundles)
            {
                if (pair.Value == null)
                {
                    gone.Add(pair.Key);
                }
            }
            gone.ForEach(name => _bundles.Remove(name));
            yield return null;
        }

        public void SetAssetBundleResident(string bundleName, bool resident)
        {
            if (resident)
            {
                _residents.Add(bundleName);
            }
            else
            {
                _residents.Remove(bundleName);
            }
        }

        public AssetBundle GetAssetBundle(string bundleName)
        {
            _bundles.TryGetValue(bundleName, out var bundle);
            return bundle != null ? bundle : null;
        }

        /// <summary>
        /// Loads the bundle at once when it is not loaded yet; null when the bundle or asset is missing.
        /// </summary>
        public T LoadAsset<T>(string bundleName, string assetName) where T : Object
        {
            var bundle = GetAssetBundle(bundleName);
            if (bundle == null)
            {
                bundle = AssetBundle.LoadFromFile(AssetBundleUtility.GetAssetBundlePath(bundleName));
                OnLoaded(bundleName, bundle);
            }
            return bundle != null ? bundle.LoadAsset<T>(assetName) : null;
        }

        /// <summary>
        /// A bundle already loaded gives a loader that does not wait.
        /// </summary>
        public BaseAssetBundleAsyncLoader LoadAssetBundleAsync(string bundleName)
        {
            var request = GetAssetBundle(bundleName) != null
                ? null
                : AssetBundle.LoadFromFileAsync(AssetBundleUtility.GetAssetBundlePath(bundleName));
            return new BaseAssetBundleAsyncLoader(this, bundleName, request);
        }

        internal void OnLoaded(string bundleName, AssetBundle bundle)
        {
            if (bundle == null)
            {
                Debug.LogError("AssetBundle not found: " + bundleName);
                return;
            }
            _bundles[bundleName] = bundle;
        }

        /// <summary>
        /// A bundle that is not resident is unloaded when its loader is disposed.
        /// </summary>
        internal void OnLoaderDisposed(string bundleName)
        {
            if (!_residents.Contains(bundleName) && _bundles.TryGetValue(bundleName, out var bundle))
            {
                _bundles.Remove(bundleName);
                bundle.Unload(false);
            }
        }
    }
}
