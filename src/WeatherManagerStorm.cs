/*
 * Repeats a storm cycle: two or three quick lightning flashes that pulse the main light above its
 * base intensity, then a random thunder sound if sounds are enabled, then a pause of 0.7 to 1.2
 * times maxStepTime at base intensity. The base is read from the light each time the component is
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherManagerStorm : MonoBehaviour {

    public float maxStepTime;
    public Light mainGameLight;
    public AudioSource[] thunderSounds;

    float effectOffLightPower;
    float effectOnLightPower;

    // storm light parameters
    float lightningTime = 0.3f, partTime, lifetime, ratio, sunTime;

    void OnEnable () {
        effectOffLightPower = mainGameLight.intensity;
        StartCoroutine (StormEffectCor ());
    }

    void OnDisable () {
        StopAllCoroutines ();
        // A flash cut short would leave the light bright, and OnEnable would take that as the base.
        mainGameLight.intensity = effectOffLightPower;
    }
    float GetNextRainTime () {
        return UnityEngine.Random.Range (0.7f, 1.2f) * maxStepTime;
    }

    IEnumerator StormEffectCor () {
        while (true) {
            #region storm lightning

            // The int overload excludes the upper bound, so this yields 2 or 3 flashes.
            int flashCount = UnityEngine.Random.Range (2, 4);
            int flashesDone = 0;


            while (flashesDone < flashCount) {
                lifetime = 0;
                partTime = UnityEngine.Random.Range (0.5f, 1.5f) * lightningTime;
                // Flash peak is 5 to 10 times the base and is added on top of it.
                effectOnLightPower = UnityEngine.Random.Range (5f, 10f) * effectOffLightPower;

                while (lifetime < partTime) {
                    // 3.14 approximates pi, so the ratio rises from about 0 to 1 at mid-flash and
                    // falls back: base 1 and peak 7 give intensity 8 at the middle.
                    ratio = Mathf.Cos (3.14f * (lifetime / partTime - 0.5f));

                    mainGameLight.intensity = effectOffLightPower + effectOnLightPower * ratio;

                    lifetime += Time.deltaTime;
                    yield return null;
                }
                flashesDone++;
            }

            // thunded begin ===================================
            if (SettingsManager.enableSounds && thunderSounds.Length > 0) {
                // Random index over all sounds; a null slot is skipped, so no thunder plays that
                // cycle.
                int thundedNum = UnityEngine.Random.Range (0, thunderSounds.Length);
                if (thunderSounds[thundedNum] != null) {
                    thunderSounds[thundedNum].Play ();
                }
            }

            sunTime = GetNextRainTime ();

            lifetime = 0;
            // The last frame of a flash leaves the light slightly above base, so it is reset here.
            mainGameLight.intensity = effectOffLightPower;

            while (lifetime < sunTime) {
                lifetime += Time.deltaTime;
                yield return null;
            }
            #endregion
        }
    }
}
