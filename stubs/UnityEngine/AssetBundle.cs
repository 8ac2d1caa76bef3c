// Stand-in for Unity asset bundles: the downloaded bundle is a zip archive of text files, each loaded as a TextAsset.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal List<TextAsset> m_assets = new List<TextAsset>();
        public Object[] LoadAllAssets() => m_assets.ToArray();
        /// <summary>
        /// Unload here empties the asset list whatever the argument, while Unity's Unload(true)
        /// also destroys the objects already loaded.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => m_assets.Clear();
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        public static AssetBundle GetContent(UnityWebRequest request)
        {
            byte[] bytes = request.downloadHandler?.data;
            if (request.error != null || bytes == null) return null;
            var bundle = new AssetBundle();
            using var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read);
            foreach (ZipArchiveEntry e in zip.Entries)
            {
                if (e.FullName.EndsWith("/")) continue;
                using var r = new StreamReader(e.Open());
                bundle.m_assets.Add(new TextAsset(r.ReadToEnd()) { name = Path.GetFileNameWithoutExtension(e.Name) });
            }
            return bundle;
        }
    }
}
