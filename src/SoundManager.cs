/*
 * Finds or creates a SoundManager, loading the "Test" prefab from Resources if none is in the
 * scene, and keeps the created copy across scene loads. Its only public action, testMessage,
 * writes the given text to the log.
 */
using System;
using UnityEngine;

public class SoundManager: MonoBehaviour
{
    private static SoundManager _instance;

    public static SoundManager Instance
    {
        get
        {
            if( _instance == null)
            {
                _instance = (SoundManager)FindObjectOfType(typeof( SoundManager));

                if( _instance == null)
                {
                    UnityEngine.Debug.Log("try to create");
                    GameObject autoSingleton = (GameObject)UnityEngine.Object.Instantiate( Resources.Load("Test"));
                    _instance = autoSingleton.GetComponent<SoundManager>();
                    autoSingleton.name = "(singleton) " + typeof(SoundManager).ToString();
                    DontDestroyOnLoad(autoSingleton);
                }
            }

            return _instance;
        }
    }
    
    /// <summary>
    /// Goes through Instance, so the first call may instantiate the prefab before logging.
    /// </summary>
    public static void testMessage( string msg)
    {
        Instance.PlayMusicInternal(msg);
    }

    private void PlayMusicInternal( string msg)
    {
        UnityEngine.Debug.Log(msg);
    }


}
