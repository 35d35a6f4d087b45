/*
 * Runs an endless rain cycle on a coroutine. It dims the main light, turns on the weather object
 * and its particle systems, and waits. It then brightens the light, stops emission, and waits out
 * the longest particle lifetime so live particles finish before the object is hidden. A random dry
 * spell follows. Each rain length is split into tenths: one to dim, eight of full rain, one to
 * brighten. MyParticleSystem stores each system's starting emission rate so emission can be cut to
 * zero and later restored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherManager : MonoBehaviour {

    List<MyParticleSystem> particleEmitters = new List<MyParticleSystem>();

    public float maxStepTime;
    public GameObject weatherEffect;
    public Light mainGameLight;

    public float effectOffLightPower;
    public float effectOnLightPower;

    bool isRain, controlLight;
    float nextRainTime, partTime, endTime, lifetime, rainTime, sunTime;

    float LightPower, difLightPower;

    float psDisableLifetime = 0;

    float maxPsLifeTime = 0;

    void OnEnable () {
        // Positive when the rain light is dimmer than the off light; the dim ramp subtracts this
        // gap and the brighten ramp adds it back.
        difLightPower = effectOffLightPower - effectOnLightPower;

        // The true argument also collects particle systems on inactive children.
        foreach (ParticleSystem ps in weatherEffect.GetComponentsInChildren<ParticleSystem> (true)) {
            particleEmitters.Add (new MyParticleSystem (ps));

            // Only the constant start lifetime is compared; this maximum sets how long to wait
            // after emission stops.
            if (ps.main.startLifetime.constant > maxPsLifeTime) {
                maxPsLifeTime = ps.main.startLifetime.constant;
            }
        }
        controlLight = mainGameLight != null;
        weatherEffect.SetActive (false);
        StartCoroutine (WeatherChangeCor ());
    }

    IEnumerator WeatherChangeCor () {
        while (true) {
            #region rain enable

            rainTime = GetNextRainTime ();

            lifetime = 0;
            partTime = rainTime / 10;
            #endregion

            while (lifetime < partTime) {
                // Linear fade from off to on power: with off 1 and on 0.3, the gap is 0.7, so
                // halfway gives 0.65.
                LightPower = effectOffLightPower - difLightPower * (lifetime / partTime);

                if (controlLight) {
                    mainGameLight.intensity = LightPower;
                }

                lifetime += Time.deltaTime;
                yield return null;
            }

            // set rain part 1 
            foreach (MyParticleSystem PS in particleEmitters) {
                PS.EnablePS ();
            }
            weatherEffect.SetActive (true);

            lifetime = 0;
            partTime = rainTime / 10;
            // Eight tenths of the rain time, e.g. 80 s of a 100 s rain.
            while (lifetime < partTime * 8) {
                lifetime += Time.deltaTime;
                yield return null;
            }

            lifetime = 0;
            partTime = rainTime / 10;
            while (lifetime < partTime) {

                LightPower = effectOnLightPower + difLightPower * (lifetime / partTime);

                if (controlLight) {
                    mainGameLight.intensity = LightPower;
                }

                lifetime += Time.deltaTime;
                yield return null;
            }

            // set rain part 2
            foreach (MyParticleSystem PS in particleEmitters) {
                PS.DisableEmission ();
            }

            lifetime = 0;
            // Particles already emitted keep playing until they expire, so the object is hidden
            // only after the longest start lifetime.
            while (lifetime < maxPsLifeTime) {

                lifetime += Time.deltaTime;
                yield return null;
            }

            weatherEffect.SetActive (false);

            #region rain disable

            sunTime = GetNextRainTime ();

            lifetime = 0;
            LightPower = effectOffLightPower;

            if (controlLight) {
                mainGameLight.intensity = LightPower;
            }

            yield return new WaitForSeconds (sunTime);

            #endregion
        }
    }

    public void EnableWeatherManager (bool enable) {
        if (!enable && enabled) {
            StopAllCoroutines ();
            weatherEffect.SetActive (false);
            if (controlLight) {
                mainGameLight.intensity = effectOffLightPower;
            }

            enabled = false;
        }

        if (enable && !enabled) {
            enabled = true;
        }
    }
    float GetNextRainTime () {
        // A random 60% to 100% of maxStepTime, used for both rain and dry lengths; with
        // maxStepTime 100 this is 60 to 100 s.
        nextRainTime = UnityEngine.Random.Range (0.6f, 1f) * maxStepTime;
        return nextRainTime;
    }
}

public class MyParticleSystem {
    public ParticleSystem ps;
    ParticleSystem.EmissionModule emissionModule;
    float startEmRate;
    public MyParticleSystem (ParticleSystem newPs) {
        ps = newPs;
        emissionModule = ps.emission;
        startEmRate = emissionModule.rateOverTime.constant;
    }

    public void DisableEmission () {
        // The saved startEmRate lets EnablePS restore the original rate later.
        emissionModule.rateOverTime = 0;
    }

    public void EnablePS () {
        emissionModule.enabled = true;
        emissionModule.rateOverTime = startEmRate;
    }
}
