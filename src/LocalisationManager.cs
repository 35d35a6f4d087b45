/*
 * Translates UI Text through SmartLocalization using the system language. A lazily found or
 * created singleton sets that language, then either replaces each Text tagged TranslatableText,
 * looked up by its object name, across the scene or under a given parent, or returns the
 * translation of a single key. Every entry point applies the system language again before
 * translating.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class LocalisationManager : MonoBehaviour
{
	private static LocalisationManager _instance;

	private GameObject translatableText;
	private GameObject[] translatableTexts;
    private Text[] allTexts;
	private string translatedText;
	private string currentLang = string.Empty;




	public static LocalisationManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// Reuses an instance already in the scene; only if none exists is one built from
				// the LocalisationManager resource prefab and kept across scene loads.
				_instance = FindObjectOfType(typeof(LocalisationManager)) as LocalisationManager;
				if (_instance == null)
				{
					GameObject go = Instantiate(Resources.Load<GameObject>("LocalisationManager"));
					_instance = go.GetComponent<LocalisationManager>();
					go.name = "(singleton) " + typeof(LocalisationManager);
				
					DontDestroyOnLoad(go);
				}
			}
			
			return _instance;
		}
	}

	public static void Initialise()
	{
		Instance.Translate();
	}

    public static void Initialise(GameObject parent)
    {
        Instance.Translate(parent);
    }

    public static string Translate(string key)
    {
        return Instance.TranslateWord(key);
    }

	void Translate()
	{
		currentLang = LanguageHelper.Get2LetterISOCodeFromSystemLanguage();
		SmartLocalization.LanguageManager.Instance.ChangeLanguage(currentLang);
		
		// Finds only active tagged objects; a lookup or missing Text that throws is swallowed, so
		// one bad entry leaves the others translated.
		translatableTexts = GameObject.FindGameObjectsWithTag("TranslatableText");
		
		foreach (GameObject textObj in translatableTexts)
		{
			try
			{
				translatedText = SmartLocalization.LanguageManager.Instance.GetTextValue(textObj.name);
				
				if (translatedText != null)
			        textObj.GetComponent<Text>().text = translatedText;

		    }
			catch
			{
			}
		}
	}

    void Translate(GameObject parent)
    {
        
        currentLang = LanguageHelper.Get2LetterISOCodeFromSystemLanguage();
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(currentLang);

        // Includes inactive children, unlike the scene-wide overload, so hidden panels are
        // translated too.
        allTexts = parent.GetComponentsInChildren<Text>(true);

        foreach (Text textObj in allTexts)
        {
            if (textObj.CompareTag("TranslatableText"))
            {
                try
                {
                    translatedText = SmartLocalization.LanguageManager.Instance.GetTextValue(textObj.name);

                    if (translatedText != null)
                        
                        textObj.text = translatedText;
                        
                }
                catch
                {

                }
            }
        }
    }

    string TranslateWord(string key)
    {
        currentLang = LanguageHelper.Get2LetterISOCodeFromSystemLanguage();
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(currentLang);

        translatedText = SmartLocalization.LanguageManager.Instance.GetTextValue(key);

        // A missing key yields an empty string rather than null.
        if (translatedText != null)
            return translatedText;
        return string.Empty;
    }
}
