/*
 * Manages an asset-bundle cache under persistentDataPath/dabolo. It writes downloaded bytes to
 * disk, optionally LZMA-decoding them, parses version files, compares two of them to list the
 * bundles to fetch, and loads an asset-to-bundle lookup table. A version file is text whose first
 * line is a '|'-separated head (time, count, hash and an optional zip flag), followed by
 * 'name,hash' lines. GetVersionDictionary folds head and entries into one string dictionary, which
 * NeedDownloadAssetBundle consumes. The lookup table is a single static dictionary:
 * LoadDictionaryFileFromLocal fills it from the file SaveDictionaryFile writes, and
 * GetAssetBundleNameByAssetName reads it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using SevenZip.Compression.LZMA;

namespace Game
{
    public class AssetFiles
    {
        /// <summary>
        /// Keyed by the first comma field of each dictionary-file line and valued by the second, so
        /// GetAssetBundleNameByAssetName maps an asset name to the stored text. Entries are only
        /// ever added, never removed.
        /// </summary>
        private static Dictionary<string, string> m_assetbundlename_assetnames = new Dictionary<string, string>();

        // root path
        public static string root_dir = Application.persistentDataPath;
        // version file path
        public static string version_path = root_dir + "/dabolo/asset_bundle_version.txt";
        static byte[] m_NewVersionFileContent = null;

        /// <summary>
        /// Maps a player platform to its bundle folder name. Every other value, including the
        /// editor platforms, gives null.
        /// </summary>
        public static string GetPlatformFolderForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.OSXWebPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                    return "WebPlayer";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                // Add more build targets for your own.
                // If you add more targets, don't forget to add the same platforms to GetPlatformFolderForAssetBundles(RuntimePlatform) function.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Splits on '\n' with empty entries removed, so blank lines vanish. Lines that do not give
        /// exactly two non-empty comma fields are logged and skipped. For example,
        /// 'hero.prefab,chars' stores key 'hero.prefab' with value 'chars', and 'a,,b' also counts
        /// as two fields because the empty one is dropped.
        /// </summary>
        static void LoadDictionaryFileInteral(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                Debug.LogError("no dictonary content");
                return;
            }

            string[] lines = content.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length > 0)
            {
                for (int i = 0; i < lines.Length; ++i)
                {
                    string line = lines[i];
                    string[] splits = line.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (splits.Length != 2)
                    {
                        Debug.LogError("error in dict content" + line);
                        continue;
                    }
                    // A key already in the table makes Dictionary.Add throw, which ends the parse
                    // at that line and propagates to the caller.
                    m_assetbundlename_assetnames.Add(splits[0], splits[1]);
                }
            }
        }

        /// <summary>
        /// Writes the bytes uncompressed to dabolo/dictionary_file.txt, the file
        /// LoadDictionaryFileFromLocal reads. SaveFileToLocalDisk creates the folder when needed,
        /// and its bool result is not passed on.
        /// </summary>
        public static void SaveDictionaryFile(WWW www_dic_file)
        {
            if (www_dic_file == null)
            {
                Debug.LogError("null dict file");
                return;
            }

            string root = root_dir + "/dabolo";
            string file_name = "dictionary_file.txt";
            SaveFileToLocalDisk(root, file_name, www_dic_file.bytes);
        }

        public static string GetAssetBundleNameByAssetName(string assetName)
        {
            if (m_assetbundlename_assetnames.ContainsKey(assetName))
            {
                return m_assetbundlename_assetnames[assetName];
            }
            // An unknown asset name gives an empty string, not null.
            return string.Empty;
        }

        public static string GetPlatformName()
        {
            // Under the editor, Application.platform is an editor value, which falls to the
            // default case, so this returns null there.
            return GetPlatformFolderForAssetBundles(Application.platform);
        }

        /// <summary>
        /// Resolves both paths and checks that the target starts with the base plus a trailing
        /// separator. As a result, '..' segments that climb out are rejected, and a sibling such as
        /// 'dabolo2' does not count as inside 'dabolo'. The comparison is ordinal, hence
        /// case-sensitive, and any exception from path resolution counts as outside.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            try
            {
                string full_base = Path.GetFullPath(baseDir + "/");
                if (!full_base.EndsWith(Path.DirectorySeparatorChar.ToString()) && !full_base.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    full_base += Path.DirectorySeparatorChar;
                }
                string full_path = Path.GetFullPath(path);
                return full_path.StartsWith(full_base, System.StringComparison.Ordinal);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes content to filePath/fileName, creating any subfolders named in fileName. Returns
        /// false for a name that escapes filePath, a folder or write error, or a compressed input
        /// shorter than its header. With compressed set, the first 5 bytes are read as LZMA decoder
        /// properties and the remaining bytes are decoded into the file; otherwise the bytes are
        /// copied as they are.
        /// </summary>
        public static bool SaveFileToLocalDisk(string filePath, string fileName, byte[] content, bool compressed = false)
        {
            if (!IsInsideDirectory(filePath, filePath + "/" + fileName))
            {
                Debug.LogError("Invalid file name: " + fileName);
                return false;
            }

            MemoryStream ms = new MemoryStream(content);
            string file_path = filePath;
            string file_name = fileName.Replace("\\", "/");
            // Example: 'ui/main/x.bundle' splits into 3 parts. Removing the last part's 8
            // characters leaves 'ui/main/', so file_path becomes filePath + "/ui/main/". Substring
            // runs on the unreplaced fileName, which has the same length, so backslashes survive
            // in the folder path.
            string[] splits = file_name.Split(new char[] { '/' });
            if (splits.Length > 1)
            {
                file_path += "/";
                file_path += fileName.Substring(0, fileName.Length - splits[splits.Length - 1].Length);
            }

            try
            {
                if (!Directory.Exists(file_path))
                {
                    Directory.CreateDirectory(file_path);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Create Directory Failed ! path : " + file_path);
                Debug.LogError(e);
                return false;
            }

            string file_total_name = filePath + "/" + fileName;
            Debug.Log("Saving file: " + file_total_name);

            try
            {
                // FileMode.Create truncates any existing file before writing. A failure after this
                // point, including the short-header return, leaves that file empty or partly
                // written.
                using (FileStream fs = new FileStream(file_total_name, FileMode.Create))
                {
                    if (compressed)
                    {
                        byte[] properties = new byte[5];
                        if (ms.Read(properties, 0, 5) != 5)
                        {
                            Debug.LogError("uncompress file failed: " + file_total_name);
                            return false;
                        }
                        else
                        {
                            Decoder coder = new Decoder();
                            coder.SetDecoderProperties(properties);
                            // The input size is the bytes left after the header; a 1005-byte
                            // payload, for example, decodes 1005 - 5 = 1000 bytes.
                            coder.Code(ms, fs, ms.Length - ms.Position, -1, null);
                            fs.Flush();
                            fs.Close();
                        }
                    }
                    else
                    {
                        ms.WriteTo(fs);
                        fs.Close();
                    }
                    ms.Close();
                    ms.Dispose();
                    ms = null;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("cache asset_bundle_version file failed:" + e + "\n" + e.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false after logging if File.Delete throws. DeleteVersionFile discards that
        /// result, so a failure shows only in the log.
        /// </summary>
        private static bool DeleteFile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (System.Exception e)
            {
                Debug.LogError("remove file " + path + "error: " + e);
                return false;
            }

            return true;
        }

        public static void DeleteVersionFile()
        {
            DeleteFile(version_path);
        }

        /// <summary>
        /// A failure to create the folder is only logged. Callers carry on, and the later write
        /// reports its own error.
        /// </summary>
        public static void CheckAndMakeDirectory()
        {
            string new_path = root_dir + "/dabolo";
            if (!Directory.Exists(new_path))
            {
                try
                {
                    Directory.CreateDirectory(new_path);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("create asset_bundle_version file path failed:" + e);
                }
            }
        }

        /// <summary>
        /// Targets the same file as version_path and writes it uncompressed.
        /// </summary>
        public static void SaveVersionFile(byte[] content)
        {
            CheckAndMakeDirectory();
            string root = root_dir + "/dabolo";
            string file_name = "asset_bundle_version.txt";
            SaveFileToLocalDisk(root, file_name, content);
        }

        /// <summary>
        /// Example: 'T|42|H\nui.bundle,abc\n' gives time=T, count=42, hash=H, zip=n and
        /// ui.bundle=abc, and the trailing empty line is skipped. Content without any '\n' gives
        /// null, and so does a head with other than 3 or 4 non-empty '|' fields.
        /// </summary>
        public static Dictionary<string, string> GetVersionDictionary(string content)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            string[] splits = content.Split('\n');
            if (splits.Length <= 1)
            {
                Debug.LogError("error in assetbundle version file, no content.");
                return null;
            }

            string headline = splits[0].Trim();
            string[] headsplits = headline.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (headsplits.Length == 4)
            {
                dictionary.Add("time", headsplits[0]);
                dictionary.Add("count", headsplits[1]);
                dictionary.Add("hash", headsplits[2]);
                dictionary.Add("zip", headsplits[3]);
            }
            else if (headsplits.Length == 3)
            {
                dictionary.Add("time", headsplits[0]);
                dictionary.Add("count", headsplits[1]);
                dictionary.Add("hash", headsplits[2]);
                dictionary.Add("zip", "n");
            }
            else
            {
                Debug.LogError("error in assetbundle version file head. " + headline);
                return null;
            }

            for (int i = 1; i < splits.Length; ++i)
            {
                if (string.IsNullOrEmpty(splits[i]))
                {
                    continue;
                }
                // Splits at the first comma only, so a value may itself contain commas. An entry
                // named like a head key such as 'time', or a repeated name, makes Add throw.
                string[] _name_hash = splits[i].Trim().Split(new char[] { ',' }, 2);
                if (_name_hash.Length != 2)
                {
                    Debug.LogError("error in new assetbundle version file . Hash128 doesn't exist : " + _name_hash[0].Trim());
                    continue;
                }

                dictionary.Add(_name_hash[0].Trim(), _name_hash[1].Trim());
            }

            return dictionary;
        }

        /// <summary>
        /// Returns null when the root folder or the version file is missing, or when
        /// GetVersionDictionary rejects the content.
        /// </summary>
        public static Dictionary<string, string> GetLocalVersionDictionary()
        {
            if (Directory.Exists(root_dir) && File.Exists(version_path))
            {
                using (StreamReader sr = new StreamReader(version_path))
                {
                    if (sr == null)
                    {
                        Debug.LogError("本地 Version 文件读取失败！");
                        sr.Close();
                        return null;
                    }

                    return GetVersionDictionary(sr.ReadToEnd());
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null if either head lacks time, count or hash, and an empty list when all three
        /// are equal. Otherwise it lists each non-head entry of versionNew that versionOld lacks or
        /// holds with a different value, and a null versionOld lists every entry. Example: old a=1,
        /// b=2 and new a=1, b=3, c=4 under a different hash give [b, c]. Names only in versionOld
        /// are never reported.
        /// </summary>
        public static List<string> NeedDownloadAssetBundle(Dictionary<string, string> versionNew, Dictionary<string, string> versionOld)
        {
            List<string> need_down_list = new List<string>();
            if (!versionNew.ContainsKey("time") || !versionNew.ContainsKey("count") || !versionNew.ContainsKey("hash"))
            {
                Debug.LogError("illeagle new version file, no head");
                return null;
            }
            if (versionOld != null)
            {
                if (!versionOld.ContainsKey("time") || !versionOld.ContainsKey("count") || !versionOld.ContainsKey("hash"))
                {
                    Debug.LogError("illeagle ole version file, no head");
                    return null;
                }
                // Equal heads end the check here without comparing any entries.
                if (versionOld["time"] == versionNew["time"] && versionOld["count"] == versionNew["count"] && versionOld["hash"] == versionNew["hash"])
                {
                    return need_down_list;
                }
            }
            foreach (KeyValuePair<string, string> pair in versionNew)
            {
                if (pair.Key == "time" || pair.Key == "count" || pair.Key == "hash" || pair.Key == "zip")
                {
                    continue;
                }
                else if (versionOld != null && versionOld.ContainsKey(pair.Key) && versionOld[pair.Key] == pair.Value)
                {
                    continue;
                }
                else
                {
                    need_down_list.Add(pair.Key);
                }
            }
            return need_down_list;
        }

        /// <summary>
        /// Adds the lines of dabolo/dictionary_file.txt to the shared table. StreamReader throws if
        /// the file is missing, and a second load throws on the keys already present.
        /// </summary>
        public static bool LoadDictionaryFileFromLocal()
        {
            string file_path = root_dir + "/dabolo/dictionary_file.txt";

            using (StreamReader sr = new StreamReader(file_path))
            {
                if (sr == null)
                {
                    return false;
                }

                LoadDictionaryFileInteral(sr.ReadToEnd());
                sr.Close();
            }
            return true;

        }

        /// <summary>
        /// Fails when the source is missing or file_name escapes dest_path. With compressed set, it
        /// reads the same 5-byte LZMA header layout as SaveFileToLocalDisk, and fails on a source
        /// shorter than that header.
        /// </summary>
        public static bool CopyFileInUnityEditorMode(string src_file, string dest_path, string file_name, bool compressed = false)
        {
            try
            {
                if (!File.Exists(src_file))
                {
                    return false;
                }

                if (!Directory.Exists(dest_path))
                {
                    Directory.CreateDirectory(dest_path);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("CopyFileInUnityEditorMode Failed ! File Name : " + src_file + " Error : " + e.StackTrace);
            }

            // Runs even when the folder step above threw, so a folder error surfaces as a copy
            // error here.
            try
            {
                if (!IsInsideDirectory(dest_path, dest_path + "/" + file_name))
                {
                    Debug.LogError("CopyFileInUnityEditorMode Failed ! Invalid File Name : " + file_name);
                    return false;
                }

                if (!compressed)
                {
                    // Overwrites any existing destination file.
                    File.Copy(src_file, dest_path + "/" + file_name, true);
                }
                else
                {
                    using (FileStream ms = new FileStream(src_file, FileMode.Open))
                    using (FileStream fs = new FileStream(dest_path + "/" + file_name, FileMode.Create))
                    {
                        byte[] properties = new byte[5];
                        if (ms.Read(properties, 0, 5) != 5)
                        {
                            Debug.LogError("uncompress file failed: " + src_file);
                            ms.Dispose();
                            return false;
                        }
                        else
                        {
                            Decoder coder = new Decoder();
                            coder.SetDecoderProperties(properties);
                            // Decodes straight from the source file stream, with the input size
                            // being the file length minus the 5 header bytes.
                            coder.Code(ms, fs, ms.Length - ms.Position, -1, null);
                            fs.Flush();
                            fs.Close();
                        }
                    }
                }

                return true;
            }
            catch (System.Exception e)
            {
                Debug.LogError("CopyFileInUnityEditorMode Failed ! File Name : " + src_file + " Error : " + e.StackTrace);
            }

            return false;
        }

    }
}
