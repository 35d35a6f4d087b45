/*
 * Runs a respawn cooldown in which the slider fills over the given seconds while the button stays
 * non-interactable, then unlocks the button. A zero or negative time unlocks it at once.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class RespawnUi : MonoBehaviour {

    public Slider cooldownSlider;
    public Button respawnButton;

    private float cooldownTime;
    private float coeff;

    public void StartCooldown (float cd) {
        if (cd > 0) {
            StartCoroutine(RespawnUiCooldown(cd));
        } else {
            respawnButton.interactable = true;
            cooldownSlider.value = 1f;
            cooldownSlider.enabled = false;
        }
    }

    private IEnumerator RespawnUiCooldown (float maxCooldownTime) {
        cooldownTime = 0;
        coeff = 0;
        cooldownSlider.value = 0;
        respawnButton.interactable = false;
        cooldownSlider.enabled = true;
        while(coeff < 1f)
        {
            cooldownTime += Time.deltaTime; 
            // When Time.deltaTime*100 is 1 or more (100 fps or below), Lerp clamps and coeff
            // equals elapsed/max; for example, 1.5 s of a 3 s cooldown gives 0.5.
            coeff = Mathf.Lerp(coeff, cooldownTime / maxCooldownTime, Time.deltaTime * 100f);
            cooldownSlider.value = coeff;
            yield return null;
        }
        respawnButton.interactable = true;
        cooldownSlider.enabled = false;
    }

    void OnDisable () {
        StopAllCoroutines();
    }
}
