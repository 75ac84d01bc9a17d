using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Waits while its bundle loads (no request: the bundle was already loaded); disposing it lets
    /// the manager unload a bundle that is not resident.
    /// </summary>
    public class BaseAssetBundleAsyncLoader : CustomYieldInstruction
    {
        private readonly AssetBundleManager _manager;
        private readonly string _bundleName;
        private AssetBundleCreateRequest _request;

        internal BaseAssetBundleAsyncLoader(AssetBundleManager manager, string bundleName, AssetBundleCreateRequest request)
        {
            _manager = manager;
            _bundleName = bundleName;
            _request = request;
        }

        public override bool keepWaiting
        {
            get
            {
                if (_request == null)
                {
                    return false;
                }
                if (!_request.isDone)
                {
                    return true;
                }

                _manager.OnLoaded(_bundleName, _request.assetBundle);
                _request = null;
                return false;
            }
        }

        public void Dispose()
        {
            _manager.OnLoaderDisposed(_bundleName);
        }
    }
}
