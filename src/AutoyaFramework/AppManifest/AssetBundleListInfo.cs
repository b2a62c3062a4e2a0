/*
 * Serializable record describing an asset bundle list: its identity, download URL and version,
 * each kept as a public serialized string.
 */
using UnityEngine;

namespace AutoyaFramework.AppManifest
{
    [System.Serializable]
    public class AssetBundleListInfo
    {
        [SerializeField]
        public string listIdentity;
        [SerializeField]
        public string listDownloadUrl;
        [SerializeField]
        public string listVersion;
    }
}
