/*
 * Adds components to its own GameObject at Start, looking up each name in m_ScriptsToAdd as type
 * "Game.<name>" in the assembly held by DownLoadSceneManager.m_assembly. If that assembly is null,
 * nothing is added, and names that don't resolve are logged and skipped.
 */
using UnityEngine;
using System.Reflection;

namespace Game
{
    public class AddScriptsToSceneObjectFromDll : MonoBehaviour
    {
        public string[] m_ScriptsToAdd;

        // Use this for initialization
        void Start()
        {
            if (DownLoadSceneManager.m_assembly == null)
            {
                Debug.LogError("assembly is null !");
                return;
            }
            Assembly assembly = DownLoadSceneManager.m_assembly;

            for (int i = 0; i < m_ScriptsToAdd.Length; ++i)
            {
                System.Type type = assembly.GetType("Game." + m_ScriptsToAdd[i]);
                if (type == null)
                {
                    Debug.LogError("Can not Get Type Game." + m_ScriptsToAdd[i]);
                    continue;
                }

                this.gameObject.AddComponent(type);
            }
        }
    }
}
