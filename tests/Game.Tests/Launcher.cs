using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Example;
using Game;
using GameServer;
using UnityEngine;
using Xunit;

// The engine stand-in, AssetFiles and UrlDefine keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    static class Launcher
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "launcher-tests-" + Environment.ProcessId);

        // AssetFiles and UrlDefine read these once, at their first use.
        [ModuleInitializer]
        internal static void SetUpThePlayer()
        {
            Application.persistentDataPath = Root + "/persistent";
            Application.streamingAssetsPath = Root + "/StreamingAssets";
            Application.platform = RuntimePlatform.Android;
            Application.version = "1.0.0";
        }

        /// <summary>
        /// The launcher scene on a new start of the app, on an empty data folder.
        /// </summary>
        public static DownLoadSceneManager NewStart()
        {
            Host.Reset();
            UrlDefine.IsManifestFileLoaded = false;
            DownLoadSceneManager.m_GameChannelID = string.Empty;
            DownLoadSceneManager.m_assembly = null;
            return LauncherScene.Build();
        }

        /// <summary>
        /// Frames of 0.1 s until the condition holds; false after 20 s of real time.
        /// </summary>
        public static bool RunUntil(Func<bool> condition)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > 20)
                {
                    return false;
                }
                Host.Step(0.1f);
                Thread.Sleep(1);
            }
            return true;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; ++i)
            {
                Host.Step(0.1f);
                Thread.Sleep(1);
            }
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// Every line that Debug writes while it is open.
    /// </summary>
    sealed class LogLines : List<string>, IDisposable
    {
        public LogLines()
        {
            Host.Logged += Add;
        }

        public void Dispose()
        {
            Host.Logged -= Add;
        }
    }

    /// <summary>
    /// The game server's stand-in on a loopback port, and the app's StreamingAssets: version "v1"
    /// in the app, "v2" on the server, in which ui.unity3d changed; the logic assembly is the same
    /// in both. Asset names start with the test's own prefix, as the name dictionary keeps every
    /// name for the whole process. The data folder starts empty.
    /// </summary>
    sealed class GameServerOnLoopback : IDisposable
    {
        public readonly string Served;
        readonly Server m_Server;

        public GameServerOnLoopback(string prefix, string apkVersionName = "1.0.0")
        {
            string plain = Launcher.Root + "/plain-" + prefix;
            Served = Launcher.Root + "/served-" + prefix;
            WriteVersion(plain + "/streaming/AssetBundles/Android", "v1", prefix);
            WriteVersion(plain + "/server/Android", "v2", prefix);
            File.Move(plain + "/server/Android/dictionary_file.txt", plain + "/server/dictionary_file.txt");
            File.WriteAllText(plain + "/server/all_url_and_version_info.xml", "<all_url_and_version_info"
                + " url_system_notice='{base}notice' url_server_info='{base}servers' url_apk_base='{base}apk/'"
                + " url_player_version_json='{base}player' url_assetbundle_base='{base}' ab_file_count='2'"
                + " ab_hash_code='0' ab_create_time='v2' apk_package_name='com.example.game' apk_apk_name='game.apk'"
                + " apk_version_name='" + apkVersionName + "' apk_version_code='110' apk_force_update_flag='1'"
                + " apk_patch_size='2048' server_maintains='0' channel='c' area='zh-cn'/>");
            ContentPacker.Pack(plain + "/server", Served);
            if (Directory.Exists(Application.streamingAssetsPath))
            {
                Directory.Delete(Application.streamingAssetsPath, true);
            }
            ContentPacker.Pack(plain + "/streaming", Application.streamingAssetsPath);
            if (Directory.Exists(AssetFiles.root_dir))
            {
                Directory.Delete(AssetFiles.root_dir, true);
            }

            int port = Launcher.FreePort();
            m_Server = new Server(port, Served);
            Host.AddressMap["203.0.113.10:80"] = "127.0.0.1:" + port;
            Host.ChannelInfo = "1|c|android|uuid";
        }

        static void WriteVersion(string folder, string version, string prefix)
        {
            Directory.CreateDirectory(folder + "/ui.unity3d");
            File.WriteAllText(folder + "/version_head.txt", version + "|c");
            File.WriteAllText(folder + "/ui.unity3d/" + prefix + "Panel", version);
            File.WriteAllText(folder + "/dictionary_file.txt", prefix + "Panel,ui.unity3d\n");
            foreach (string info in new string[] { "allScriptInGameObjectInfo.txt", "allVariableInfo.txt", "ButtonInGameObjectInfo.txt" })
            {
                File.WriteAllText(folder + "/" + info, version);
            }
        }

        public void Dispose()
        {
            m_Server.Dispose();
        }
    }
}
