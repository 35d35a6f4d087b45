using UnityEngine;

/// <summary>
/// Applies armory selections to preview models, and itemType decides which selections an instance
/// reacts to. A PlayerModel or SuppotDrone instance switches which weaponManagers object is shown
/// when its own type is selected, and every instance recolours all its MaterialManagers on a
/// Material selection. Only PlayerModel instances pass melee selections to their ability managers
/// and all other unlisted types to weapon changes; Perk selections do nothing. The last weapon id
/// is remembered so that a newly shown model receives it.
/// </summary>
public class ArmoryItemVisualiser : MonoBehaviour
{
    public ArmoryManager.ItemType itemType;

    /// <summary>
    /// Indexed by model id: ChangeActiveModel shows entry id and hides the rest, so an id past the
    /// end hides every model.
    /// </summary>
    public WeaponManager[] weaponManagers;
    [SerializeField]
    MaterialManager[] materialManagers;
    [SerializeField]
    AbilitiesManager[] abilityManagers;

    public GameObject spawnEffect;

    int i;
    /// <summary>
    /// Starts at 0, so selecting model 0 first plays no spawn effect.
    /// </summary>
    int lastModel;
    /// <summary>
    /// Starts at 0 and is applied to each model as it is shown.
    /// </summary>
    int lastActiveWeaponId;

    void Awake()
    {
        if (itemType == ArmoryManager.ItemType.PlayerModel)
        {
            abilityManagers = GetComponentsInChildren<AbilitiesManager>(true);
            for (i = 0; i < abilityManagers.Length; i++)
            {
                abilityManagers[i].InitializeLocal();
            }
        }

        materialManagers = GetComponentsInChildren<MaterialManager>(true);
    }

    void ChangeActiveWeapon(int weaponId)
    {
        lastActiveWeaponId = weaponId;
        for (i = 0; i < weaponManagers.Length; i++)
        {
            // Only visible models change weapon now; hidden ones receive it when ChangeActiveModel
            // shows them.
            if (weaponManagers[i].gameObject.activeInHierarchy)
            {
                weaponManagers[i].WeaponChange(weaponId);
            }
        }
    }

    void ChangeActiveMeleeWeapon(int _meleeWeaponId)
    {
        for (i = 0; i < abilityManagers.Length; i++)
        {
            if (abilityManagers[i].gameObject.activeInHierarchy)
            {
                abilityManagers[i].UseAbility(3, _meleeWeaponId);
            }
        }
    }

    void ChangeActiveMaterial(int materialId)
    {
        for (i = 0; i < materialManagers.Length; i++)
        {
            materialManagers[i].SetDefaultMaterial(materialId);
        }
    }

    void ChangeActiveModel(int id)
    {
        for (i = 0; i < weaponManagers.Length; i++)
        {
            if (i == id)
            {
                weaponManagers[i].gameObject.SetActive(true);
                weaponManagers[i].WeaponChange(lastActiveWeaponId);
            }
            else
            {
                weaponManagers[i].gameObject.SetActive(false);
            }
        }

        // The spawn effect plays only when the model actually changes; it is only switched on
        // here, never off.
        if (lastModel != id)
        {
            spawnEffect.SetActive(true);
        }

        lastModel = id;
    }

    public void ActivateItem(ArmoryManager.ItemType it, int id)
    {
        switch (it)
        {
            case ArmoryManager.ItemType.PlayerModel:
                // Model selections of another type are ignored, so a drone selection cannot switch
                // player models.
                if (it == itemType)
                {
                    ChangeActiveModel(id);
                }
                break;

            case ArmoryManager.ItemType.SuppotDrone:
                if (it == itemType)
                {
                    ChangeActiveModel(id);
                }
                break;

            case ArmoryManager.ItemType.Material:
                ChangeActiveMaterial(id);
                break;

            case ArmoryManager.ItemType.Perk:

                break;

            case ArmoryManager.ItemType.Melee:
                {
                    if(itemType== ArmoryManager.ItemType.PlayerModel)
                    {
                        ChangeActiveMeleeWeapon(id);
                    }
                }
                break;

            default:
                {
                    // Any type not listed above is treated as a weapon id, and only a PlayerModel
                    // instance applies it.
                    if (itemType == ArmoryManager.ItemType.PlayerModel)
                    {
                        ChangeActiveWeapon(id);
                    }
                }
                break;
        }
    }
}
