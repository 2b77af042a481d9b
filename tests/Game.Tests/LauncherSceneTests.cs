/*
 * Drives the launcher scene as the app would: Launcher.NewStart builds the scene,
 * Launcher.RunUntil steps 0.1 s frames until a condition holds, and the test presses the update
 * dialog's buttons itself. Most tests build a GameServerOnLoopback whose app set holds v1 and
 * whose server set holds v2. They then check the scene's notes, the dialog, the loaded level and
 * the files left in AssetFiles.root_dir. Failure cases delete a served file or point the URL host
 * at a port with no listener, then run 30 more frames to show that the scene stays stopped.
 */
using System.IO;
using System.Linq;
using System.Text;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The launcher scene from its start, against the game server's stand-in on loopback.
    /// </summary>
    public class LauncherSceneTests
    {
        /// <summary>
        /// Reads an asset's text from the bundle stored in the data folder, so v1 means the app's
        /// copy and v2 the downloaded one.
        /// </summary>
        static string Bundled(string bundle, string asset)
        {
            AssetBundle ab = AssetBundle.CreateFromFile(AssetFiles.root_dir + "/asset_bundle_compressed/AssetBundles/Android/" + bundle);
            return Encoding.UTF8.GetString(((TextAsset)ab.LoadAsset(asset)).bytes);
        }

        [Fact]
        public void FirstRunCopiesTheAppsSetDownloadsWhatChangedAndLoadsInit()
        {
            using (GameServerOnLoopback server = new GameServerOnLoopback("First"))
            {
                DownLoadSceneManager scene = Launcher.NewStart();
                // By the time the dialog shows, the app's own set is already in the data folder
                // and is still v1. The size rounds to 0.0 M because the changed bundle holds only
                // a few bytes.
                Assert.True(Launcher.RunUntil(() => scene.m_notifyPanel.activeSelf));
                Assert.Equal("v1", Bundled("ui.unity3d", "FirstPanel"));
                Assert.Matches("^有新的资源包需要下载更新，大小为 0.0 M", scene.m_notifyTextLabel.text);

                scene.NotifyPanelOkButtonCallback();
                // OK starts the download, and the wait ends when the Init level is loaded.
                Assert.True(Launcher.RunUntil(() => Host.LoadedLevel == "Init"));
                // Trailing dots are trimmed because the note's dots change from frame to frame.
                Assert.Equal("完成！", scene.m_TextList.lines.Last().TrimEnd('.'));
                Assert.Equal(1, scene.m_Progress.fillAmount);
                Assert.Equal("v2", Bundled("ui.unity3d", "FirstPanel"));
                // After the download, the local version file matches the server's byte for byte.
                Assert.Equal(File.ReadAllText(server.Served + "/Android/asset_bundle_version.txt"), File.ReadAllText(AssetFiles.version_path));
                Assert.Equal("v2", File.ReadAllText(AssetFiles.root_dir + "/dabolo/ButtonInGameObjectInfo.txt"));
                Assert.Equal("ui.unity3d", AssetFiles.GetAssetBundleNameByAssetName("FirstPanel"));
                // The logic assembly is loaded, and its LoadAssetsSync component is put on the
                // object tagged AssetBundleManager.
                Assert.Equal("Dabolo_logicScript", DownLoadSceneManager.m_assembly.GetName().Name);
                GameObject manager = GameObject.FindGameObjectWithTag("AssetBundleManager");
                Assert.NotNull(manager.GetComponent(DownLoadSceneManager.m_assembly.GetType("Game.LoadAssetsSync")));
                Assert.True(UrlDefine.IsManifestFileLoaded);
            }
        }

        [Fact]
        public void ALaterRunWithNothingNewGoesStraightToInit()
        {
            using (GameServerOnLoopback server = new GameServerOnLoopback("Later"))
            {
                DownLoadSceneManager scene = Launcher.NewStart();
                Assert.True(Launcher.RunUntil(() => scene.m_notifyPanel.activeSelf));
                scene.NotifyPanelOkButtonCallback();
                Assert.True(Launcher.RunUntil(() => Host.LoadedLevel == "Init"));

                // A new process in the game: the name dictionary, kept for the whole process here,
                // gets a name of its own.
                File.WriteAllText(server.Served + "/dictionary_file.txt", "LaterAgainPanel,ui.unity3d\n");
                // The data folder still holds the first run's v2 files, so the second start finds
                // them equal to the server's.
                scene = Launcher.NewStart();
                // Waiting for the dialog as well means a wrongly shown dialog fails the next
                // assert instead of running to the 20 s limit.
                Assert.True(Launcher.RunUntil(() => Host.LoadedLevel == "Init" || scene.m_notifyPanel.activeSelf));
                Assert.Equal("Init", Host.LoadedLevel);
            }
        }

        [Fact]
        public void CancelInTheUpdateDialogQuitsWithNothingDownloaded()
        {
            using (new GameServerOnLoopback("Cancel"))
            {
                // Read before the start so the test can show later that the data folder's version
                // file is still the app's.
                string appVersion = File.ReadAllText(Application.streamingAssetsPath + "/AssetBundles/Android/asset_bundle_version.txt");
                DownLoadSceneManager scene = Launcher.NewStart();
                Assert.True(Launcher.RunUntil(() => scene.m_notifyPanel.activeSelf));

                scene.NotifyPanelCancelButtonCallback();
                Assert.True(Launcher.RunUntil(() => Host.QuitRequested));
                // Cancel closes the dialog and asks to quit, and the bundle stays v1.
                Assert.False(scene.m_notifyPanel.activeSelf);
                Assert.Equal("v1", Bundled("ui.unity3d", "CancelPanel"));
                Assert.Equal(appVersion, File.ReadAllText(AssetFiles.version_path));
            }
        }

        [Fact]
        public void ANewerApkOnTheServerAsksThePhoneToUpdateAndStops()
        {
            using (LogLines log = new LogLines())
            using (new GameServerOnLoopback("Apk", "1.1.0"))
            {
                DownLoadSceneManager scene = Launcher.NewStart();
                // The server's apk_version_name 1.1.0 is above Application.version 1.0.0. The log
                // shows the update call with the package, apk name, version name, code, force flag
                // and patch size from the URL info, followed by an apk address on loopback.
                Assert.True(Launcher.RunUntil(() => scene.m_TextList.lines.Contains("需要更新apk安装包")));
                Assert.Contains(log, l => l.Contains("Activity.CCJ_UpdatePlayer(com.example.game, game.apk, 1.1.0, 110, 1, 2048, http://127.0.0.1:"));
                // Three more seconds of frames show that nothing follows: the note stays last and
                // the version file still starts with v1.
                Launcher.Frames(30);
                Assert.Equal("需要更新apk安装包", scene.m_TextList.lines.Last().TrimEnd('.'));
                Assert.StartsWith("v1|", File.ReadAllText(AssetFiles.version_path));
            }
        }

        [Fact]
        public void UrlInfoUnreachableStops()
        {
            // No server listens on this free port, so fetching the URL info fails.
            Host.AddressMap["203.0.113.10:80"] = "127.0.0.1:" + Launcher.FreePort();
            Host.ChannelInfo = "1|c|android|uuid";
            DownLoadSceneManager scene = Launcher.NewStart();
            Assert.True(Launcher.RunUntil(() => scene.m_TextList.lines.Contains("获取URL失败，请检查网络连接")));
            Launcher.Frames(30);
            // Compared untrimmed, since this note is expected without trailing dots.
            Assert.Equal("获取URL失败，请检查网络连接", scene.m_TextList.lines.Last());
        }

        [Theory]
        [InlineData("Android/asset_bundle_version.txt", "下载失败，请检查网络连接")]
        [InlineData("Android/ui.unity3d", "下载失败，请检查网络连接")]
        [InlineData("Android/Android", "下载失败，请检查网络连接")]
        [InlineData("Android/allScriptInGameObjectInfo.txt", "下载 ScriptInGameObjectInfoFile 失败，请检查网络连接")]
        [InlineData("Android/allVariableInfo.txt", "下载 ScriptVariableInfoFile 失败，请检查网络连接")]
        [InlineData("Android/ButtonInGameObjectInfo.txt", "下载 ButtonInGameObjectInfoFile 失败，请检查网络连接")]
        public void AFileUnreachableOnTheServerStopsWithItsMessage(string file, string message)
        {
            // The path length gives each case its own asset names, since the dictionary keeps
            // names for the whole process. For example, Android/ui.unity3d has 18 characters and
            // gives the prefix Missing18.
            using (GameServerOnLoopback server = new GameServerOnLoopback("Missing" + file.Length))
            {
                File.Delete(server.Served + "/" + file);
                DownLoadSceneManager scene = Launcher.NewStart();
                Assert.True(Launcher.RunUntil(() =>
                {
                    // OK is pressed whenever the dialog shows, so files fetched after it are
                    // reached too.
                    if (scene.m_notifyPanel.activeSelf)
                    {
                        scene.NotifyPanelOkButtonCallback();
                    }
                    return scene.m_TextList.lines.Contains(message);
                }));
                Launcher.Frames(30);
                Assert.Equal(message, scene.m_TextList.lines.Last().TrimEnd('.'));
                // No level was loaded, so the game never started.
                Assert.Null(Host.LoadedLevel);
            }
        }

        [Fact]
        public void TheDictionaryUnreachableGoesOnWithTheLocalOne()
        {
            using (LogLines log = new LogLines())
            using (GameServerOnLoopback server = new GameServerOnLoopback("NoDictionary"))
            {
                // Only the server's dictionary is removed, and the app's copy still maps
                // NoDictionaryPanel.
                File.Delete(server.Served + "/dictionary_file.txt");
                DownLoadSceneManager scene = Launcher.NewStart();
                Assert.True(Launcher.RunUntil(() => scene.m_notifyPanel.activeSelf));
                // The missing dictionary causes only a warning, and the dialog still comes.
                Assert.Contains(log, l => l.StartsWith("Warning: error while get dictonary file"));
                Assert.Equal("ui.unity3d", AssetFiles.GetAssetBundleNameByAssetName("NoDictionaryPanel"));
            }
        }

        [Fact]
        public void TheSceneShowsNotesWithMovingDotsAndTheProgress()
        {
            using (new GameServerOnLoopback("Dots"))
            {
                DownLoadSceneManager scene = Launcher.NewStart();
                Assert.True(Launcher.RunUntil(() => scene.m_notifyPanel.activeSelf));
                // The first three notes come in this order, and the bar is full by the time the
                // dialog shows.
                Assert.Equal(new string[] { "获取渠道ID", "获取URL", "解压缩资源(不消耗流量)" }, scene.m_TextList.lines.Take(3));
                Assert.Equal(1, scene.m_Progress.fillAmount);

                // The wait stops on five dots. The label shows the note in [b] tags, and the
                // list's last line matches it.
                Assert.True(Launcher.RunUntil(() => scene.m_TextNotifyNeat == "计算需要下载的资源大小....."));
                Assert.Equal("[b]计算需要下载的资源大小.....[/b]", scene.m_TextNotifyLabel.text);
                Assert.Equal("计算需要下载的资源大小.....", scene.m_TextList.lines.Last());
                // A single frame of 1 s takes both from five dots back to none.
                Host.Step(1);
                Assert.Equal("[b]计算需要下载的资源大小[/b]", scene.m_TextNotifyLabel.text);
                Assert.Equal("计算需要下载的资源大小", scene.m_TextList.lines.Last());
            }
        }
    }
}
