// Part of the game server's stand-in: makes the content that the server and the app's
// StreamingAssets hold from plain files, as the game's build would.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SharpCompress.Compressors.LZMA;

namespace GameServer
{
    /// <summary>
    /// Files are copied as they are, and folders packed in the same way. A folder named *.unity3d
    /// becomes a bundle: a zip archive whose entries are its files. A folder that holds
    /// version_head.txt ("time|zip") also gets logic_script_dll.unity3d (the built
    /// Dabolo_logicScript.dll as the asset "Dabolo_logicScript"), the manifest named after the
    /// folder, and asset_bundle_version.txt: "time|count|hash|zip", then "name,hash,size" a bundle.
    /// The bundles are LZMA-coded when zip is "c", the manifest always.
    /// </summary>
    public static class ContentPacker
    {
        public static void Pack(string plainFolder, string outFolder)
        {
            Directory.CreateDirectory(outFolder);
            foreach (string file in Directory.GetFiles(plainFolder).Where(f => Path.GetFileName(f) != "version_head.txt"))
            {
                File.Copy(file, Path.Combine(outFolder, Path.GetFileName(file)), true);
            }
            foreach (string folder in Directory.GetDirectories(plainFolder).Where(f => !f.EndsWith(".unity3d")))
            {
                Pack(folder, Path.Combine(outFolder, Path.GetFileName(folder)));
            }
            string head = Path.Combine(plainFolder, "version_head.txt");
            if (!File.Exists(head))
            {
                return;
            }
            string[] timeZip = File.ReadAllText(head).Trim().Split('|');
            SortedDictionary<string, byte[]> bundles = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
            foreach (string folder in Directory.GetDirectories(plainFolder, "*.unity3d"))
            {
                bundles[Path.GetFileName(folder)] = Zip(Directory.GetFiles(folder).ToDictionary(f => Path.GetFileName(f), File.ReadAllBytes));
            }
            byte[] dll = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Dabolo_logicScript.dll"));
            bundles["logic_script_dll.unity3d"] = Zip(new Dictionary<string, byte[]> { { "Dabolo_logicScript", dll } });

            StringBuilder lines = new StringBuilder();
            foreach (KeyValuePair<string, byte[]> bundle in bundles)
            {
                byte[] file = timeZip[1] == "c" ? Lzma(bundle.Value) : bundle.Value;
                File.WriteAllBytes(Path.Combine(outFolder, bundle.Key), file);
                lines.Append(bundle.Key + "," + Hash(file) + "," + file.Length + "\n");
            }
            byte[] list = Encoding.UTF8.GetBytes(lines.ToString());
            string platform = Path.GetFileName(Path.GetFullPath(outFolder).TrimEnd('/'));
            File.WriteAllBytes(Path.Combine(outFolder, platform), Lzma(Zip(new Dictionary<string, byte[]> { { "AssetBundleManifest", list } })));
            File.WriteAllText(Path.Combine(outFolder, "asset_bundle_version.txt"),
                timeZip[0] + "|" + bundles.Count + "|" + Hash(list) + "|" + timeZip[1] + "\n" + lines);
        }

        /// <summary>
        /// 5 LZMA property bytes, then the coded data with an end marker and no length field.
        /// </summary>
        public static byte[] Lzma(byte[] content)
        {
            MemoryStream coded = new MemoryStream();
            using (LzmaStream lzma = new LzmaStream(new LzmaEncoderProperties(true), false, coded))
            {
                coded.Write(lzma.Properties, 0, 5);
                lzma.Write(content, 0, content.Length);
            }
            return coded.ToArray();
        }

        // Entries in name order with a fixed time, so that the same files give the same bundle.
        static byte[] Zip(Dictionary<string, byte[]> entries)
        {
            MemoryStream zip = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, byte[]> entry in entries.OrderBy(e => e.Key, StringComparer.Ordinal))
                {
                    ZipArchiveEntry zipEntry = archive.CreateEntry(entry.Key);
                    zipEntry.LastWriteTime = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using (Stream stream = zipEntry.Open())
                    {
                        stream.Write(entry.Value, 0, entry.Value.Length);
                    }
                }
            }
            return zip.ToArray();
        }

        static string Hash(byte[] content)
        {
            return Convert.ToHexString(MD5.HashData(content)).ToLowerInvariant();
        }
    }
}
