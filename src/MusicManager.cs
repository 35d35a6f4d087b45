/*
 * Crossfades between a regular and an intense audio source in a coroutine. Awake records each
 * source's inspector volume as its full level and parents this object to the camera's listener.
 * SwitchMusicMode goes through the lazily found instance and starts a crossfade only when the
 * requested mode differs from the current one. The new track fades in over mixTime seconds of real
 * time. The old one then fades out over the same span and is disabled.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour 
{
    public AudioSource regularMusic;
    public AudioSource intenceMusic;

    /// <summary>
    /// Seconds per fade stage; a full switch takes twice this, 6 seconds.
    /// </summary>
    float mixTime = 3;

    float startVolRegular;
    float startVolIntence;

    bool modeIntence;

    float pauseEndTime;
    float pauseStartTime;

    AudioSource fadeOutMusic;
    AudioSource fadeInMusic;

    float fadeOutVolume;
    float fadeInVolume;

	private static MusicManager _instance;
    
    private void Awake()
    {
        modeIntence = false;

        // Captured before any fade changes them; every later fade targets these values.
        startVolRegular = regularMusic.volume;
        startVolIntence = intenceMusic.volume;

        regularMusic.enabled = true;
        intenceMusic.enabled = false;

        var mainCamera = ObjectFinder.GetCamera().transform;
        var listener = mainCamera.GetComponentInChildren<AudioListener>().transform;
        // Placing the sources at the listener keeps them at its position as the camera moves.
        transform.SetParent(listener);
        transform.localPosition = Vector3.zero;
    }
    
    public void SwitchMusicModeInstance(bool _intence)
    {
        if(modeIntence == _intence)
        {
            return;
        }
        
        // Here the modes differ, so negating the current mode equals _intence. A request during a
        // running fade starts a second coroutine that writes the same fields.
        StartCoroutine(ChangeTrack(!modeIntence));
    }

    IEnumerator ChangeTrack (bool intence)
    {
        modeIntence = intence;
        
        fadeOutMusic = !intence ? intenceMusic : regularMusic;
        fadeInMusic = !intence ? regularMusic : intenceMusic;
        
        fadeOutVolume = !intence ? startVolIntence : startVolRegular;
        fadeInVolume = !intence ? startVolRegular : startVolIntence;
        
        fadeOutMusic.volume = fadeOutVolume;
        fadeInMusic.volume = 0;
        
        fadeOutMusic.enabled = true;
        fadeInMusic.enabled = true;
        
        // Real time is used, so fades continue while Time.timeScale is 0.
        pauseEndTime = Time.realtimeSinceStartup + mixTime;
        pauseStartTime = Time.realtimeSinceStartup;
        
        while (Time.realtimeSinceStartup <= pauseEndTime)
        {
            // Linear ramp up. For example, with full volume 0.6 and 1.5 of 3 seconds elapsed,
            // volume is 0.3.
            fadeInMusic.volume = fadeInVolume * ((Time.realtimeSinceStartup - pauseStartTime) / mixTime);
            
            yield return null;
        }
        
        pauseEndTime = Time.realtimeSinceStartup + mixTime;
        
        while (Time.realtimeSinceStartup <= pauseEndTime)
        {
            // Linear ramp down from full volume toward 0 over the second span.
            fadeOutMusic.volume = fadeOutVolume * ((pauseEndTime - Time.realtimeSinceStartup) / mixTime);
            
            yield return null;
        }
        
        fadeOutMusic.enabled = false;
    }
    
    public static void SwitchMusicMode(bool _intence)
    {   
        instance.SwitchMusicModeInstance(_intence);
    }

	public static MusicManager instance
	{
		get
		{
			if (_instance == null)
			{
                // Returns null if no MusicManager is in the scene; nothing is created in that
                // case.
                _instance = (MusicManager)FindObjectOfType(typeof(MusicManager));
			}

			return _instance;
		}
	}
}
