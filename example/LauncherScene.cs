using Game;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The launcher scene as its scene file would hold it, built in code: the main camera, the UI
    /// root with the widgets that DownLoadSceneManager names, the notify panel hidden with its
    /// label, the object tagged AssetBundleManager, and DownLoadSceneManager with every field wired.
    /// </summary>
    public static class LauncherScene
    {
        public static DownLoadSceneManager Build()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<PerlinShake>();
            new GameObject("UI Root").AddComponent<HUDRoot>();
            GameObject manager = new GameObject("AssetBundleManager");
            manager.tag = "AssetBundleManager";
            manager.AddComponent<LongLive>();

            DownLoadSceneManager scene = new GameObject("DownLoadSceneManager").AddComponent<DownLoadSceneManager>();
            scene.m_TextList = Widget<UITextList>("Text List");
            scene.m_TextNotifyLabel = Widget<UILabel>("Notify Label");
            scene.m_Progress = Widget<UI2DSprite>("Progress");
            scene.m_ChatList = Widget<UIWidget>("Chat List");
            scene.m_ChatList.gameObject.SetActive(false);
            scene.m_NotifySingle = Widget<UIWidget>("Notify Single");
            scene.m_Logo_UC = Widget<UI2DSprite>("Logo UC");
            scene.m_Logo_360 = Widget<UI2DSprite>("Logo 360");
            scene.m_Logo_Baidu = Widget<UI2DSprite>("Logo Baidu");
            scene.m_notifyTextLabel = Widget<UILabel>("Notify Panel");
            scene.m_notifyPanel = scene.m_notifyTextLabel.gameObject;
            scene.m_notifyPanel.SetActive(false);
            return scene;
        }

        static T Widget<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }
    }
}
