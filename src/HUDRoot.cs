using UnityEngine;

/// <summary>
/// Simple script that represents the root of the UI vs the world heads-up display.
/// </summary>

[AddComponentMenu("NGUI/Examples/HUD Root")]
public class HUDRoot : MonoBehaviour
{
	/// <summary>
	/// Static, so it holds the HUDRoot that ran Awake last. Nothing clears it on destroy.
	/// </summary>
	static public GameObject go;

	void Awake () { go = gameObject; }
}
