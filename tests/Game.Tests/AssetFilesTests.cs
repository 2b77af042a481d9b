/*
 * Checks the AssetFiles helpers without the scene: it parses, saves and deletes the bundle version
 * file, chooses which bundles to download, loads the asset-name dictionary, writes or copies files
 * under a folder with optional LZMA decoding, and names the platform folder. Every file goes under
 * Launcher.Root in the temp folder, which Launcher's module initializer also uses for the
 * persistent and StreamingAssets paths. AssetFiles keeps state for the whole process, so
 * dictionary names carry a prefix of their own and the platform is set back to Android after each
 * change.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AssetFilesTests
    {
        static byte[] Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Joins a head line and bundle lines with newlines, so the head always ends in a line end,
        /// which the parser needs because a head alone without one gives null. A null result fails
        /// the test at once.
        /// </summary>
        static Dictionary<string, string> Version(string head, params string[] bundles)
        {
            Dictionary<string, string> version = AssetFiles.GetVersionDictionary(head + "\n" + string.Join("\n", bundles));
            Assert.NotNull(version);
            return version;
        }

        [Fact]
        public void TheVersionFileSavedIsReadBackUntilDeleted()
        {
            // The head's four fields become time, count, hash and zip. Each bundle line is keyed
            // by its name, and its value is the trimmed text after the first comma, so " hb,1,2 "
            // becomes "hb,1,2". The blank line adds nothing.
            AssetFiles.SaveVersionFile(Bytes("t1|2|h1|c\na.unity3d,ha,10\n\nb.unity3d, hb,1,2 \n"));
            Dictionary<string, string> local = AssetFiles.GetLocalVersionDictionary();
            Assert.Equal(new Dictionary<string, string> { { "time", "t1" }, { "count", "2" }, { "hash", "h1" }, { "zip", "c" },
                { "a.unity3d", "ha,10" }, { "b.unity3d", "hb,1,2" } }, local);
            AssetFiles.DeleteVersionFile();
            // Once the file is deleted, the local dictionary is null rather than empty.
            Assert.Null(AssetFiles.GetLocalVersionDictionary());
        }

        [Theory]
        [InlineData("t|3|h\n", "n")]
        [InlineData("t|3|h|c\n", "c")]
        [InlineData("t|3\n", null)]
        [InlineData("t|3|h|c|x\n", null)]
        [InlineData("t|3|h|c", null)]
        public void TheVersionHeaderHasThreeOrFourFields(string content, string zip)
        {
            // With three head fields, zip defaults to "n". Two or five fields, or a head with no
            // line end, give null for the whole content.
            Dictionary<string, string> version = AssetFiles.GetVersionDictionary(content);
            Assert.Equal(zip, version == null ? null : version["zip"]);
        }

        [Fact]
        public void AVersionLineWithoutAHashIsSkipped()
        {
            using (LogLines log = new LogLines())
            {
                // "nohash" has no comma, so it is dropped with a single log line, while the head
                // and the later bundle line are kept.
                Assert.Equal(new string[] { "time", "count", "hash", "zip", "a" }, Version("t|1|h", "nohash", "a,ha,1").Keys);
                Assert.Single(log);
            }
        }

        [Fact]
        public void NeedDownloadListsTheNewAndChangedBundles()
        {
            Dictionary<string, string> old = Version("t1|2|h1", "a,1", "b,2");
            // A bundle is listed when its value differs from the old one or the old set lacks it:
            // b (2 to 3) and c (new) are listed, a (1 in both) is not.
            Assert.Equal(new string[] { "b", "c" }, AssetFiles.NeedDownloadAssetBundle(Version("t2|3|h2", "a,1", "b,3", "c,4"), old));
            // An equal hash field (h1) means nothing to download, even though a changed from 1 to
            // 9 and b is gone.
            Assert.Empty(AssetFiles.NeedDownloadAssetBundle(Version("t1|2|h1|c", "a,9"), old));
            // With no old set, every bundle is listed.
            Assert.Equal(new string[] { "a", "b" }, AssetFiles.NeedDownloadAssetBundle(old, null));
            Dictionary<string, string> noHash = new Dictionary<string, string> { { "time", "t" }, { "count", "1" } };
            // A set without a hash key, on either side, gives null rather than a list.
            Assert.Null(AssetFiles.NeedDownloadAssetBundle(noHash, old));
            Assert.Null(AssetFiles.NeedDownloadAssetBundle(old, noHash));
        }

        [Fact]
        public void TheDictionaryFileSavedIsLoadedAndLookedUp()
        {
            // The lines are one good pair, one without a comma, a blank, one with three fields,
            // and one whose empty middle field is passed over. Only the second and fourth count as
            // errors, as the count of two below shows.
            string source = Launcher.Root + "/dictionary_source.txt";
            Directory.CreateDirectory(Launcher.Root);
            File.WriteAllText(source, "DictHero,heroes.unity3d\nDictAlone\n\nDictA,b,c\nDictSword,,items.unity3d\n");
            // A path without "://" is read from disk, so no server is needed.
            using (WWW www = new WWW(source))
            {
                AssetFiles.SaveDictionaryFile(www);
            }
            using (LogLines log = new LogLines())
            {
                Assert.True(AssetFiles.LoadDictionaryFileFromLocal());
                Assert.Equal(2, log.FindAll(l => l.StartsWith("Error: error in dict content")).Count);
            }
            // Names start with Dict because the dictionary keeps every name for the whole process.
            // A name whose line was rejected gives string.Empty.
            Assert.Equal("heroes.unity3d", AssetFiles.GetAssetBundleNameByAssetName("DictHero"));
            Assert.Equal("items.unity3d", AssetFiles.GetAssetBundleNameByAssetName("DictSword"));
            Assert.Equal(string.Empty, AssetFiles.GetAssetBundleNameByAssetName("DictA"));
            Assert.Equal(string.Empty, AssetFiles.GetAssetBundleNameByAssetName("DictAlone"));
        }

        [Fact]
        public void SaveFileMakesSubfoldersDecodesLzmaAndRefusesNamesThatLeaveTheFolder()
        {
            string folder = Launcher.Root + "/save";
            // Folders in the name, such as Android/ui, are created as needed.
            Assert.True(AssetFiles.SaveFileToLocalDisk(folder, "Android/ui/a.unity3d", Bytes("plain")));
            Assert.Equal("plain", File.ReadAllText(folder + "/Android/ui/a.unity3d"));
            // The true flag LZMA-decodes the bytes before they are written.
            Assert.True(AssetFiles.SaveFileToLocalDisk(folder, "b.unity3d", ContentPacker.Lzma(Bytes("decoded")), true));
            Assert.Equal("decoded", File.ReadAllText(folder + "/b.unity3d"));
            // A name that climbs out of the folder, whether directly or after a subfolder, gives
            // false and writes nothing outside it.
            Assert.False(AssetFiles.SaveFileToLocalDisk(folder, "../escaped.txt", Bytes("x")));
            Assert.False(AssetFiles.SaveFileToLocalDisk(folder, "Android/../../escaped.txt", Bytes("x")));
            Assert.False(File.Exists(Launcher.Root + "/escaped.txt"));
        }

        [Fact]
        public void CopyInEditorModeCopiesOrDecodesAndFailsWithoutASourceOrOutsideTheFolder()
        {
            string folder = Launcher.Root + "/copy";
            Directory.CreateDirectory(Launcher.Root);
            File.WriteAllText(Launcher.Root + "/plain.txt", "plain");
            File.WriteAllBytes(Launcher.Root + "/coded.bin", ContentPacker.Lzma(Bytes("decoded")));
            // The target folder is never created by the test, so the copy makes it.
            Assert.True(AssetFiles.CopyFileInUnityEditorMode(Launcher.Root + "/plain.txt", folder, "a.txt"));
            Assert.Equal("plain", File.ReadAllText(folder + "/a.txt"));
            Assert.True(AssetFiles.CopyFileInUnityEditorMode(Launcher.Root + "/coded.bin", folder, "b.txt", true));
            Assert.Equal("decoded", File.ReadAllText(folder + "/b.txt"));
            // A missing source gives false, as does a target name that leaves the folder, and
            // d.txt is not written to the root.
            Assert.False(AssetFiles.CopyFileInUnityEditorMode(Launcher.Root + "/missing.txt", folder, "c.txt"));
            Assert.False(AssetFiles.CopyFileInUnityEditorMode(Launcher.Root + "/plain.txt", folder, "../d.txt"));
            Assert.False(File.Exists(Launcher.Root + "/d.txt"));
        }

        [Theory]
        [InlineData(RuntimePlatform.Android, "Android")]
        [InlineData(RuntimePlatform.IPhonePlayer, "iOS")]
        [InlineData(RuntimePlatform.OSXWebPlayer, "WebPlayer")]
        [InlineData(RuntimePlatform.WindowsWebPlayer, "WebPlayer")]
        [InlineData(RuntimePlatform.WindowsPlayer, "Windows")]
        [InlineData(RuntimePlatform.OSXPlayer, "OSX")]
        [InlineData((RuntimePlatform)99, null)]
        public void ThePlatformFolderIsNamedAfterThePlatform(RuntimePlatform platform, string folder)
        {
            // Web players on both systems share one folder, and a value outside the enum gives
            // null. The platform given directly and GetPlatformName, which reads
            // Application.platform, must agree.
            Assert.Equal(folder, AssetFiles.GetPlatformFolderForAssetBundles(platform));
            Application.platform = platform;
            try
            {
                Assert.Equal(folder, AssetFiles.GetPlatformName());
            }
            finally
            {
                // Restores the platform that the module initializer set, since the other tests use
                // Android paths.
                Application.platform = RuntimePlatform.Android;
            }
        }
    }
}
