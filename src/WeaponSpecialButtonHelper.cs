/*
 * Drives a special weapon button. Update drains a cooldown image as timeLeft runs down; at zero it
 * hides the image and fades a flash child once. VisualiseCooldown starts a countdown,
 * VisualiseError fades the error child, and SetText sets the label. The button's number comes from
 * the digits in its object name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using UnityEngine;

public class WeaponSpecialButtonHelper : MonoBehaviour {

    private int myNum;
    private bool activated;
    private Text myText;
    private Image cooldownImage;
    private Image flashImage;
    private Image errorImage;
    private float timeLeft;
    private float cooldownTime;
    private float fillProportion;
    bool isReady = false;

    public int GetMyNum(){
        // Parsed once and cached; for example, the name Special3 gives 3. A name with no digits,
        // or with 0, leaves myNum at 0, so the regex runs again on every call.
        if (myNum == 0) {
            Match match = Regex.Match (transform.name , @"(\d+)");
            if (match.Success) {
                myNum = int.Parse (match.Groups [1].Value);
            }
        }
        // Also fills the child references, so callers can use the button before Awake runs.
        FindComponents ();
        
        return myNum;
    }

    private void Awake(){
        FindComponents ();
    }

    private void OnEnable(){
        // Hides images left visible when deactivating the object stopped a flash coroutine partway
        // through.
        flashImage.gameObject.SetActive (false);
        errorImage.gameObject.SetActive (false);
    }
    void Update(){
        if (timeLeft > 0) {
            timeLeft -= Time.deltaTime;
            // Drains from 1 to 0, the reverse of WeaponButtonHelper; for example, 2 s left of 8
            // gives 0.25.
            fillProportion = timeLeft / cooldownTime;
            cooldownImage.fillAmount = fillProportion;
        } else {
            // timeLeft starts at 0 and isReady at false, so without a VisualiseCooldown call the
            // first Update already plays the ready flash.
            if (!isReady) {
                VisualiseReady ();
            }
        }
    }
    private void VisualiseReady(){
        isReady = true;
        cooldownImage.enabled = false;
        StartCoroutine(ShowFlashEffect(flashImage));
    }
    public void SetText(string newText){
        myText.text = newText;
    }
    public void VisualiseCooldown(float cdTime){
        cooldownTime = cdTime;
        timeLeft = cdTime;
        cooldownImage.enabled = true;
        isReady = false;
    }
    public void VisualiseError(){
        StartCoroutine(ShowFlashEffect(errorImage));
    }
    public void ResetCooldown(){
        cooldownTime = 1;
        // With fillProportion 0.3, timeLeft becomes 0.7 and cooldownTime 1, so the next Update
        // shows about 0.7 and drains to empty in 0.7 s.
        timeLeft = 1 * (1 - fillProportion);
        isReady = false;
    }

    private IEnumerator ShowFlashEffect(Image image){
        float maxFlashTime = 0.5f;
        image.gameObject.SetActive (true);
        CanvasGroup canvasGroup = image.GetComponent<CanvasGroup>();
        float currentFlashTime = 0f;
        while(currentFlashTime < maxFlashTime){
            canvasGroup.alpha = (maxFlashTime - currentFlashTime) / maxFlashTime;
            currentFlashTime += Time.deltaTime;
            yield return null;
        }
        image.gameObject.SetActive (false);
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
            if (tr.name == "FlashImage") {
                flashImage= tr.GetComponent<Image>();
            }

            if (tr.name == "ErrorImage") {
                errorImage = tr.GetComponent<Image>();
            }
        }
    }

}
