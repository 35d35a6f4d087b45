using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour 
{
    public AudioSource regularMusic;
    public AudioSource intenceMusic;

    float mixTime = 3;

    float startVolRegular;
    float startVolIntence;

    bool modeIntence;

    float pauseEndTime;
    float pauseStartTime;

    AudioSource audio1;
    AudioSource audio2;

    float volume1;
    float volume2;

	private static MusicManager _instance;
    
    private void Awake()
    {
        modeIntence = false;

        startVolRegular = regularMusic.volume;
        startVolIntence = intenceMusic.volume;

        regularMusic.enabled = true;
        intenceMusic.enabled = false;

        var mainCamera = ObjectFinder.GetCamera().transform;
        var listener = mainCamera.GetComponentInChildren<AudioListener>().transform;
        transform.SetParent(listener);
        transform.localPosition = Vector3.zero;
    }
    
    public void SwitchMusicModeInstance(bool _intence)
    {
        if(modeIntence == _intence)
        {
            return;
        }
        
        StartCoroutine(ChangeTrack(!modeIntence));
    }

    IEnumerator ChangeTrack (bool intence)
    {
        modeIntence = intence;
        
        audio1 = !intence ? intenceMusic : regularMusic;
        audio2 = !intence ? regularMusic : intenceMusic;
        
        volume1 = !intence ? startVolIntence : startVolRegular;
        volume2 = !intence ? startVolRegular : startVolIntence;
        
        audio1.volume = volume1;
        audio2.volume = 0;
        
        audio1.enabled = true;
        audio2.enabled = true;
        
        pauseEndTime = Time.realtimeSinceStartup + mixTime;
        pauseStartTime = Time.realtimeSinceStartup;
        
        while (Time.realtimeSinceStartup <= pauseEndTime)
        {
            audio2.volume = volume2 * ((Time.realtimeSinceStartup - pauseStartTime) / mixTime);
            
            yield return null;
        }
        
        pauseEndTime = Time.realtimeSinceStartup + mixTime;
        
        while (Time.realtimeSinceStartup <= pauseEndTime)
        {
            audio1.volume = volume1 * ((pauseEndTime - Time.realtimeSinceStartup) / mixTime);
            
            yield return null;
        }
        
        audio1.enabled = false;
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
                _instance = (MusicManager)FindObjectOfType(typeof(MusicManager));
			}

			return _instance;
		}
	}
}
