/*
 * Holds the game's configuration URLs in static state and bridges two calls into the Android
 * activity. SetAllUrlInfo must run first: it stores the four URLs it is given and derives every
 * asset-bundle URL from the base one plus the platform folder. Until then, the guarded getters log
 * an error and return whatever is stored, including null, rather than throwing. The two CCJ_
 * methods fetch Unity's current activity through JNI and invoke Java methods of the same name on
 * it.
 */
using System;
using UnityEngine;

namespace Game
{
    using KEY_TYPE = Int32;
    public class UrlDefine
    {
        public const string UrlIpToNation = "http://api.wipmania.com/";

        //所有配置文件地址，必须在游戏启动时修改好了

        public const string AllUrlInfoPHPUrl = "http://203.0.113.10:80/app_formal/all_url_info_php/all_url_and_version_info.php";
        /// <summary>
        /// SetAllUrlInfo writes these backing fields directly, bypassing the property setters.
        /// </summary>
        private static string m_UrlSystemNotice;
        private static string m_PlayerVersionJsonUrl;
        private static string m_UrlServerInfo;
        private static string m_UrlAssetBundleNameDic;
        private static string m_AssetBundleFileBaseBaseUrl;
        public static bool IsManifestFileLoaded = false;
        public static string AssetBundleFileBaseUrl;
        public static string UrlAssetBundleVersion;
        /// <summary>
        /// Computed once, at type initialization, from the platform name with a trailing slash
        /// added, so SetAllUrlInfo can join folder and file names directly.
        /// </summary>
        public static string AssetBundleFilePlatform = AssetFiles.GetPlatformName() +"/";        

        public static string ScriptInGameObjectInfoFileUrl;//所有工程中能用到的脚本所附着的对象的配置

        public static string ScriptVariableInfoFileUrl;//工程中用到的所有变量的名称，后续需要赋予值的变量

        public static string ButtonInGameObjectInfoFileUrl;//工程中所有需要触发的按钮

        /// <summary>
        /// Each guarded getter logs an error but does not throw on null or empty, so callers must
        /// still handle a missing value.
        /// </summary>
        public static string UrlSystemNotice
        {
            get
            {
                if (string.IsNullOrEmpty(m_UrlSystemNotice))
                {
                    Debug.LogError("Error ! m_UrlSystemNotice is null !");
                }
                return m_UrlSystemNotice;
            }
            set { m_UrlSystemNotice = value; }
        }
        
        public static string PlayerVersionJsonUrl
        {
            get
            {
                if (string.IsNullOrEmpty(m_PlayerVersionJsonUrl))
                { Debug.LogError("Error ! m_PlayerVersionJsonUrl is null !"); }
                return m_PlayerVersionJsonUrl;
            }
            set { m_PlayerVersionJsonUrl = value; }
        }

        public static string UrlServerInfo
        {
            get
            {
                if (string.IsNullOrEmpty(m_UrlServerInfo))
                { Debug.LogError("Error ! m_UrlServerInfo is null !"); }
                return m_UrlServerInfo;
            }
            set { m_UrlServerInfo = value; }
        }

        /// <summary>
        /// SetAllUrlInfo fills this with the base URL plus a dictionary file name and no platform
        /// folder, unlike the other derived URLs.
        /// </summary>
        public static string UrlAssetBundleNameDic
        {
            get
            {
                if (string.IsNullOrEmpty(m_AssetBundleFileBaseBaseUrl))
                { Debug.LogError("Error ! m_AssetBundleFileBaseBaseUrl is null2 !"); }
                return m_UrlAssetBundleNameDic;
            }
            set { m_UrlAssetBundleNameDic = value; }
        }


        public static string AssetBundleFileBaseBaseUrl
        {
            get
            {
                if (string.IsNullOrEmpty(m_AssetBundleFileBaseBaseUrl))
                {
                    Debug.LogError("Error ! m_AssetBundleFileBaseBaseUrl is null !"); 
                }
                return m_AssetBundleFileBaseBaseUrl;
            }

            set
            {
                m_AssetBundleFileBaseBaseUrl = value;
            }
        }

        /// <summary>
        /// Call this before any URL is read; calling it again overwrites every stored and derived
        /// value.
        /// </summary>
        public static void SetAllUrlInfo( string url_system_notice, 
                                        string url_server_info, 
                                        string url_player_version_json, 
                                        string url_assetbundle_base)
        {
            m_UrlSystemNotice = url_system_notice;
            m_UrlServerInfo = url_server_info;
            m_PlayerVersionJsonUrl = url_player_version_json;
            m_AssetBundleFileBaseBaseUrl = url_assetbundle_base;
            UnityEngine.Debug.Log("Dll Debug : UrlDefine m_AssetBundleFileBaseBaseUrl = " + m_AssetBundleFileBaseBaseUrl);
            // The base is joined without a separator, so it needs its own trailing slash; for
            // example, base B/ gives B/dictionary_file.txt.
            m_UrlAssetBundleNameDic = url_assetbundle_base + "dictionary_file.txt";
            // Reads the base back through its property, so an empty base logs an error here; with
            // base B/ and platform folder P/, this gives B/P/ and a version file at
            // B/P/asset_bundle_version.txt.
            AssetBundleFileBaseUrl = AssetBundleFileBaseBaseUrl + AssetBundleFilePlatform;
            UrlAssetBundleVersion = AssetBundleFileBaseBaseUrl + AssetBundleFilePlatform + "asset_bundle_version.txt";

            ScriptInGameObjectInfoFileUrl = url_assetbundle_base + AssetBundleFilePlatform + "allScriptInGameObjectInfo.txt";//所有工程中能用到的脚本所附着的对象的配置

            ScriptVariableInfoFileUrl = url_assetbundle_base + AssetBundleFilePlatform + "allVariableInfo.txt";//工程中用到的所有变量的名称，后续需要赋予值的变量

            ButtonInGameObjectInfoFileUrl = url_assetbundle_base + AssetBundleFilePlatform + "ButtonInGameObjectInfo.txt";//工程中所有需要触发的按钮
        }

        public static void CCJ_UpdatePlayer(
            string packageName, string apkName, string versionName,
            string versionCode, string forceUpdate, string patchSize,
            string apkUrl) {
            // Android only: uses JNI to get Unity's current activity and calls its Java method of
            // the same name, passing the activity itself first and then the seven strings in this
            // order; the using blocks release the Java references.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                if (jc != null) {
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                        jo.Call(
                            "CCJ_UpdatePlayer"
                            , jo
                            , packageName
                            , apkName
                            , versionName
                            , versionCode
                            , forceUpdate
                            , patchSize
                            , apkUrl
                        );
                    }
                }
            }
        }

        public static void CCJ_GetChannelID() {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                if (jc != null) {
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                        // Passes the activity and a second method-name string; nothing is returned
                        // or stored on the C# side here.
                        jo.Call("CCJ_GetChannelID", jo, "JCC_SetChannelID");
                    }
                }
            }
        }
    }
}
