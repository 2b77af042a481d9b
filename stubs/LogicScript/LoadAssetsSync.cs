// Stand-in for the downloaded game logic (the asset "Dabolo_logicScript" in
// logic_script_dll.unity3d): only LoadAssetsSync, which opens the downloaded manifest and then
// tells the launcher scene that it is loaded.
using UnityEngine;

namespace Game
{
    public class LoadAssetsSync : MonoBehaviour
    {
        void Start()
        {
            string platform = AssetFiles.GetPlatformName();
            string manifest = AssetFiles.root_dir + "/asset_bundle_compressed/AssetBundles/" + platform + "/" + platform;
            if (AssetBundle.CreateFromFile(manifest) == null)
            {
                Debug.LogError("LoadAssetsSync: no manifest at " + manifest);
                return;
            }
            UrlDefine.IsManifestFileLoaded = true;
        }
    }
}
