/*
 * Drives the orbital support button. Update counts timeLeft down and drains the cooldown image.
 * SetReady then marks the button ready, hides the image and fades in the flash child for a moment.
 * CallOrbitalSupport switches the GameManager to the orbital support screen when the button is
 * ready, and otherwise fades the error child. The ready state holds until ResetCooldown restarts
 * the countdown using the current, lengthened cooldownTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class OrbitalSupportButtonHelper : MonoBehaviour {
    private bool activated;
    private bool isReady;
    private float timeLeft;
    /// <summary>
    /// Grows by 15 each time the button becomes ready, so successive cooldowns last 60, 75, 90
    /// seconds and so on.
    /// </summary>
    private float cooldownTime = 60f;
    private float fillProportion;

    Image cooldownImage;
    Image flashImage;
    Image errorImage;
    GameManager gameManager;

    private void Awake(){
        FindComponents ();
        // Must run after FindComponents, because ResetCooldown touches cooldownImage.
        ResetCooldown ();
    }

    private void OnEnable(){
        // Hides images left visible when OnDisable stopped a flash coroutine partway through.
        flashImage.gameObject.SetActive (false);
        errorImage.gameObject.SetActive (false);
    }
    public void CallOrbitalSupport(){
        if (isReady) {
            
            gameManager.ChangeMode (UIScreen.UIScreenType.GameOrbitalSupportUI);
        } else {
            VisualiseError ();
        }
    }
    void Update(){
        if (timeLeft > 0) {
            timeLeft -= Time.deltaTime;
            // Drains from 1 toward 0; for example, 30 s left of a 60 s cooldown gives a
            // half-filled image.
            fillProportion = timeLeft / cooldownTime;
            cooldownImage.fillAmount = fillProportion;
        } else {
            // The ready flash plays once, and later frames return here until ResetCooldown starts
            // a new countdown.
            if (isReady){
                return;
            } 
            SetReady ();
        }
    }
    void SetReady (){
        this.isReady = true;
        cooldownImage.enabled = false;
        cooldownTime += 15;
        StartCoroutine(ShowFlashEffect(flashImage));
    }
    public void VisualiseError(){
        StartCoroutine(ShowFlashEffect(errorImage));
    }
    public void ResetCooldown(){
        this.timeLeft = cooldownTime;
        cooldownImage.enabled = true;
        this.isReady = false;
    }
    private IEnumerator ShowFlashEffect(Image image){
        float maxFlashTime = 0.5f;
        image.gameObject.SetActive (true);
        CanvasGroup canvasGroup = image.GetComponent<CanvasGroup>();
        float currentFlashTime = 0f;
        while(currentFlashTime < maxFlashTime){
            // Alpha falls linearly from 1 toward 0 over half a second; 0.25 s in, it is 0.5. The
            // image needs a CanvasGroup.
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

        gameManager = ObjectFinder.GetGameManager();

        // Inactive children are included. When names repeat, the last match wins, and a name that
        // isn't found leaves its field null.
        Transform[] trs = this.transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform tr in trs) {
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

    void OnDisable(){
        StopAllCoroutines ();
    }
}
