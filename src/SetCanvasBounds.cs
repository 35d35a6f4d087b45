/*
 * In Awake, stretches the anchors of each listed RectTransform to the rectangle from GetSafeArea,
 * and does nothing on Android.
 */
using UnityEngine;

public class SetCanvasBounds : MonoBehaviour {

    public RectTransform[] rectTransforms;
    private RectTransform panel;
    private Rect lastSafeArea = new Rect(0, 0, 0, 0);

    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android) {
            return;
        }
        // GetSafeArea returns the whole screen from (0,0), so the anchors become (0,0) and (1,1).
        Rect safeArea = GetSafeArea();

        if (safeArea != lastSafeArea) {
            ApplySafeArea(safeArea);
        }
    }
        
    Rect GetSafeArea()
    {
        float x = 0;
        float y = 0;
        float width = Screen.width;
        float height = Screen.height;
        return new Rect(x, y, width, height);
    }

    void ApplySafeArea(Rect area)
    {
        var anchorMin = area.position;
        var anchorMax = area.position + area.size;
        // Converts pixel coordinates to 0..1 anchor fractions; on a 1920x1080 screen, a rect at
        // (0,0) of size (1920,1080) gives anchors (0,0) to (1,1).
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        for (int i = 0; i < rectTransforms.Length; i++) {
            panel = rectTransforms [i];
            // Null slots in the array are skipped.
            if (panel != null) {
                panel.anchorMin = anchorMin;
                panel.anchorMax = anchorMax;
            }
        }
        lastSafeArea = area;
    }
}
