/*
 * Holds inspector-filled tables of item stats for each item kind and a table of scene stats, and
 * serves entries by kind and array index through static lookups. The first read of instance finds
 * the component in the scene or instantiates the "GameDataContainer" prefab from Resources. The
 * same read then runs FindComponents once, which caches each table's length and fills every item's
 * translated name and description key. Descriptions are translated later, one item at a time, only
 * when LocaliseDescription is called. A lookup past the cached length returns null.
 */
using UnityEngine;

[System.Serializable]
public class ItemStats
{
    /// <summary>
    /// Name, DescriptionLocKey and Description are NonSerialized, so they are not stored with the
    /// table; NameItems and LocaliseDescription fill them at runtime.
    /// </summary>
    [System.NonSerialized]
    public string Name;

    public int Id;

    [System.NonSerialized]
    public string DescriptionLocKey;
    [System.NonSerialized]
    public string Description;

    public float Health;
    public float Speed;
    public float Damage;
    public string Accuracy;
    public float Heat;
    public string Product;

    public int Price;
    public int LevelRequirement;


    /// <summary>
    /// Once set, later LocaliseDescription calls skip translation, so Description keeps the text
    /// from the first successful call.
    /// </summary>
    private bool localised = false;


    /// <summary>
    /// Translates only when a key is present; with a null or empty key nothing changes and
    /// localised stays false, so a later call after NameItems has set the key still translates.
    /// </summary>
    public void LocaliseDescription()
    {
        if (!this.localised && !string.IsNullOrEmpty(this.DescriptionLocKey))
        {
            this.Description = LocalisationManager.Translate(this.DescriptionLocKey);
            this.localised = true;
        }
    }

}

[System.Serializable]
public class SceneStats
{
    [System.NonSerialized]
    public string Name;

    public int Id;
    public int MaxGameTime;
    public int StartEnemyCount;
    public int StartEnemyPower;
    public int StartWaveScore;
    public int StartEnemyTier;
    public int MaxWaveNum;
    public int BossWaveEvery;
}

public class GameDataContainer : MonoBehaviour
{

    #region Singleton
    // Singleton
    private static GameDataContainer _instance;

    /// <summary>
    /// Each read also checks initialized, so the first read through any path, including the static
    /// getters, caches the counts and names before any lookup runs.
    /// </summary>
    public static GameDataContainer instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (GameDataContainer)FindObjectOfType(typeof(GameDataContainer));

                if (_instance == null)
                {
                    GameObject autoSingleton = (GameObject)Instantiate(Resources.Load("GameDataContainer"));
                    _instance = autoSingleton.GetComponent<GameDataContainer>();
                    autoSingleton.name = "(singleton) " + typeof(GameDataContainer).ToString();
                    // Only a copy created here survives scene loads; an instance found in the
                    // scene is not marked this way.
                    DontDestroyOnLoad(autoSingleton);
                }
            }

            // This also runs for an instance found in the scene, so scene-placed and prefab copies
            // are prepared the same way.
            if (!_instance.initialized)
            {
                _instance.FindComponents();
            }


            return _instance;
        }
    }

    #endregion








    [Space(10)]
    public ItemStats[] playerModelStats;
    [Space(10)]
    public ItemStats[] weaponsStats;
    [Space(10)]
    public ItemStats[] meleeWeaponsStats;
    [Space(10)]
    public ItemStats[] dronesStats;
    [Space(10)]
    public ItemStats[] materialsStats;
    [Space(10)]
    public ItemStats[] perkStats;

    [Space(10)]
    public SceneStats[] scenesStats;

    


    /// <summary>
    /// Filled once by FindComponents, and the lookups compare against these values, so a table
    /// resized after that first read is still bounded by its old length.
    /// </summary>
    private int playerModelStatsCount;
    private int weaponsStatsCount;
    private int meleeWeaponsStatsCount;
    private int dronesStatsCount;
    private int materialsStatsCount;
    private int perkStatsCount;
    private int scenesStatsCount;




    private bool initialized = false;

    public const string pathPlayerModels = "CyberspheresStatsCollection";
    public const string pathSupportDrones = "SupportDronesStatsCollection";
    public const string pathWeapons = "WeaponsStatsCollection";
    public const string pathMeleeWeapons = "MeleeWeaponsStatsCollection";
    public const string pathMaterials = "MaterialsCollection";
    public const string pathLevelsPVEStatsContainer = "LevelsPVEStatsCollection";


    // Use this for initialization
    private void Start ()
    {

    }

    /// <summary>
    /// Picks a table by item kind and returns the entry at position _id; only the upper bound is
    /// checked. For example, PlayerModel with id 3 and three player models gives null.
    /// </summary>
    private ItemStats GetItemStatsInstance(ArmoryManager.ItemType _itemType, int _id)
    {
        if (_itemType == ArmoryManager.ItemType.PlayerModel )
        {
            if (_id < this.playerModelStatsCount)
            {
                return playerModelStats[_id];
            }
        }
        else
        {
            if (_itemType == ArmoryManager.ItemType.SuppotDrone)
            {
                if (_id < this.dronesStatsCount)
                {
                    return dronesStats[_id];
                }
            }
            else
            {
                if (_itemType == ArmoryManager.ItemType.Material)
                {
                    if (_id < this.materialsStatsCount)
                    {
                        return materialsStats[_id];
                    }
                }
                else
                {
                    if (_itemType == ArmoryManager.ItemType.Perk)
                    {
                        if (_id < this.perkStatsCount)
                        {
                            return perkStats[_id];
                        }
                    }
                    else
                    {
                        if (_itemType == ArmoryManager.ItemType.Melee)
                        {
                            if (_id < this.meleeWeaponsStatsCount)
                            {
                                return meleeWeaponsStats[_id];
                            }
                        }
                        else
                        {
                            // Any kind not matched above, including regular weapons, reads
                            // weaponsStats.
                            if (_id < this.weaponsStatsCount)
                            {
                                return weaponsStats[_id];
                            }
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Same bound rule as the item lookup: an id equal to or above the scene count gives null.
    /// </summary>
    private SceneStats GetSceneStatsInstance(int _id)
    {
        if(_id < scenesStatsCount)
        {
            return scenesStats[_id];
        }

        return null;
    }

    //Find all required components
    private void FindComponents()
    {
        // Set first so that no later read of instance repeats this setup.
        this.initialized = true;

        

        this.playerModelStatsCount = playerModelStats.Length;
        this.weaponsStatsCount = weaponsStats.Length;
        this.meleeWeaponsStatsCount = meleeWeaponsStats.Length;
        this.dronesStatsCount = dronesStats.Length;
        this.materialsStatsCount = materialsStats.Length;
        this.perkStatsCount = perkStats.Length;

        this.scenesStatsCount = scenesStats.Length;

        // Scene stats are not named here, so SceneStats.Name stays unset.
        NameItems(playerModelStats, "PlayerModel");
        NameItems(weaponsStats, "Weapon");
        NameItems(meleeWeaponsStats, "MeleeWeapon");
        NameItems(dronesStats, "Drone");
        NameItems(materialsStats, "Material");
        NameItems(perkStats, "Perk");
    }

    /// <summary>
    /// Fills the display strings of a table: an item's name is the text of its key
    /// kind + id + "Text", its description key is kind + id + "DescriptionText".
    /// </summary>
    private static void NameItems(ItemStats[] stats, string kind)
    {
        // The key uses the array position i, not the item's Id field, so the keys follow the order
        // of entries in the table.
        for (int i = 0; i < stats.Length; i++)
        {
            stats[i].Name = LocalisationManager.Translate(kind + i + "Text");
            stats[i].DescriptionLocKey = kind + i + "DescriptionText";
        }
    }

    /// <summary>
    /// Going through instance means the first lookup also triggers the lazy find and setup.
    /// </summary>
    public static ItemStats GetItemStats(ArmoryManager.ItemType _itemType, int _id)
    {
        return instance.GetItemStatsInstance(_itemType, _id);
    }

    public static SceneStats GetSceneStats( int _id )
    {
        return instance.GetSceneStatsInstance(_id);
    }
}
