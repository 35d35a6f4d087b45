/*
 * At start, shows the application version, prefixed with "v.", in a Text component on the same
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionVisualizer : MonoBehaviour 
{
	Text versionText;

	void Start()
	{
		versionText = GetComponent<Text>();
		if (versionText != null)
		{
			versionText.text = "v." + Application.version;
		}
	}
}
