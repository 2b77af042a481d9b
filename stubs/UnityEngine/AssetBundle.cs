// Stand-in for the Unity engine's asset bundles: a bundle is a zip archive whose entry names are
// the asset names, and each asset loads as a TextAsset holding the entry's bytes.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> m_Assets = new Dictionary<string, byte[]>();

        /// <summary>
        /// Null when there is no such file.
        /// </summary>
        public static AssetBundle CreateFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            using (ZipArchive zip = ZipFile.OpenRead(path))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    using (Stream stream = entry.Open())
                    using (MemoryStream content = new MemoryStream())
                    {
                        stream.CopyTo(content);
                        bundle.m_Assets[entry.FullName] = content.ToArray();
                    }
                }
            }
            return bundle;
        }

        public Object LoadAsset(string name)
        {
            byte[] content;
            return m_Assets.TryGetValue(name, out content) ? new TextAsset(content) : null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; private set; }
    }
}
