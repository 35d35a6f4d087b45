using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

/// <summary>
/// Loads saved options, binds UI controls to them and applies each choice; most options write back
/// to PlayerPrefs as soon as they change.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    public UnityEngine.UI.Toggle musicToggle; // Reference to the MusicToggle UI object
    public UnityEngine.UI.Toggle soundsToggle; // Reference to the SoundsToggle UI object
    public UnityEngine.UI.Toggle dynJoyToggle; // Reference to the DynamicJoystickToggle UI object
    public UnityEngine.UI.Toggle thirdPersonModeToggle; // Reference to the ThirdPersonModeToggle UI object
    public UnityEngine.UI.Slider sensitivitySlider; // Reference to the sensitivitySlider UI object
    public UnityEngine.UI.Dropdown graphicsDropdown; //Reference to the graphicsDrodown UI object
    public GameObject thirdPersonControls; // On-screen third person look controls
    [Space(10)]
    public AudioMixer masterMixer; // Mixer holding the music and sfx volumes
    public GameObject twinStickControlsLook; // On-screen look joystick
    public GameObject twinStickControlsMove; // On-screen move joystick
    
	private UnityEngine.UI.Dropdown regionDropdown;

    private GraphicsSettingsHelper gsh; // graphics switcher
    public static bool enableSounds;      // Are sounds enabled
    public static bool enableMusic;      // Is music enabled
    public static bool enableDynJoystick; // Is dynamic joystick enabled
    public static bool enableClicks;      // Are button clicks enabled
    public static bool enableThirdPersonMode = true;
    public static int graphicsQualityLevel;  // graphicsQuality level (0 cheapest, 1 medium, 2 high)
    public static float lookSensitivity;  //second joystick look sensitivity

    private int regionManualNum;
    private string prefsRegionManual;
    private bool isMenu;
    public delegate void ThirdPersonModeChangeAction(bool enabled);
    public static event ThirdPersonModeChangeAction OnThirdPersonModeChange;
    private JoystickAdvanced joystickMove;
    private JoystickAdvanced joystickLook;

    public delegate void LookSensSettingsChangeAction(float sens);
    public static event LookSensSettingsChangeAction OnLookSensSettingsChange;

    private string ENABLE_SOUNDS = "enableSounds";
    private string ENABLE_MUSIC = "enableMusic";
    private string ENABLE_DYNAMIC_JOYSTICK = "enableDynJoy";
    private string ENABLE_THIRD_PERSON_MODE = "enableThirdPerson";
    private string GRAPHICS_QUALITY = "graphicsQuality";
    private string LOOK_SENSITIVITY = "lookSensitivity";

    void Start ()
    {
        if (graphicsDropdown != null)
        {
            graphicsDropdown.options[0].text = LocalisationManager.Translate("MinimumText");

            graphicsDropdown.options[1].text = LocalisationManager.Translate("MediumText");

            graphicsDropdown.options[2].text = LocalisationManager.Translate("MaximumText");
        }

        gsh = FindObjectOfType<GraphicsSettingsHelper>();
        isMenu = ObjectFinder.GetDemoMode();

        // Stored as ints; any value at or below zero counts as off. Sounds and music default on,
        // dynamic joystick off, third person on, quality 2, sensitivity 0.5.
        enableSounds = PlayerPrefs.GetInt(ENABLE_SOUNDS, 1) <= 0 ? false : true;
        enableMusic = PlayerPrefs.GetInt(ENABLE_MUSIC, 1) <= 0 ? false : true;
        enableClicks = enableSounds;
        enableDynJoystick = PlayerPrefs.GetInt(ENABLE_DYNAMIC_JOYSTICK, 0) <= 0 ? false : true;
        graphicsQualityLevel = PlayerPrefs.GetInt(GRAPHICS_QUALITY, 2);
        enableThirdPersonMode = PlayerPrefs.GetInt(ENABLE_THIRD_PERSON_MODE, 1) <= 0 ? false : true;
        lookSensitivity = PlayerPrefs.GetFloat(LOOK_SENSITIVITY, 0.5f);

        if (twinStickControlsLook != null)
        {
            joystickLook = twinStickControlsLook.GetComponent<JoystickAdvanced>();
        }

        if (twinStickControlsMove != null)
        {
            joystickMove = twinStickControlsMove.GetComponent<JoystickAdvanced>();
        }


        if (musicToggle != null)
        {
            // Listeners are removed before isOn is set so the initial assignment does not fire a
            // handler, and added back afterwards.
            musicToggle.onValueChanged.RemoveAllListeners(); // Remove previous if any
            musicToggle.isOn = enableMusic; // Set the correct toggle state
            musicToggle.onValueChanged.AddListener(SetMusic); // Start monitoring the toggle for changes
        }

        // Applied even without a toggle, so the mixer volume follows the saved state in any scene.
        SetMusic(enableMusic); // apply current setting


        if (soundsToggle != null)
        {
            soundsToggle.onValueChanged.RemoveAllListeners(); // Remove previous if any
            soundsToggle.isOn = enableSounds; // Set the correct toggle state
            soundsToggle.onValueChanged.AddListener(SetSounds); // Start monitoring the toggle for changes
        }

        SetSounds(enableSounds); // apply current settins


        if (dynJoyToggle != null)
        {
            dynJoyToggle.onValueChanged.RemoveAllListeners(); // Remove previous if any
            dynJoyToggle.isOn = enableDynJoystick; // Set the correct toggle state
            dynJoyToggle.onValueChanged.AddListener(SetDynamicJoystick); // Start monitoring the toggle for changes
        }

        SetDynamicJoystick(enableDynJoystick); // apply current settins

        if (thirdPersonModeToggle != null)
        {
            thirdPersonModeToggle.onValueChanged.RemoveAllListeners(); // Remove previous if any
            thirdPersonModeToggle.isOn = enableThirdPersonMode; // Set the correct toggle state
            thirdPersonModeToggle.onValueChanged.AddListener(SetThirdPersonMode); // Start monitoring the toggle for changes
        }

        SetThirdPersonMode(enableThirdPersonMode); // apply current settins


        if (sensitivitySlider != null)
        {
            sensitivitySlider.onValueChanged.RemoveAllListeners(); // Remove previous if any
            sensitivitySlider.value = lookSensitivity; // Set the correct toggle state
            sensitivitySlider.onValueChanged.AddListener(SetSensitivity); // Start monitoring the toggle for changes
        }

        SetSensitivity(lookSensitivity);  //apply current setting

        if (graphicsDropdown != null)
        {
            // Here the listener is attached before value is set, so a changed value fires
            // GraphicsDropdownValChange and saves it again.
            graphicsDropdown.onValueChanged.RemoveAllListeners();
            graphicsDropdown.onValueChanged.AddListener(GraphicsDropdownValChange);
            graphicsDropdown.value = graphicsQualityLevel;
        }

        // set initial graphics
        SetGraphics(graphicsQualityLevel);

        //turn sounds off in demo mode
        if (isMenu)
        {
            enableSounds = false;
        }

        // Wait for the AudioMixers to have initialized before muting them.
        StartCoroutine(AudioMixerCor());
    }

    /// <summary>
    /// Reapplies music one frame later, since mixer values set during Start may not take effect.
    /// </summary>
    IEnumerator AudioMixerCor()
    {
        yield return null;
        SetMusic(enableMusic);
    }

    // Toggles all sounds on and off
    public void  SetSounds (bool _sfxEnabled)
    {
		enableSounds = _sfxEnabled;
		enableClicks = enableSounds;

	    // Save the setting to PlayerPrefs
		PlayerPrefs.SetInt(ENABLE_SOUNDS, enableSounds == false ? 0 : 1);
		PlayerPrefs.Save();

		// Demo mode forces sounds off at runtime but the user's choice is still saved above.
		if(isMenu)
		{
			enableSounds = false;
		}
    }
    
    // Toggles music
    public void  SetMusic (bool _musicEnabled)
    {
		enableMusic = _musicEnabled;

        // Save the setting to PlayerPrefs
        PlayerPrefs.SetInt(ENABLE_MUSIC, enableMusic == false ? 0 : 1);
        PlayerPrefs.Save();

        // 0.001 is used instead of 0 because Log10(0) is negative infinity; it maps to -60 dB,
        // which then falls under the mute threshold.
        ApplyMusicVolume(enableMusic == false ? 0.001f : 1f);
    }

    // Toggles Dynamic joystick
    public void SetDynamicJoystick(bool _dynJoyOn)
    {
        enableDynJoystick = _dynJoyOn;
        if (joystickLook != null)
        {
            joystickLook.SetStaticJoystick(!enableDynJoystick);
        }
        if (joystickMove != null)
        {
            joystickMove.SetStaticJoystick(!enableDynJoystick);
        }

        // Save the setting to PlayerPrefs
        PlayerPrefs.SetInt(ENABLE_DYNAMIC_JOYSTICK, enableDynJoystick == false ? 0 : 1);
        PlayerPrefs.Save();
    }

    // Toggles Third person mode
    public void ThirdPersonModeSwitch()
    {
        enableThirdPersonMode = !enableThirdPersonMode;

        if (thirdPersonModeToggle != null)
        {
            thirdPersonModeToggle.onValueChanged.RemoveAllListeners(); // Remove previous if any
            thirdPersonModeToggle.isOn = enableThirdPersonMode; // Set the correct toggle state
            thirdPersonModeToggle.onValueChanged.AddListener(SetThirdPersonMode); // Start monitoring the toggle for changes
        }

        SetThirdPersonMode(enableThirdPersonMode);
    }

    /// <summary>
    /// Shows exactly one set of look controls and recreates its virtual axes on activation, then
    /// notifies listeners and saves.
    /// </summary>
    public void SetThirdPersonMode(bool _enableThirdPersonMode)
    {
        enableThirdPersonMode = _enableThirdPersonMode;
        if (enableThirdPersonMode)
        {
            if (twinStickControlsLook != null)
            {
                twinStickControlsLook.SetActive(false);
            }

            if (thirdPersonControls != null)
            {
                thirdPersonControls.SetActive(true);
                thirdPersonControls.GetComponent<MyTouchPad>().CreateVirtualAxes();
            }
        }
        else
        {
            if (thirdPersonControls != null)
            {
                thirdPersonControls.SetActive(false);
            }

            if (twinStickControlsLook != null)
            {
                twinStickControlsLook.SetActive(true);
                twinStickControlsLook.GetComponent<JoystickAdvanced>().CreateVirtualAxes();
            }
        }

        if (OnThirdPersonModeChange != null)
        {
            OnThirdPersonModeChange(enableThirdPersonMode);
        }

        // Save the setting to PlayerPrefs
        PlayerPrefs.SetInt(ENABLE_THIRD_PERSON_MODE, enableThirdPersonMode == false ? 0 : 1);
        PlayerPrefs.Save();
    }

    // Applies the graphics level chosen in the dropdown
    public void GraphicsDropdownValChange(int _graphicsLevel)
    {
        if (graphicsDropdown != null)
        {
            graphicsQualityLevel = _graphicsLevel;

            // Save the setting to PlayerPrefs
            PlayerPrefs.SetInt(GRAPHICS_QUALITY, graphicsQualityLevel);
            PlayerPrefs.Save();

            SetGraphics(graphicsQualityLevel);
        }
    }

    // Sets look sensitivity
    public void SetSensitivity(float _lookSensitivity)
    {
        lookSensitivity = _lookSensitivity;
        PlayerPrefs.SetFloat(LOOK_SENSITIVITY, lookSensitivity);
        PlayerPrefs.Save();
        ApplyLookSensitivity(lookSensitivity);
    }

    // Set static sounds volume based on slider value, 0 - mute, 1 - normal.
    public void ApplySoundsVolume (float _volume)
    {
        // Converts linear gain to decibels: 1 gives 0 dB, 0.1 gives -20 dB, 0.05 about -26 dB.
        // Anything under -25 dB is treated as mute and forced to -80 dB.
        float dB = 20.0f * Mathf.Log10(_volume);

        if (dB < -25)
        {
            dB = -80.0f;
            enableSounds = false;
        }
        else
        {
            enableSounds = true;
        }

        // Writes to the mixer's exposed "sfxVol" parameter; masterMixer must be assigned.
        masterMixer.SetFloat("sfxVol", dB);
    }

    // Set music volume based on slider value, 0 - mute, 1 - normal.
    public void ApplyMusicVolume (float _volume)
    {
        float dB = 20.0f * Mathf.Log10(_volume);
        
        if (dB < -25)
        {
            dB = -80.0f;
            enableMusic = false;
        }
        else
        {
            enableMusic = true;
        }
        
        // Writes to the mixer's exposed "musicVol" parameter.
        masterMixer.SetFloat("musicVol", dB);
    }

    // Set sensitivity
    public void ApplyLookSensitivity(float _sensitivity)
    {
        if (OnLookSensSettingsChange != null)
        {
            OnLookSensSettingsChange(_sensitivity);
        }
    }

    private void SetGraphics (int qualityLevel)
    {

        // 2 is high, 1 turns shadows off, 0 also turns off weather and high-quality water. Any
        // other level enables shadows and weather but leaves water as it was.
        switch (qualityLevel)
        {
            // High
            case 2:
                EnableShadows(true);
                EnableWeather(true);
                EnableHighSettingsWater(true);
                break;

            //Medium
            case 1:
                EnableShadows(false);
                EnableWeather(true);
                EnableHighSettingsWater(true);
                break;

            //Low
            case 0:
                EnableShadows(false);
                EnableWeather(false);
                EnableHighSettingsWater(false);
                break;

            default:
                EnableShadows(true);
                EnableWeather(true);
                break;
        }
    }

    /// <summary>
    /// These wrappers do nothing when no GraphicsSettingsHelper exists in the scene.
    /// </summary>
    private void EnableShadows(bool enable)
    {
        if (gsh != null)
        {
            gsh.EnableShadows(enable);
        }
    }
    private void EnableWeather(bool enable)
    {
        if (gsh != null)
        {
            gsh.EnableWeather(enable);
        }
    }
    private void EnableHighSettingsWater(bool enable)
    {
        if (gsh != null)
        {
            gsh.EnableHighSettingsWater(enable);
        }
    }
}
