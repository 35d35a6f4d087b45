/*
 * Applies quality toggles to one scene's objects, using inspector references. It switches shadow
 * reception on the listed renderers, turns the weather effects on or off, and swaps between low-
 * and high-quality water objects.
 */
using UnityEngine;

public class GraphicsSettingsHelper : MonoBehaviour {

    public Renderer[] shadowsRecievers;

    public WeatherManager weatherManager;
    public GameObject separateWeatherEffect;

    public GameObject lowSettingsWater;
    public GameObject highSettingsWater;

    public void EnableShadows(bool enable)
    {
        for (int i = 0; i < shadowsRecievers.Length; i++)
        {
            shadowsRecievers[i].receiveShadows = enable;
        }
    }

    public void EnableWeather(bool enable)
    {
        if (weatherManager != null)
        {
            weatherManager.EnableWeatherManager(enable);
        }

        if (separateWeatherEffect != null && separateWeatherEffect.activeSelf != enable)
        {
            separateWeatherEffect.SetActive(enable);
        }
    }

    public void EnableHighSettingsWater(bool enable)
    {
        // The two water objects are kept in opposite states. SetActive runs only when a state
        // actually changes, and a missing reference is skipped.
        if (lowSettingsWater != null && lowSettingsWater.activeSelf != !enable)
        {
            lowSettingsWater.SetActive(!enable);
        }
        if (highSettingsWater != null && highSettingsWater.activeSelf != enable)
        {
            highSettingsWater.SetActive(enable);
        }
    }
}
