/*
 * Shows a full-screen tint on this object's Image that fades to clear over two seconds of scaled
 * game time. VisualiseFlash picks the tint and then either starts the fade coroutine or restarts
 * the one already running. The visCorRunning flag, shared by both methods, decides which of the
 * two happens. OnDisable cancels the fade and clears that flag, so the next call starts a new
 * fade.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScreenFlash : MonoBehaviour {

    public enum flashMode {damage = 1, bonus = 2, bonusLight = 3}

    private float flasMaxShowTime = 2;

    private Image flashImage;

    private Color flashColorDamage = new Color(1.0f, 0, 0, 0.2f);

    private Color flashColorBonus = new Color(0, 1.0f, 0, 0.2f);
    private Color flashColorBonusLight = new Color(0, 1.0f, 0, 0.1f);

    private Color flashColor;

    bool visCorRunning;

    Coroutine flashCor;

    float flasShowTime;

    int damageInt = 0;

    void Awake()
    {
        flashImage = GetComponent<Image>();
    }

    public void VisualiseFlash(int flashType)
    {
        if (flashType == 1)                       //为攻击闪屏                     
        {
            flashColor = flashColorDamage;
        }
        else if (flashType == 2)                   // 为拾取闪屏
        {
            flashColor = flashColorBonus;
        }
        else if (flashType == 3)
        {
            flashColor = flashColorBonusLight;
        }

        // A fade in progress is not stopped; rewinding its timer to zero makes it start again from
        // the new colour at full strength. A flashType other than 1, 2 or 3 keeps the previous
        // colour.
        if (visCorRunning)
        {
            flasShowTime = 0;
        }
        else
        {
            flashCor = StartCoroutine(FlashVisCor());
        }
    }
    protected IEnumerator FlashVisCor()
    {
        visCorRunning = true;
        flashImage.enabled = true;
        flasShowTime = 0;
        while (flasShowTime < flasMaxShowTime)
        {
            // Linear fade from the chosen colour toward transparent black. For damage at 1 s of 2,
            // t = 0.5 gives red 0.5 and alpha 0.1.
            flashImage.color = Color.Lerp(flashColor, Color.clear, flasShowTime / flasMaxShowTime);
            flasShowTime += Time.deltaTime;
            yield return null;
        }
        flashImage.enabled = false;

        visCorRunning = false;
    }

    void OnDisable()
    {
        if (flashCor != null)
        {
            StopCoroutine(flashCor);
        }
        StopAllCoroutines();
        flashImage.color = Color.clear;
        flashImage.enabled = false;
        // Without this reset the flag would stay true after the stopped coroutine, and later
        // VisualiseFlash calls would only rewind a timer that no coroutine reads.
        visCorRunning = false;
    }
}
