/*
 * Updates one weapon button, which has an ammo label, an active highlight, a fill image and an
 * error flash. The fill shows either a refilling cooldown or a heat level. Child parts are found
 * once by name, through either Initialise or Awake. While timeLeft is positive, Update drives the
 * fill from empty to full; otherwise the fill is left to SetHeat.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using UnityEngine;

public class WeaponButtonHelper : MonoBehaviour {
    
    public WeaponManager.WeaponType weaponType;

    private bool activated = false;
    private bool errorIsShown = false;

    private Text myText;
    private Image cooldownImage;
    private Image activeImage;
    private Image errorImage;

    private float timeLeft;
    private float cooldownTime;
    private float fillProportion;
    private StringBuilder sb;

    private CanvasGroup canvasGroup;
    private float currentFlashTime = 0f;
    private float flashTime = 0.5f;

    /// <summary>
    /// Lets a caller wire up the child references before Awake has run; the activated guard turns
    /// the later call into a no-op.
    /// </summary>
    public void Initialise () {
        FindComponents ();
    }

    private void Awake(){
        FindComponents ();
    }

    private void OnEnable(){
        // Clears a flash cut short by deactivation, which also stops its coroutine; without
        // resetting errorIsShown here, VisualiseError would stay blocked.
        errorImage.gameObject.SetActive (false);
        errorIsShown = false;
        SetHeat (0);
    }
   
    void Update(){
        if (timeLeft > 0.0) {
            timeLeft -= Time.deltaTime;
            // Rises from 0 to 1; for example, 1 s into a 4 s cooldown gives 0.25.
            fillProportion = (cooldownTime - timeLeft) / cooldownTime;

            cooldownImage.fillAmount = fillProportion;
        }
    }

    public void SetHeat (float heatPercent) {
        cooldownImage.fillAmount = heatPercent;
    }

    public void SetText(int ammo){
        // 999 leaves the current text unchanged; zero or less shows a dash.
        if (ammo == 999) {
            return;
        }
        if (ammo <= 0) {
            myText.text = " - ";
        } else {
            myText.text = ammo.ToString();
        }
    }
    public void VisualiseCooldown(float cdTime){
        cooldownTime = cdTime;
        timeLeft = cdTime;
    }
    public void ActivateButton(bool activate){
        if (activate) {
            activeImage.enabled = true;
        } else {
            activeImage.enabled = false;
        }
    }
    public void VisualiseError(){
        // Prevents overlapping flashes, which would share canvasGroup and currentFlashTime.
        if (errorIsShown) {
            return;
        }
        // Coroutines can't start on an inactive object, so in that case no flash is shown.
        if (isActiveAndEnabled) {
            
            StartCoroutine(ShowFlashEffect(errorImage));
        }
    }
    public void ResetCooldown(){
        cooldownTime = 1;
        // Continues from the current fill on a one-second scale; with a fill of 0.3, timeLeft
        // becomes 0.7, Update recomputes 0.3 and reaches full after 0.7 s.
        timeLeft = 1 * (1 - fillProportion);
    }
    private IEnumerator ShowFlashEffect(Image image){
        errorIsShown = true;
        image.gameObject.SetActive (true);
        canvasGroup = image.GetComponent<CanvasGroup>();
        currentFlashTime = 0f;
        while(currentFlashTime < flashTime){
            canvasGroup.alpha = (flashTime - currentFlashTime) / flashTime;
            currentFlashTime += Time.deltaTime;
            yield return null;
        }
        image.gameObject.SetActive (false);
        errorIsShown = false;
    }
    void Clear(StringBuilder sb){
        try {
            sb.Length = 0;
            for (int i = 0; i < sb.Capacity; ++i) {
                sb.Append(" ");
            }
            sb.Length = 0;
        } catch {
            // ignored
        }
    }

    void FindComponents() {
        if (activated) {
            return;
        }

        activated = true;

        Transform[] trs = this.transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform tr in trs) {
            if (tr.name == "Text") {
                myText = tr.GetComponent<Text>();
            }
            if (tr.name == "CooldownImage") {
                cooldownImage = tr.GetComponent<Image>();
            }
            if (tr.name == "ActiveImage") {
                activeImage= tr.GetComponent<Image>();
            }
            if (tr.name == "ErrorImage") {
                errorImage = tr.GetComponent<Image>();
            }
        }
    }
}
