/*
 * Draws the frame time in milliseconds and the frames per second as a label in the top-left
 * corner. The label is sized from the screen height and smoothed over recent frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
	float deltaTime = 0.0f;
    public int Fontsize = 2;
    public Color TextColor = Color.white;

	void Update()
	{
		// This is an exponential moving average: each frame moves the stored value a tenth of the
		// way toward the latest frame time.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}

	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
		GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 30);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * Fontsize / 30;
		style.normal.textColor = TextColor;
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text, style);
	}
}
