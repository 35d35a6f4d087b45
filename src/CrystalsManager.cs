/*
 * Keeps the crystal and experience totals in PlayerPrefs. Each total is saved as prefixed text,
 * encrypted by B64X with a static password joined to a MenuManager value, and read back by
 * decrypting and taking the first run of digits. Static methods go through a singleton that is
 * found or created on first use. Crystal changes refresh a UI text and raise
 * OnChangeCrystalsCount. Experience writes are capped at ExperienceVisualizer.maxExperience and
 * passed to the visualiser. Cloud data carries only the level, and a loaded level is applied only
 * when it is above the current one.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Common;

public class CrystalsManager : MonoBehaviour
{
    private static CrystalsManager _instance;
    private int crystalsCount;
    private int experienceCount;
    private Text crystalsText;
    private string ppCKey = "networkPingStats";
    private string ppEKey = "networkDnsStats";
    public static string ccPswd = "CRYSTALS_PASSWORD_PLACEHOLDER";
    public static string expPswd = "EXPERIENCE_PASSWORD_PLACEHOLDER";
    private int maxExp;
    private string tempStr;

    public delegate void ChangeCrystalsCountEvent(int count);
    /// <summary>
    /// Handlers receive the change amount, not the new total, and are raised only when the change
    /// was applied.
    /// </summary>
    public static event ChangeCrystalsCountEvent OnChangeCrystalsCount;

    private void OnEnable()
    {
        findElements();
    }

    private void findElements()
    {
        crystalsText = ObjectFinder.CrystalCountText();
        // Migration runs before the key checks, so a migrated count already sits under ppCKey and
        // is not reset to 0 below.
        CheckLegacy();
        if (!PlayerPrefs.HasKey(ppCKey))
        {
            InstanceSetCrystalsCount(0);
        }
        if (!PlayerPrefs.HasKey(ppEKey))
        {
            InstanceSetExperienceCount(0);
        }
        crystalsCount = InstanceGetCrystalsCount();
        if (crystalsText != null)
        {
            crystalsText.text = crystalsCount.ToString();
        }
    }

    public void InstanceChangeCrystalsCount(int changeCount)
    {
        // The total is re-read from storage first. It changes only if it stays non-negative: with
        // 10 stored, -15 gives -5, so nothing is saved, no event fires and the text still shows
        // 10.
        crystalsCount = InstanceGetCrystalsCount();
        if (crystalsCount + changeCount >= 0)
        {
            crystalsCount += changeCount;
            InstanceSetCrystalsCount(crystalsCount);
            if (OnChangeCrystalsCount != null)
            {
                OnChangeCrystalsCount(changeCount);
            }
        }
        if (crystalsText != null)
        {
            crystalsText.text = crystalsCount.ToString();
        }
    }

    public void InstanceChangeExperienceCount(int changeCount)
    {
        maxExp = ExperienceVisualizer.maxExperience;
        experienceCount = InstanceGetExperienceCount();
        // With maxExperience 500 and 480 stored, +50 gives 530, which is capped to 500. A
        // maxExperience of 0 or less means no cap. No event is raised for experience.
        if (experienceCount + changeCount >= 0)
        {
            experienceCount += changeCount;
            if (maxExp > 0)
            {
                experienceCount = experienceCount <= maxExp ? experienceCount : maxExp;
            }
            InstanceSetExperienceCount(experienceCount, true);
        }
    }

    public int InstanceGetCrystalsCount()
    {
        // Decrypts with the same combined key the setter uses, so both must see the same
        // MenuManager.MidState.
        tempStr = B64X.Decrypt(PlayerPrefs.GetString(ppCKey), ccPswd + MenuManager.MidState);
        return ReadString(tempStr);
    }

    public int InstanceGetExperienceCount()
    {
        tempStr = B64X.Decrypt(PlayerPrefs.GetString(ppEKey), expPswd + MenuManager.EndState);
        return ReadString(tempStr);
    }

    public void InstanceSetCrystalsCount(int _count)
    {
        tempStr = B64X.Encrypt(MakeString(_count), ccPswd + MenuManager.MidState);
        PlayerPrefs.SetString(ppCKey, tempStr);
        PlayerPrefs.Save();
    }

    public void InstanceSetExperienceCount(int _count, bool _localData = true)
    {
        // The cap applies to every caller, cloud loads included. _localData is passed to the
        // visualiser unchanged, and cloud loads pass false.
        maxExp = ExperienceVisualizer.maxExperience;
        if (maxExp > 0)
        {
            _count = _count <= maxExp ? _count : maxExp;
        }
        tempStr = B64X.Encrypt(MakeString(_count), expPswd + MenuManager.EndState);
        PlayerPrefs.SetString(ppEKey, tempStr);
        PlayerPrefs.Save();
        experienceCount = _count;
        ExperienceVisualizer.UpdateExperienceVisualisation(experienceCount, _localData);
    }

    public static CrystalsManager instance
    {
        get
        {
            // Uses an instance already in the scene if one exists. Otherwise it instantiates the
            // Resources prefab, renames it and keeps it across scene loads.
            if (_instance == null)
            {
                _instance = (CrystalsManager)FindObjectOfType(typeof(CrystalsManager));

                if (_instance == null)
                {
                    GameObject go = Instantiate(Resources.Load<GameObject>("CrystalsManager"));
                    _instance = go.GetComponent<CrystalsManager>();
                    go.name = "(singleton) " + typeof(CrystalsManager).ToString();
                    DontDestroyOnLoad(go);
                }
            }
            return _instance;
        }
    }

    private int ReadString(string stringVal)
    {
        // Returns the first run of digits, or 0 when there is none: "ab42cd7" gives 42.
        // MakeString's prefix holds no digits, so the stored count is what comes back.
        Match m = Regex.Match(stringVal, "(\\d+)");
        if (m.Success)
        {
            return int.Parse(m.Groups[1].Value);
        }
        else
        {
            return 0;
        }
    }
    private string MakeString(int count)
    {
        return "DxtgfQybF:" + count;
    }

    private void CheckLegacy()
    {
        // Reads a count saved under the older key, which was encrypted with ccPswd alone. Values
        // above 1,000,000 become 0. Deleting the old key stops the migration from repeating.
        if (PlayerPrefs.HasKey("CrystalsCountEncrypted"))
        {
            Debug.Log("Old value spotted. Re-write");
            int oldValue = ReadString(B64X.Decrypt(PlayerPrefs.GetString("CrystalsCountEncrypted"), ccPswd));
            oldValue = oldValue <= 1000000 ? oldValue : 0;
            InstanceSetCrystalsCount(oldValue);
            PlayerPrefs.DeleteKey("CrystalsCountEncrypted");
            PlayerPrefs.Save();
        }
    }

    private void InstanceReadCloudData(string _clodData)
    {
        float loadedLevel = 0f;
        try
        {
            loadedLevel = float.Parse(_clodData.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (System.Exception)
        {
            loadedLevel = 0f;
        }
        Debug.Log("PGS loaded level data loadedLevelProp: " + loadedLevel);
        float currentLevel = ExperienceVisualizer.GetLevelFloat();
        // Cloud data only ever raises experience: a loaded 4.5 against a current 3.2 is converted
        // to an experience count and saved. A lower or equal level, or an unparsable one read as
        // 0, is ignored.
        if (loadedLevel > currentLevel)
        {
            int expCount = ExperienceVisualizer.GetExpCount(loadedLevel);
            InstanceSetExperienceCount(expCount, false);
        }
    }


    public static void Initialise()
    {
        // Re-fetches the crystal text and shows the stored count.
        instance.findElements();
    }

    public static void ChangeCrystalsCount(int count)
    {
        instance.InstanceChangeCrystalsCount(count);
    }

    public static int GetCrystalsCount()
    {
        return instance.InstanceGetCrystalsCount();
    }

    public static void ChangeExperienceCount(int count)
    {
        instance.InstanceChangeExperienceCount(count);
    }

    public static void SetExperienceCount(int _count, bool _localData = true)
    {
        instance.InstanceSetExperienceCount(_count, _localData);
    }

    public static int GetExperienceCount()
    {
        return instance.InstanceGetExperienceCount();
    }

    public static string CreateCloudData()
    {
        // Written with a decimal point whatever the device's culture; the parse above also reads
        // the decimal comma of data saved before.
        return ExperienceVisualizer.GetLevelFloat().ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static void ReadCloudData(string _data)
    {
        instance.InstanceReadCloudData(_data);
    }
}
