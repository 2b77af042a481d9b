/*
 * Runs the game's startup update flow. It gets a channel ID from the native side and fetches URL
 * and version data from a server. On first run it copies bundled assets from StreamingAssets into
 * persistent storage, then checks whether a newer APK is needed, downloads changed asset bundles
 * and info files, loads a script assembly from a downloaded bundle and opens the "Init" scene. The
 * steps are a chain of coroutines started from Start, and after each network step StartFlow checks
 * the shared m_Error flag to stop with a message. Status goes to the UI through Notify and the
 * fill sprite, and the download prompt waits on m_notifyResult, which the panel buttons set.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Game
{
    public class DownLoadSceneManager : MonoBehaviour
    {
        private int m_CoroutineState = -3;

        public UITextList m_TextList = null;
        public UILabel m_TextNotifyLabel = null;
        /// <summary>
        /// Holds the current status text without the bold markup; Notify, AppendNotify and
        /// TrimNotify keep it in step with the label, and HandleDot reads it every second to
        /// animate dots.
        /// </summary>
        public string m_TextNotifyNeat = null;

        public UI2DSprite m_Progress = null;
        public UIWidget m_ChatList = null;
        public UIWidget m_NotifySingle = null;

        public UI2DSprite m_Logo_UC = null;
        public UI2DSprite m_Logo_360 = null;
        public UI2DSprite m_Logo_Baidu = null;

        /// <summary>
        /// Latched by Update on the first Escape press, so later presses do nothing.
        /// </summary>
        private bool m_DialogShowed = false;
        /// <summary>
        /// Static so that code running after the scene change can reach the types loaded from the
        /// downloaded script bundle.
        /// </summary>
        public static Assembly m_assembly;

        private Dictionary<string, string> m_AssetBundleNeedDownLoad;

        //提示框
        public GameObject m_notifyPanel = null;
        public UILabel m_notifyTextLabel = null;
        /// <summary>
        /// The prompt text is notifyText_1 + size in MB with one decimal + notifyText_2; a size of
        /// 12.345 shows as 12.3.
        /// </summary>
        private string notifyText_1 = "有新的资源包需要下载更新，大小为 ";
        private string notifyText_2 = " M，下载前请先确定WIFI已经连接。请注意：不更新资源将无法进入游戏！";
        /// <summary>
        /// Is -1 while the prompt is waiting, 1 after OK and 0 after Cancel; StartFlow polls it,
        /// and only the two panel callbacks change it.
        /// </summary>
        private int m_notifyResult = -1;

        /// <summary>
        /// An empty m_GameChannelID means the native side has not answered yet; GetChannelID waits
        /// on exactly that, and JCC_SetChannelID fills all four fields.
        /// </summary>
        public static string m_GameChannelID = string.Empty;
        public static string m_GameSDKChannelID = string.Empty;
        public static string m_DevicePlatform = string.Empty;
        public static string m_UUID = string.Empty;

        /// <summary>
        /// Filled from server attributes by GetAllUrlByChannel and passed to
        /// UrlDefine.CCJ_UpdatePlayer when a newer APK exists; CheckApkUpdate parses VersionName as
        /// three dot-separated numbers.
        /// </summary>
        string VersionCode = string.Empty;
        string PackageName = string.Empty;
        string ApkName = string.Empty;
        string VersionName = string.Empty;
        string ForcedUpdate = string.Empty;
        string PatchSize = string.Empty;
        string ApkUrl = string.Empty;
        int ServerMaintains = 1;
        /// <summary>
        /// Set by CheckApkUpdate; StartFlow stops the asset update when it is true.
        /// </summary>
        bool b_UpdatePlayer = false;
        bool b_UpdateScript = false;

        /// <summary>
        /// Shared failure flag: every download step sets it on error and StartFlow checks it right
        /// after awaiting that step. It is reset only after the dictionary step, whose failure is
        /// allowed.
        /// </summary>
        bool m_Error = false;

        /// <summary>
        /// Kept as a field because StartFlow reads the downloaded bytes twice: once to build the
        /// new version table and again to save it after all bundles are in.
        /// </summary>
        private WWW www_AssetBundleVersionFile = null;
        /// <summary>
        /// Kept so StartFlow can pass the finished download to AssetFiles.SaveDictionaryFile.
        /// </summary>
        private WWW www_dic_file = null;

        /// <summary>
        /// Because Unity runs an IEnumerator Start as a coroutine, the whole flow begins on the
        /// first frame without blocking it.
        /// </summary>
        IEnumerator Start()
        {
            yield return StartCoroutine(StartFlow());
        }

        /// <summary>
        /// The order matters: the channel ID is a form field of the URL request, and UrlDefine only
        /// has the version, dictionary and bundle URLs after GetAllUrlByChannel succeeds.
        /// </summary>
        IEnumerator StartFlow()
        {
            // 检查游久 SDK 王国 的接入状态
            NotifyGameOPerationMode();
            // 获取 ChannelID
            Notify("获取渠道ID");
            yield return StartCoroutine(GetChannelID());
            // 获取渠道下所有URL信息
            Notify("获取URL");
            yield return StartCoroutine(GetAllUrlByChannel());
            // Every later download uses URLs from that response, so the flow cannot go on without
            // it.
            if (m_Error == true)
            {
                Notify("获取URL失败，请检查网络连接");
                yield break;
            }

            // Started without waiting, so the dot animation runs beside all the remaining steps.
            StartCoroutine(HandleDot());
            // Seeds persistent storage from StreamingAssets only when the local bundle folder or
            // the local version file is missing.
            Notify("解压缩资源(不消耗流量)");
            // 复制StreamingAssets里面的资源，解压到本地persistentDataPath
            yield return StartCoroutine(CopyCompressedABToPersistentDataPath());

            //检查apk版本
            Notify("检查apk更新");
            // The return value is not used here; the decision is read from b_UpdatePlayer just
            // below.
            CheckApkUpdate();
            //有更新的话，直接开始下载，并退出
            if (b_UpdatePlayer)
            {
                Debug.Log("Updating Player !");
                // Hands the server's APK data to the native side and ends the flow, so no assets
                // are downloaded while an APK update is pending.
                UrlDefine.CCJ_UpdatePlayer(PackageName, ApkName, VersionName, VersionCode, ForcedUpdate, PatchSize, ApkUrl);
                Notify("需要更新apk安装包");
                yield break;
            }
            Notify("下载Version文件");
            yield return StartCoroutine(DownloadVersionFile());
            //下载出错的话，返回
            if (m_Error == true)
            {
                Notify("下载失败，请检查网络连接");
                yield break;
            }
            Notify("下载资源字典文件");
            yield return StartCoroutine(DownloadDictonaryFile());
            // A failed dictionary download is not fatal: the flag is cleared and the local copy,
            // saved earlier or seeded from StreamingAssets, is used instead.
            if (m_Error == true)
            {
                Notify("下载失败，请检查网络连接");
                Debug.LogWarning("error while get dictonary file " + (www_dic_file != null ? www_dic_file.error : string.Empty));
                m_Error = false;
            }
            else
            { 
                // Only a successful download replaces the local dictionary file.
                AssetFiles.SaveDictionaryFile(www_dic_file);
            }
            //读取本地字典文件，并保存在AssetFiles的静态变量里
            AssetFiles.LoadDictionaryFileFromLocal();

            Notify("读取本地Version文件");
            // The local version table describes the bundles already in persistent storage.
            Dictionary<string, string> oldVersion = AssetFiles.GetLocalVersionDictionary();

            Notify("生成版本比对信息");
            // 取得 newVersion
            string assetBundleVersionContent = Encoding.Default.GetString(www_AssetBundleVersionFile.bytes);
            // The downloaded bytes are decoded with the platform default encoding; a null table
            // means the text could not be parsed.
            Dictionary<string, string> newVersion = AssetFiles.GetVersionDictionary(assetBundleVersionContent);
            if (newVersion == null)
            {
                Debug.LogError("new version error!!");
                Notify("下载失败，请检查网络连接");
                yield break;
            }
            //生成下载列表（比较本地资源和服务器资源，经过计算得出）
            Notify("生成资源下载列表");
            // Names of bundles whose server entry differs from the local one, as worked out by
            // AssetFiles.
            List<string> listToDownload = AssetFiles.NeedDownloadAssetBundle(newVersion, oldVersion);

            //计算需要下载的资源大小
            Notify("计算需要下载的资源大小");
            // Size in MB summed from the "hash,size" entries of the new table for the listed
            // bundles.
            float size = this.GetDownloadSize(newVersion, listToDownload);
            // The prompt and the downloads happen only for a positive size; at zero the flow goes
            // straight to saving the version file.
            if (size > 0)
            {
                m_notifyResult = -1;
                m_notifyTextLabel.text = notifyText_1 + size.ToString("f1") + notifyText_2;
                m_notifyPanel.SetActive(true);
                // Polls every 0.1 seconds until one of the panel buttons changes the result.
                while (m_notifyResult == -1)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                if (m_notifyResult == 0)
                {
                    // Cancel quits, because the game cannot start without the update.
                    Application.Quit();
                    yield break;
                }

                //下载需要的AssetBundle
                bool compress = false;
                // A "zip" entry whose value is "c" sets the compress flag that is passed down to
                // SaveFileToLocalDisk for each bundle.
                if (newVersion.ContainsKey("zip"))
                {
                    if (newVersion["zip"] == "c")
                    {
                        compress = true;
                    }
                }

                Notify("开始下载资源");
                // A failure in any bundle stops the flow before the version file is saved.
                yield return StartCoroutine(DownLoadAssetBundleSync(listToDownload, compress));
                if (m_Error == true)
                {
                    Notify("下载失败，请检查网络连接");
                    yield break;
                }
            }

            Notify("保存Version文件");
            // Saved only after every bundle downloaded, so an interrupted update leaves the old
            // version file and the next run builds the same download list again.
            AssetFiles.SaveVersionFile(www_AssetBundleVersionFile.bytes);

            if (listToDownload.Contains("logic_script_dll.unity3d"))
            {
                // Records that the script DLL bundle was part of this update.
                b_UpdateScript = true;
            }
            
            //脚本挂物体信息文件
            yield return StartCoroutine(DownLoadAndSaveScriptInGameObjectInfoFile());
            //如果下载失败
            if (m_Error == true)
            {
                // The three info files are fetched on every run, even when no bundle changed, and
                // each failure stops the flow before the assembly is loaded.
                Notify("下载 ScriptInGameObjectInfoFile 失败，请检查网络连接");
                yield break;
            }
            //脚本变量信息文件
            yield return StartCoroutine(DownLoadAndSaveScriptVariableInfoFile());
            //如果下载失败
            if (m_Error == true)
            {
                Notify("下载 ScriptVariableInfoFile 失败，请检查网络连接");
                yield break;
            }

            //按钮挂物体信息文件
            yield return StartCoroutine(DownLoadAndSaveButtonInGameObjectInfoFile());
            //如果下载失败
            if (m_Error == true)
            {
                Notify("下载 ButtonInGameObjectInfoFile 失败，请检查网络连接");
                yield break;
            }

            // Runs after the downloads so the DLL bundle it opens is the newest one on disk.
            yield return StartCoroutine(LoadAssembly());
            yield return new WaitForSeconds(1);

            Notify("完成！");
            
            m_Progress.fillAmount = 1;
            // Loads the "Init" scene by name; it has to be in the build settings.
            Application.LoadLevel("Init");
        }

        /// <summary>
        /// Opens logic_script_dll.unity3d from persistent storage, reads the TextAsset
        /// "Dabolo_logicScript" and loads its bytes as an assembly. It then adds that assembly's
        /// Game.LoadAssetsSync component to the object tagged "AssetBundleManager". Each failure
        /// only logs, and the method always ends by yielding every frame until
        /// UrlDefine.IsManifestFileLoaded is true.
        /// </summary>
        IEnumerator LoadAssembly()
        {
            // 此时加载的 ab 资源包实际上就是刚刚下载好，最新版本的了，所以可以直接加载
            string platformFolderForAssetBundles = AssetFiles.GetPlatformFolderForAssetBundles(Application.platform);
            string basePath = AssetFiles.root_dir + "/asset_bundle_compressed/AssetBundles/" + platformFolderForAssetBundles + "/";
            // CreateFromFile reads the bundle synchronously and returns null when it cannot, in
            // which case no component is added but the wait below still runs.
            AssetBundle dll_ab = AssetBundle.CreateFromFile(basePath + "logic_script_dll.unity3d");
            Debug.Log("Dll Debug : load logic_script_dll.unity3d Done !");
            if (dll_ab != null)
            {
                TextAsset dll_asset = dll_ab.LoadAsset("Dabolo_logicScript") as TextAsset;
                // Assembly.Load with a byte array loads the assembly image straight from the bytes
                // of the text asset.
                m_assembly = Assembly.Load(dll_asset.bytes);
                if (m_assembly == null)
                {
                    Debug.LogError("Dabolo_logicScript assembly is null !");
                }
                else
                {
                    // Returns null when no active object carries the tag.
                    GameObject ABMgrGO = GameObject.FindGameObjectWithTag("AssetBundleManager");
                    if (ABMgrGO == null)
                    {
                        Debug.LogError("FindGameObjectWithTag AssetBundleManager Failed ! Can't Add LoadAssetAsync Script !");
                    }
                    else
                    {
                        // GetType needs the namespace-qualified name and returns null if the
                        // assembly has no such type.
                        Type script = m_assembly.GetType("Game.LoadAssetsSync");
                        if (script != null)
                        {
                            ABMgrGO.AddComponent(script);
                            Debug.Log("Dll Debug : Add script LoadAssetsSync Done !");
                        }
                        else
                        {
                            Debug.LogError("script Game.LoadAssetsSync is null !");
                        }
                    }
                }
            }
            while (!UrlDefine.IsManifestFileLoaded)
                yield return null;
        }


        /// <summary>
        /// Same steps as LoadAssembly, but loads the assembly by name instead of from the
        /// downloaded bundle.
        /// </summary>
        IEnumerator LoadAssemblyFromLocal()
        {
            m_assembly = Assembly.Load("Dabolo_logicScript");
            if (m_assembly == null)
            {
                Debug.LogError("Dabolo_logicScript assembly is null !");
            }
            else
            {
                GameObject ABMgrGO = GameObject.FindGameObjectWithTag("AssetBundleManager");
                if (ABMgrGO == null)
                {
                    Debug.LogError("FindGameObjectWithTag AssetBundleManager Failed ! Can't Add LoadAssetAsync Script !");
                }
                else
                {
                    Type script = m_assembly.GetType("Game.LoadAssetsSync");
                    if (script != null)
                    {
                        ABMgrGO.AddComponent(script);
                        Debug.Log("Dll Debug : Add script LoadAssetsSync Done !");
                    }
                    else
                    {
                        Debug.LogError("script Game.LoadAssetsSync is null !");
                    }
                }
            }
            while (!UrlDefine.IsManifestFileLoaded)
                yield return null;
        }

        /// <summary>
        /// Downloads the script-on-GameObject info file and writes it into root_dir/dabolo,
        /// replacing the seeded copy; on error it sets m_Error and writes nothing.
        /// </summary>
        IEnumerator DownLoadAndSaveScriptInGameObjectInfoFile()
        {
            string scriptInGameObjectInfoFileUrl = UrlDefine.ScriptInGameObjectInfoFileUrl;
            WWW www = new WWW(scriptInGameObjectInfoFileUrl);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                www = null;
                // 如果发生错误，退出该级协程
                m_Error = true;
                Debug.LogError("Error in download script in gameobject info file !");
                yield break;
            }

            string filePath = AssetFiles.root_dir + "/dabolo";
            AssetFiles.SaveFileToLocalDisk(filePath, "allScriptInGameObjectInfo.txt", www.bytes, false);
            www.Dispose();
            www = null;

            yield return null;
        }


        /// <summary>
        /// Same pattern as the method above, for the script variable info file.
        /// </summary>
        IEnumerator DownLoadAndSaveScriptVariableInfoFile()
        {
            string scriptVariableInfoFileUrl = UrlDefine.ScriptVariableInfoFileUrl;
            WWW www = new WWW(scriptVariableInfoFileUrl);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                www = null;
                // 如果发生错误，退出该级协程
                m_Error = true;
                Debug.LogError("Error in download script variable info file !");
                yield break;
            }

            string filePath = AssetFiles.root_dir + "/dabolo";
            AssetFiles.SaveFileToLocalDisk(filePath, "allVariableInfo.txt", www.bytes, false);
            www.Dispose();
            www = null;

            yield return null;
        }

        /// <summary>
        /// Same pattern again for the button info file; the error message it logs is shared with
        /// the variable file.
        /// </summary>
        IEnumerator DownLoadAndSaveButtonInGameObjectInfoFile()
        {
            string ButtonInGameObjectInfoFileUrl = UrlDefine.ButtonInGameObjectInfoFileUrl;
            WWW www = new WWW(ButtonInGameObjectInfoFileUrl);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                www = null;
                // 如果发生错误，退出该级协程
                m_Error = true;
                Debug.LogError("Error in download script variable info file !");
                yield break;
            }

            string filePath = AssetFiles.root_dir + "/dabolo";
            AssetFiles.SaveFileToLocalDisk(filePath, "ButtonInGameObjectInfo.txt", www.bytes, false);
            www.Dispose();
            www = null;

            yield return null;
        }
        
        void Update()
        {
            if (Input.GetKey(KeyCode.Escape) && (!m_DialogShowed))
            {
                m_DialogShowed = true;
            }
        }
        void OnDestroy()
        { }

            /// <summary>
            /// The two triangle handlers switch between the full message list and the single-line
            /// status.
            /// </summary>
            public void OnSingleTriangleClicked()
            {
                m_ChatList.gameObject.SetActive(true);
                m_NotifySingle.gameObject.SetActive(false);
            }

            public void OnChatListTriangleClicked()
            {
                m_ChatList.gameObject.SetActive(false);
                m_NotifySingle.gameObject.SetActive(true);
            }

            /// <summary>
            /// Replaces the status line, wrapped in bold markup, and adds the text as a new entry
            /// in the list.
            /// </summary>
            private void Notify(string notify)
            {
                if (m_TextNotifyLabel != null)
                {
                    m_TextNotifyNeat = notify;
                    m_TextNotifyLabel.text = "[b]" + m_TextNotifyNeat + "[/b]";
                }
                if (m_TextList != null)
                {
                    m_TextList.Add(notify);
                }
            }

            /// <summary>
            /// Extends the current status and the last list entry instead of adding a new one.
            /// </summary>
            private void AppendNotify(string appended)
            {
                if (m_TextNotifyLabel != null)
                {
                    m_TextNotifyNeat += appended;
                    m_TextNotifyLabel.text = "[b]" + m_TextNotifyNeat + "[/b]";
                }
                if (m_TextList != null)
                {
                    m_TextList.AppendText(appended);
                }
            }

            /// <summary>
            /// TrimEnd with a char array removes every trailing character found in t, so
            /// "Loading....." trimmed with "." becomes "Loading", not "Loading....".
            /// </summary>
            private void TrimNotify(string t)
            {
                if (m_TextNotifyLabel != null)
                {
                    m_TextNotifyNeat = m_TextNotifyNeat.TrimEnd(t.ToCharArray());
                    m_TextNotifyLabel.text = "[b]" + m_TextNotifyNeat + "[/b]";
                }
                if (m_TextList != null)
                {
                    m_TextList.TrimText(t);
                }
            }

            bool dotEnd = false;
            /// <summary>
            /// Once a second, appends a dot until the text holds five dots, then trims all of them.
            /// Starting from "X" this gives "X." up to "X....." and then "X" again. A Notify call
            /// replaces the text and so restarts the count. dotEnd is not set to true in this
            /// class, so the loop runs as long as the component does.
            /// </summary>
            private IEnumerator HandleDot()
            {
                while (!dotEnd)
                {
                    yield return new WaitForSeconds(1);
                    if (m_TextNotifyNeat.IndexOf(".....") == -1)
                    {
                        AppendNotify(".");
                    }
                    else
                    {
                        TrimNotify(".");
                    }
                }
            }

            void OnQuitClicked(GameObject me)
            {
                // 数据接入，游戏客户端退出游戏记录
                DataEyeCensus.GAExit();
                Application.Quit();
            }

            /// <summary>
            /// Both callbacks hide the panel and set the value that the waiting loop in StartFlow
            /// polls.
            /// </summary>
            public void NotifyPanelOkButtonCallback()
            {
                m_notifyPanel.SetActive(false);
                m_notifyResult = 1;
            }

            public void NotifyPanelCancelButtonCallback()
            {
                m_notifyPanel.SetActive(false);
                m_notifyResult = 0;
            }

            /// <summary>
            /// 从服务器下载 asset_bundle_version.txt，把url设置成最新文件
            /// </summary>
            /// <returns>The newest asset bundle version file.</returns>
            private IEnumerator DownloadVersionFile()
            {
                // On success the WWW stays in the field for StartFlow; on error it is disposed and
                // nulled, and m_Error is set.
                string versionFileUrl = UrlDefine.UrlAssetBundleVersion;
                Debug.Log("get version file from: " + versionFileUrl);
                www_AssetBundleVersionFile = new WWW(versionFileUrl);
                yield return www_AssetBundleVersionFile;
                if (!string.IsNullOrEmpty(www_AssetBundleVersionFile.error))
                {
                    Debug.Log("Error while Downloading asset_bundle_version.txt " + www_AssetBundleVersionFile.error);
                    www_AssetBundleVersionFile.Dispose();
                    www_AssetBundleVersionFile = null;
                    // 如果发生错误，退出该级协程
                    m_Error = true;
                    yield break;
                }
            }

            private IEnumerator DownloadDictonaryFile()
            {
                // Same pattern as the version download; on failure the field is nulled, which is
                // why StartFlow checks it for null before logging the error.
                www_dic_file = new WWW(UrlDefine.UrlAssetBundleNameDic);
                yield return www_dic_file;
                if (!string.IsNullOrEmpty(www_dic_file.error))
                {
                    Debug.LogError("从网络下载dict文件失败");
                    //dicName是空，对ABMgr的isABExist有影响，也会有ab包下载失败的问题
                    //因为使用ab资源的时候用的是真实名字，而不是平台文件名，所以即使没有平台文件名也能加载
                    //但是遇到更新了ab包时就会强制更新了，如果没有dict文件，更新了ab包后缺失的就是dict文件对本地平台文件名对应关系的修改了
                    www_dic_file.Dispose();
                    www_dic_file = null;
                    // 如果发生错误，退出该级协程
                    m_Error = true;
                    yield break;
                }
            }

            /// <summary>
            /// 获取下载总量(MB)
            /// </summary>
            /// <param name="dict"></param>
            /// <param name="needDownload"></param>
            /// <returns></returns>
            private float GetDownloadSize(Dictionary<string, string> dict, List<string> needDownload)
            {
                // With a null list the fixed default is returned without reading dict. Otherwise
                // the total starts at zero, and each listed name adds the second comma part of its
                // entry divided by 1048576. For example "abc,2097152" adds 2.0 MB. Entries without
                // exactly two parts, and names missing from dict, are logged and skipped. A
                // non-numeric size makes int.Parse throw.
                float total = 53.4f;
                if (needDownload == null)
                {
                    return total;
                }
                total = 0;
                foreach (string abName in needDownload)
                {
                    if (dict.ContainsKey(abName))
                    {
                        string info = dict[abName];
                        string[] v = info.Split(',');
                        if (v.Length != 2)
                        {
                            Debug.LogError("hash128 And Size info Error AssetBundle Name : " + abName);
                            Debug.LogError("hash128 And Size info Error  : " + info);
                            continue;
                        }
                        float size = int.Parse(v[1].Trim()) / (1024.0f * 1024.0f);
                        total += size;
                    }
                    else
                    {
                        Debug.LogError("no " + abName + " in dict");
                    }
                }
                return total;
            }

            /// <summary>
            /// Downloads the bundles one after another. A failed bundle sets m_Error but the loop
            /// goes on with the rest, and the caller checks the flag afterwards. Progress after
            /// each bundle is its position over the count, so the third of four gives 0.75. The
            /// platform manifest is fetched only when the list is not empty, after all bundles.
            /// </summary>
            private IEnumerator DownLoadAssetBundleSync(List<string> list, bool compress)
            {
                Debug.Log("download list.Count = " + list.Count);
                if (list.Count > 0)
                {
                    foreach (string asset_bundle_name in list)
                    {
                        Notify("下载：" + asset_bundle_name);
                        yield return StartCoroutine(DownLoadAssetBundleSync(asset_bundle_name, compress));
                        if (m_Progress != null)
                        {
                            m_Progress.fillAmount = (list.IndexOf(asset_bundle_name) + 1) / (float)(list.Count);
                        }
                    }
                    //下载AndroidManifest文件，成功了再保存到本地
                    yield return StartCoroutine(DownLoadAndroidManifestFile());
                }
                Debug.Log("所有需要下载的 AssetBundle 都已下载完成！");
                GC.Collect();
            }

            private IEnumerator DownLoadAndroidManifestFile()
            {
                // The manifest sits in the platform folder and has the platform's own name, so the
                // URL repeats it.
                string manifestUrl = UrlDefine.AssetBundleFileBaseBaseUrl + AssetFiles.GetPlatformName() + "/" + AssetFiles.GetPlatformName();
                WWW www_manifest = new WWW(manifestUrl);
                yield return www_manifest;

                if (!string.IsNullOrEmpty(www_manifest.error))
                {
                    Debug.LogError("download manifest from " + manifestUrl + " error " + www_manifest.error);
                    m_Error = true;
                    www_manifest.Dispose();
                    www_manifest = null;
                    yield break;
                }

                string assetBundlePath = AssetFiles.root_dir + "/asset_bundle_compressed/AssetBundles/" + AssetFiles.GetPlatformName();
                // Written into the local bundle folder with the flag set to true, as in the
                // seeding step.
                AssetFiles.SaveFileToLocalDisk(assetBundlePath, AssetFiles.GetPlatformName(), www_manifest.bytes, true);
                www_manifest.Dispose();
                www_manifest = null;
            }

            /// <summary>
            /// 从服务器下载一个AB包，保存到本地
            /// </summary>
            /// <returns></returns>
            /// <param name="assetBundleName">asset_bundle_name.</param>
            /// <param name="compress">是否压缩保存</param>
            public IEnumerator DownLoadAssetBundleSync(string assetBundleName, bool compress)
            {
                // Builds both the local folder and the remote URL from the same platform name, so
                // the local layout mirrors the server's.
                string platformFolderForAssetBundles = AssetFiles.GetPlatformName();
                string assetBundlePath = AssetFiles.root_dir + "/asset_bundle_compressed/AssetBundles/" + platformFolderForAssetBundles;
                string assetBundleUrl = UrlDefine.AssetBundleFileBaseBaseUrl + platformFolderForAssetBundles + "/" + assetBundleName;
                WWW www_assetBundle = new WWW(assetBundleUrl);
                yield return www_assetBundle;
                if (string.IsNullOrEmpty(www_assetBundle.error))
                {
                    AssetFiles.SaveFileToLocalDisk(assetBundlePath, assetBundleName, www_assetBundle.bytes, compress);
                }
                else
                {
                    Debug.LogError("DownLoadAssetBundleSync " + assetBundleName + " Failed ! Error : " + www_assetBundle.error);
                    m_Error = true;
                }
                // Disposed on both paths so the downloaded bytes are released before the next
                // bundle.
                www_assetBundle.Dispose();
                www_assetBundle = null;
            }

            /// <summary>
            /// 复制StreamingAssets里面压缩好的AssetBundle，解压到persistentDataPath里
            /// </summary>
            /// <returns>The compressed AB to persistent data path.</returns>
            IEnumerator CopyCompressedABToPersistentDataPath()
            {
                //AB包在StreamingAssets里面
                string AB_path_in_StreamingAssets = Application.streamingAssetsPath + "/AssetBundles/" + AssetFiles.GetPlatformName() + "/";
                // Seeding is needed when the compressed-bundle folder does not exist (it is
                // created here) or when the local version file is missing.
                bool need_copy_ab = false;
                //如果内部存储ab目录不存在，则需要copy所有的ab过去
                try
                {
                    string assetBundlePathInternal = AssetFiles.root_dir + "/asset_bundle_compressed";
                    if (!Directory.Exists(assetBundlePathInternal))
                    {
                        need_copy_ab = true;
                        Directory.CreateDirectory(assetBundlePathInternal);
                    }
                    else
                    {
                        string[] allABFiles = Directory.GetFiles(assetBundlePathInternal);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("create /asset_bundle_compressed failed : " + ex.StackTrace);
                }
                if (!need_copy_ab)
                {
                    try
                    {
                        //如果内部存储asset_bundle_version.txt文件不存在，则需要copy所有的ab过去
                        string ab_version_file_path = AssetFiles.root_dir + "/dabolo/asset_bundle_version.txt";
                        // A missing version file also forces seeding, because that file is copied
                        // last and its absence means an earlier seeding did not finish.
                        if (!File.Exists(ab_version_file_path))
                        {
                            need_copy_ab = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("create /asset_bundle_compressed failed : " + ex.StackTrace);
                    }
                }

                if (need_copy_ab)
                {
                    //先获取asset_bundle_version.txt文件
                    string version_file = AB_path_in_StreamingAssets + "asset_bundle_version.txt";
                    WWW www_ab_version_in_streaming = new WWW(version_file);
                    yield return www_ab_version_in_streaming;
                    //获取全部ab的name
                    bool compressed = false;
                    string[] fileNames = null;
                    if (string.IsNullOrEmpty(www_ab_version_in_streaming.error))
                    {
                        // Reads the bundle names and the compressed flag from the version file
                        // shipped in StreamingAssets.
                        fileNames = GetAllAssetBundleNamesInVersionFile(www_ab_version_in_streaming.text, out compressed);
                    }
                    else
                    {
                        Debug.LogError("get version file in streaming asset folder Failed!" + version_file);
                        www_ab_version_in_streaming.Dispose();
                        yield break;
                    }
                    // An empty name list also covers a version file that failed to parse, since
                    // that returns no names; seeding then stops with nothing copied.
                    if (fileNames.Length == 0)
                    {
                        Debug.LogError("no files in version!" + www_ab_version_in_streaming.text);
                        www_ab_version_in_streaming.Dispose();
                        yield break;
                    }
                    www_ab_version_in_streaming.Dispose();

                    string version_file_dest_path = AssetFiles.root_dir + "/dabolo";
                    string dest_path = AssetFiles.root_dir + "/asset_bundle_compressed/AssetBundles/" + AssetFiles.GetPlatformName();
                    //一个一个复制到persistanceDataPath中
                    for (int i = 0; i < fileNames.Length; i++)
                    {
                        string fileName = fileNames[i];
                        string src_file = AB_path_in_StreamingAssets + fileName;
                        Notify("初始化：" + fileName + "(不消耗流量)");
                        yield return StartCoroutine(CopyFileFromStreamingAssetsFolder(src_file, dest_path, fileName, compressed));
                        if (m_Progress != null)
                        {
                            // The denominator keeps two steps in reserve; with 8 bundles the bar
                            // reads 0.8 after the last bundle, 0.9 after the manifest and
                            // dictionary, and 1 at the end.
                            m_Progress.fillAmount = (i+1) / ((float)(fileNames.Length + 2));
                        }
                    }
                    string manifest_file = AB_path_in_StreamingAssets + AssetFiles.GetPlatformName();
                    Notify("初始化：" + AssetFiles.GetPlatformName() + "(不消耗流量)");
                    // The manifest is saved with the flag set to true, whatever the version file
                    // says about the bundles.
                    yield return StartCoroutine(CopyFileFromStreamingAssetsFolder(manifest_file, dest_path, AssetFiles.GetPlatformName(), true));
                    string dic_file = AB_path_in_StreamingAssets + "dictionary_file.txt";
                    string dic_file_dest_path = AssetFiles.root_dir + "/dabolo";
                    yield return StartCoroutine(CopyFileFromStreamingAssetsFolder(dic_file, dic_file_dest_path, "dictionary_file.txt"));
                    if (m_Progress != null)
                    {
                        m_Progress.fillAmount = (fileNames.Length + 1) / ((float)(fileNames.Length + 2));
                    }

                    // scriptVariableInfoFile
                    string scriptVariableInfoFile = AB_path_in_StreamingAssets + "allVariableInfo.txt";
                    string scriptVariableInfoFileDestPath = AssetFiles.root_dir + "/dabolo";
                    yield return StartCoroutine(CopyFileFromStreamingAssetsFolder(scriptVariableInfoFile, scriptVariableInfoFileDestPath, "allVariableInfo.txt"));
                    // scriptInGameObjectInfoFile
                    string scriptInGameObjectInfoFile = AB_path_in_StreamingAssets + "allScriptInGameObjectInfo.txt";
                    string scriptInGameObjectInfoFileDestPath = AssetFiles.root_dir + "/dabolo";
                    yield return StartCoroutine(CopyFileFromStreamingAssetsFolder(scriptInGameObjectInfoFile, scriptInGameObjectInfoFileDestPath, "allScriptInGameObjectInfo.txt"));
                    // ButtonInGameObject
                    string ButtonInGameObjectInfoFile = AB_path_in_StreamingAssets + "ButtonInGameObjectInfo.txt";
                    string ButtonInGameObjectInfoFileDestPath = AssetFiles.root_dir + "/dabolo";
                    // The version file is copied after this one, last of all, so an interrupted
                    // seeding leaves no local version file and the next start seeds again.
                    yield return StartCoroutine(CopyFileFromStreamingAssetsFolder(ButtonInGameObjectInfoFile, ButtonInGameObjectInfoFileDestPath, "ButtonInGameObjectInfo.txt"));

                    //把version文件最后复制
                    yield return StartCoroutine(CopyFileFromStreamingAssetsFolder(version_file, version_file_dest_path, "asset_bundle_version.txt"));

                    if (m_Progress != null)
                    {
                        m_Progress.fillAmount = 1;
                    }
                }
            }

            /// <summary>
            /// Reads through WWW because on Android streamingAssetsPath points inside the APK,
            /// where System.IO cannot read. A failure only logs; it does not set m_Error, so
            /// seeding goes on.
            /// </summary>
            private IEnumerator CopyFileFromStreamingAssetsFolder(string src_file, string dest_path, string file_name, bool compressed = false)
            {
                WWW www_ab = new WWW(src_file);
                yield return www_ab;
                if (string.IsNullOrEmpty(www_ab.error))
                {
                    AssetFiles.SaveFileToLocalDisk(dest_path, file_name, www_ab.bytes, compressed);
                }
                else
                {
                    Debug.LogError("CopyFileFromStreamingAssetsFolder Failed ! File Path " + dest_path);
                }
                www_ab.Dispose();
            }

            /// <summary>
            /// Every key of the version table except the metadata keys time, count, hash and zip is
            /// a bundle name. If the table is null or has no "zip" key, the exception is caught and
            /// an empty array comes back, with isCompressed left false.
            /// </summary>
            private string[] GetAllAssetBundleNamesInVersionFile(string version_file_content, out bool isCompressed)
            {
                isCompressed = false;
                List<string> ret = new List<string>();
                try
                {
                    if (version_file_content == null)
                    {
                        Debug.LogError("GetAllAssetBundleNamesInVersionFile open version file failed !");
                    }
                    else
                    {
                        Dictionary<string, string> new_version_dic = AssetFiles.GetVersionDictionary(version_file_content);
                        isCompressed = (new_version_dic["zip"] == "c");

                        foreach (var item in new_version_dic)
                        {
                            if (item.Key == "time" || item.Key == "count" || item.Key == "hash" || item.Key == "zip")
                            {
                                continue;
                            }
                            ret.Add(item.Key);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("GetAllAssetBundleNamesInVersionFile handle version file failed !" + ex);
                }
                return ret.ToArray();
            }

            /// <summary>
            /// Reads a six-line text where each line is "key,value" and takes the value after the
            /// first comma: package, APK name, version name, version code, forced flag and patch
            /// size, in that order. Any other line count only logs. The versions are compared with
            /// the same arithmetic as CheckApkUpdate.
            /// </summary>
            private IEnumerator CheckPlayerUpdate()
            {
                WWW www_json = new WWW(UrlDefine.PlayerVersionJsonUrl);
                yield return www_json;

                if (!string.IsNullOrEmpty(www_json.error))
                {
                    Debug.LogError("Get Player Update Version Json Failed !");
                    yield break;
                }

                string[] allPlayerVersionInfo = www_json.text.Split('\n');

                if (allPlayerVersionInfo.Length != 6)
                {
                    Debug.LogError("Something Wrong Happened in ServerVersionFile !");
                }
                else
                {
                    VersionCode = allPlayerVersionInfo[3].Split(',')[1].Trim();
                    string currentlyVersion = Application.version;
                    string[] curVersionCodes = currentlyVersion.Split('.');
                    int curVersionCode = int.Parse(curVersionCodes[0].Trim()) * 1000 +
                        int.Parse(curVersionCodes[1].Trim()) * 100 +
                        int.Parse(curVersionCodes[2].Trim());

                    VersionName = allPlayerVersionInfo[2].Split(',')[1].Trim();
                    string[] serverVersionCodes = VersionName.Split('.');
                    int serverVersionCode = int.Parse(serverVersionCodes[0].Trim()) * 1000 +
                        int.Parse(serverVersionCodes[1].Trim()) * 100 +
                        int.Parse(serverVersionCodes[2].Trim());
                    if (serverVersionCode > curVersionCode)
                    {
                        Debug.Log("Need Update Player !");
                        b_UpdatePlayer = true;
                        PackageName = allPlayerVersionInfo[0].Split(',')[1].Trim();
                        ApkName = allPlayerVersionInfo[1].Split(',')[1].Trim();
                        VersionName = allPlayerVersionInfo[2].Split(',')[1].Trim();
                        ForcedUpdate = allPlayerVersionInfo[4].Split(',')[1].Trim();
                        PatchSize = allPlayerVersionInfo[5].Split(',')[1].Trim();
                    }
                }
            }

            private void NotifyGameOPerationMode()
            {
                Debug.Log("Platform: UNITY_ANDROID, " + Application.platform);
                Debug.Log("已接入游久 SDK ！");
            }

            /// <summary>
            /// 根据渠道ID和版本号获取所有url信息 包括 游久SDK的APPID和APPKEY，渠道信息，资源字典文件的地址
            /// </summary>
            /// <returns></returns>
            IEnumerator GetAllUrlByChannel()
            {
                // Posts the app version, a fixed resource version, the channel ID and the area,
                // and expects XML whose first all_url_and_version_info element carries every
                // needed value as an attribute.
                WWWForm form = new WWWForm();
                form.AddField("appVersion", Application.version);//版本号
                form.AddField("resVersion", "f7a4e4cdaaf6e2627795aec27768487556e53295");//资源版本
                form.AddField("channel", m_GameChannelID);//渠道
                form.AddField("area", "zh-cn");//语言，原本是区域的意思，其实应该没被用到过，后来好像用它判断了语言
                WWW www = new WWW("http://203.0.113.10:80/dabolo_formal/all_url_info_php/all_url_and_version_info.php", form);
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    m_Error = true;
                    yield break;
                }
                try
                {
                    XmlDocument all_info_doc = new XmlDocument();
                    // With no resolver, external DTDs and entities in the response are not
                    // fetched.
                    all_info_doc.XmlResolver = null;
                    all_info_doc.LoadXml(www.text);
                    XmlNodeList all_url_and_version_info = all_info_doc.GetElementsByTagName("all_url_and_version_info");
                    if (all_url_and_version_info == null || all_url_and_version_info.Count == 0)
                    {
                        Debug.LogError("解析 all_url_info.php 失败！");
                        m_Error = true;
                        yield break;
                    }
                    XmlNode AllUrlAndVersionInfo = all_url_and_version_info.Item(0);

                    // A missing attribute makes the indexer return null, so .Value throws; the
                    // catch below turns that into m_Error.
                    string url_system_notice = AllUrlAndVersionInfo.Attributes["url_system_notice"].Value;
                    string url_server_info = AllUrlAndVersionInfo.Attributes["url_server_info"].Value;
                    string url_apk_base = AllUrlAndVersionInfo.Attributes["url_apk_base"].Value;
                    string url_player_version_json = AllUrlAndVersionInfo.Attributes["url_player_version_json"].Value;
                    string url_assetbundle_base = AllUrlAndVersionInfo.Attributes["url_assetbundle_base"].Value;
                    string ab_file_count = AllUrlAndVersionInfo.Attributes["ab_file_count"].Value;
                    string ab_hash_code = AllUrlAndVersionInfo.Attributes["ab_hash_code"].Value;
                    string ab_create_time = AllUrlAndVersionInfo.Attributes["ab_create_time"].Value;
                    string apk_package_name = AllUrlAndVersionInfo.Attributes["apk_package_name"].Value;
                    string apk_apk_name = AllUrlAndVersionInfo.Attributes["apk_apk_name"].Value;
                    string apk_version_name = AllUrlAndVersionInfo.Attributes["apk_version_name"].Value;
                    string apk_version_code = AllUrlAndVersionInfo.Attributes["apk_version_code"].Value;
                    string apk_force_update_flag = AllUrlAndVersionInfo.Attributes["apk_force_update_flag"].Value;
                    string apk_patch_size = AllUrlAndVersionInfo.Attributes["apk_patch_size"].Value;
                    string server_maintains = AllUrlAndVersionInfo.Attributes["server_maintains"].Value;
                    string channel = AllUrlAndVersionInfo.Attributes["channel"].Value;
                    string area = AllUrlAndVersionInfo.Attributes["area"].Value;

                    // After this call the version file, dictionary, bundle and info-file URLs used
                    // later are available from UrlDefine.
                    UrlDefine.SetAllUrlInfo(url_system_notice, url_server_info, url_player_version_json, url_assetbundle_base);
                    VersionCode = apk_version_code;
                    PackageName = apk_package_name;
                    ApkName = apk_apk_name;
                    VersionName = apk_version_name;
                    ForcedUpdate = apk_force_update_flag;
                    PatchSize = apk_patch_size;
                    ApkUrl = url_apk_base;
                    // A non-numeric server_maintains also ends in the catch and sets m_Error.
                    ServerMaintains = int.Parse(server_maintains);
                }
                catch (Exception e)
                {
                    Debug.LogError("解析 all_url_info.php 失败！" + e + '\n' + e.StackTrace);
                    m_Error = true;
                }
            }
            /// <summary>
            /// 检查Apk的版本
            /// </summary>
            bool CheckApkUpdate()
            {
                // Turns "a.b.c" into a*1000 + b*100 + c, so "1.2.3" gives 1203 and a server
                // "1.3.0" gives 1300, which is higher and sets b_UpdatePlayer. Both versions need
                // at least three numeric parts, or the parse or index throws.
                string version = Application.version;
                string[] vArray = version.Split('.');
                int cur = int.Parse(vArray[0].Trim()) * 1000 + int.Parse(vArray[1].Trim()) * 100 + int.Parse(vArray[2].Trim());

                string[] s_vArray = VersionName.Split('.');
                int server_code = int.Parse(s_vArray[0].Trim()) * 1000 + int.Parse(s_vArray[1].Trim()) * 100 + int.Parse(s_vArray[2].Trim());
                if (server_code > cur)
                {
                    Debug.Log("Need Update Player !");
                    b_UpdatePlayer = true;
                    return true;
                }
                else
                {
                    b_UpdatePlayer = false;
                    return false;
                }
            }

            /// <summary>
            /// 得到渠道ID
            /// </summary>
            /// <returns></returns>
            IEnumerator GetChannelID()
            {
                // Asks the native side for the channel, then yields each frame until
                // JCC_SetChannelID stores a non-empty ID; a malformed reply leaves it empty and
                // the wait goes on.
                UrlDefine.CCJ_GetChannelID();
                while (m_GameChannelID == string.Empty)
                {
                    yield return null;
                }
            }

            /// <summary>
            /// 其他 SDK 赋值
            /// </summary>
            /// <param name="channelInfo">Channel info.</param>
            public void JCC_SetChannelID(string channelInfo)
            {
                // Expects "platformID|channelId|platform|uuid" with exactly four parts; anything
                // else is logged and leaves all fields unchanged.
                string[] res = channelInfo.Split('|');
                if (res.Length != 4)
                {
                    Debug.LogError("Error in JCC_SetChannelID !");
                    return;
                }
                string platformID = res[0].Trim();
                string channelId = res[1].Trim();
                string platform = res[2].Trim();
                string uuid = res[3].Trim();
                m_GameSDKChannelID = platformID;
                m_GameChannelID = channelId;
                m_DevicePlatform = platform;
                m_UUID = uuid;
                // Two specific channel IDs each select one logo, and every other channel shows the
                // first, so exactly one of the three logo sprites is active.
                if (m_GameChannelID == "yltpp_20004version_")
                {
                    m_Logo_UC.gameObject.SetActive(false);
                    m_Logo_360.gameObject.SetActive(true);
                    m_Logo_Baidu.gameObject.SetActive(false);
                }
                else if (m_GameChannelID == "yltpp_20002version_")
                {
                    m_Logo_UC.gameObject.SetActive(false);
                    m_Logo_360.gameObject.SetActive(false);
                    m_Logo_Baidu.gameObject.SetActive(true);
                }
                else
                {
                    m_Logo_UC.gameObject.SetActive(true);
                    m_Logo_360.gameObject.SetActive(false);
                    m_Logo_Baidu.gameObject.SetActive(false);
                }
            }
    }
}
