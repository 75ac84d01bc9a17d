using System.IO;
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Where bundles live: shipped ones under the streaming assets, downloaded ones under the
    /// persistent data folder, which wins when it holds the bundle.
    /// </summary>
    public static class AssetBundleUtility
    {
        private const string AssetBundlesFolder = "AssetBundles";

        /// <summary>
        /// Null gives the persistent data folder itself.
        /// </summary>
        public static string GetPersistentDataPath(string relativePath)
        {
            return relativePath == null
                ? Application.persistentDataPath
                : Path.Combine(Application.persistentDataPath, relativePath);
        }

        public static string GetAssetBundlePath(string bundleName)
        {
            string downloaded = GetPersistentDataPath(Path.Combine(AssetBundlesFolder, bundleName));
            if (File.Exists(downloaded) || Directory.Exists(downloaded))
            {
                return downloaded;
            }

            return Path.Combine(Application.streamingAssetsPath, AssetBundlesFolder, bundleName);
        }
    }
}
