// The host's part of the launcher scene, in place of the Unity player: it sets what the player
// gives the scripts, packs the app's StreamingAssets, builds the scene, drives frames in real time
// until the level "Init" has loaded or the application quits, and shows on the console what the
// scene shows. Typed lines click the scene's buttons: ok and cancel (the update dialog), single
// and chat (the two triangles), quit.
// Usage: Example <server port> <plain StreamingAssets folder> <data folder>
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Game;
using GameServer;
using UnityEngine;
using Application = UnityEngine.Application;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            string data = Path.GetFullPath(args[2]);
            Application.persistentDataPath = Path.Combine(data, "persistent");
            Application.streamingAssetsPath = Path.Combine(data, "StreamingAssets");
            Application.platform = RuntimePlatform.Android;
            Application.version = "1.0.0";
            Host.AddressMap["203.0.113.10:80"] = "127.0.0.1:" + args[0];
            Host.ChannelInfo = "1001|yltpp_20004version_|android|example-device";
            ContentPacker.Pack(args[1], Application.streamingAssetsPath);
            DownLoadSceneManager scene = LauncherScene.Build();

            ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    typed.Enqueue(line.Trim());
                }
            });
            reader.IsBackground = true;
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            int shownLines = 0;
            float shownProgress = -1;
            bool dialogShown = false;
            bool chatListShown = false;
            while (Host.LoadedLevel == null && !Host.QuitRequested)
            {
                Thread.Sleep(20);
                Host.Step((float)(clock.Elapsed.TotalSeconds - last));
                last = clock.Elapsed.TotalSeconds;

                for (; shownLines < scene.m_TextList.lines.Count; ++shownLines)
                {
                    Console.WriteLine("[notify] " + scene.m_TextList.lines[shownLines]);
                }
                if (scene.m_Progress.fillAmount != shownProgress)
                {
                    shownProgress = scene.m_Progress.fillAmount;
                    Console.WriteLine("[progress] " + (int)(shownProgress * 100) + "%");
                }
                if (scene.m_notifyPanel.activeSelf && !dialogShown)
                {
                    Console.WriteLine("[dialog] " + scene.m_notifyTextLabel.text + " (type ok or cancel)");
                }
                dialogShown = scene.m_notifyPanel.activeSelf;
                if (scene.m_ChatList.gameObject.activeSelf != chatListShown)
                {
                    chatListShown = !chatListShown;
                    Console.WriteLine(chatListShown ? "[chat list shown]" : "[single line shown]");
                }

                // The dialog's buttons can be clicked only while it is open.
                string click;
                while (typed.TryPeek(out click) && (dialogShown || (click != "ok" && click != "cancel")))
                {
                    typed.TryDequeue(out click);
                    if (click == "ok")
                    {
                        scene.NotifyPanelOkButtonCallback();
                    }
                    else if (click == "cancel")
                    {
                        scene.NotifyPanelCancelButtonCallback();
                    }
                    else if (click == "single")
                    {
                        scene.OnSingleTriangleClicked();
                    }
                    else if (click == "chat")
                    {
                        scene.OnChatListTriangleClicked();
                    }
                    else if (click == "quit")
                    {
                        scene.gameObject.SendMessage("OnQuitClicked", scene.gameObject);
                    }
                    else
                    {
                        Console.WriteLine("[type ok, cancel, single, chat or quit]");
                    }
                }
            }
            Console.WriteLine(Host.QuitRequested ? "[application quit]" : "[level " + Host.LoadedLevel + " loaded]");
        }
    }
}
