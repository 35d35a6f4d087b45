using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using BeardedManStudios.Network;

public class LevelButton : MonoBehaviour
{
	public string forcedGameMode;
	public string GameMode { get { return gameMode; } set { gameMode = value; } }

	string sceneName;
	Text levelPriceText;
	Image lockedImg;
	Image unlockedImg;
	RectTransform ratingImageTransform;
   
	bool loadingScene;
	string gameMode;
	int rating;
	bool unlocked;

	MenuManager menuManager;

	int levNum;

	void Awake ()
	{
		sceneName = transform.name;

		Image[] allImages = GetComponentsInChildren<Image>(true);

		foreach (Image im in allImages)
		{
			if (im.name == ("LockedImage"))
				lockedImg = im;

			if (im.name == ("UnlockedImage"))
				unlockedImg = im;

			if (im.name == ("RatingImage"))
				ratingImageTransform = im.GetComponent<RectTransform> ();
		}

		menuManager = ObjectFinder.GetMenuManager ();
	}

	void OnEnable ()
	{	
		UpdateButton ();
	}

	public void UpdateButton ()
	{
		lockedImg.gameObject.SetActive (true);

        if (!PlayerPrefs.HasKey(sceneName))
        {
            Match match = Regex.Match(sceneName, @"(\d+)");
            if (match.Success)
            {
                int levelNum = int.Parse(match.Groups[1].Value);
                int prevLevelNum = levelNum - 1;
                if (prevLevelNum > 0)
                {
                    if (PlayerPrefs.GetInt("game_level" + prevLevelNum, 0) > 1)
                    {
                        PlayerPrefs.SetInt(sceneName, 1);
                        PlayerPrefs.Save();
                         if (Application.platform == RuntimePlatform.Android)
                        {
                            #if PLATFORM_ANDROID
                                Debug.Log("PGS Sync Call Level Button");
                                GooglePGSHelper.CloudSynchronise(false);
                            #endif
                        }
                    }
                }
            }
        }



		if (PlayerPrefs.HasKey (sceneName))
		{
            rating = PlayerPrefs.GetInt(sceneName);
			if (rating >= 1)
			{
				lockedImg.gameObject.SetActive (false);
				VisualiseRating (rating - 1);
				unlocked = true;
			}
            else
            {
                lockedImg.gameObject.SetActive(true);
                VisualiseRating(0);
            }
		} 
		else
		{

			VisualiseRating (0);
		}

		if (PlayerPrefs.GetString ("lastUnlockedLevel") == sceneName)
		{
			StartCoroutine (ShowFlashEffect (unlockedImg));
		} 

		if (unlockedImg != null)
		{
			unlockedImg.GetComponent<CanvasGroup>().alpha = 0;
		}
	}

	void VisualiseRating (int starsCount)
	{

		if (ratingImageTransform != null)
		{
			ratingImageTransform.SetSizeWithCurrentAnchors (UnityEngine.RectTransform.Axis.Horizontal, 32 * starsCount);
		}

	}
	
	//when we click on the level icon
	public void LeadLevel ()
	{
		menuManager.clickPlay ();

		if (!unlocked)
			return;

		if (!loadingScene)
		{
			loadingScene = true;

            if (!string.IsNullOrEmpty(forcedGameMode))
                gameMode = forcedGameMode;


            PlayerPrefs.SetString("GameMode", gameMode);
            PlayerPrefs.Save();


            if (gameMode == "single" || gameMode == "singleAssault" || gameMode == "training")
				SceneLoader.LoadLevel (sceneName);
			else
            {
				PlayerPrefs.SetString ("Selected_scene", transform.name);
                PlayerPrefs.Save();

                ObjectFinder.GetStartGame ().StartServer ();
			}

			loadingScene = false;
		}
	}


	IEnumerator ShowFlashEffect (Image image)
	{
		image.gameObject.SetActive (true);
		CanvasGroup canvasGroup = image.GetComponent<CanvasGroup>();
		float currentlerp = 0;
		float lerpTime = 0.3f;
		while (currentlerp < lerpTime)
		{
			canvasGroup.alpha = currentlerp / lerpTime;
			currentlerp += Time.deltaTime;
			yield return null;

		}

		currentlerp = 0;
		lerpTime = 1.5f;
		while (currentlerp < lerpTime)
		{
			canvasGroup.alpha = (lerpTime - currentlerp) / lerpTime;
			currentlerp += Time.deltaTime;
			yield return null;
			
		}

		image.gameObject.SetActive (false);
		PlayerPrefs.SetString ("lastUnlockedLevel", string.Empty);
		PlayerPrefs.Save ();
	}

	void OnDisable ()
	{
		StopAllCoroutines ();
	}

}
