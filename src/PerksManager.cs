/*
 * Applies the single perk the player picked, read from PlayerPrefs, to this character's force
 * field, weapons or armor. Initialize must run first: it caches the sibling components and the
 * agent's force field that ApplyPerk uses, then applies the perk once.
 */
using UnityEngine;

public class PerksManager : MonoBehaviour {
    public enum PerkType {
        None = 0,
        ForceFieldTimeBonus = 1,
        ExtraAmmo = 2,
        LaserProtection = 3,
        ExplosiveProtection = 4,
        HeavyArmor = 5,
        DroneCooldown = 6,
        AbilityCooldown = 7
    }
    
    [SerializeField] private PerkType perkType;

    [Space(10)]
    private NetworkAgent networkAgent;
    private ForceFieldNetworked forceFieldNetworked;
    private CharacterStats characterStats;
    private WeaponManager weaponManager;

    private bool perksApplyed;
        
    public void Initialize() {
        // A missing key gives 0, which is None, and an index outside the enum matches no case, so
        // no perk is applied.
        int perkIndex = PlayerPrefs.GetInt(ArmoryManager.perkKey, 0);
        perkType = (PerkType) perkIndex;

        networkAgent = GetComponent<NetworkAgent>();
        
        forceFieldNetworked = networkAgent.ForceFieldNetworked;
        characterStats = GetComponent<CharacterStats>();
        weaponManager = GetComponent<WeaponManager>();
        
        ApplyPerk();
    }

    private void ApplyPerk() {
        // The flag lets repeat Initialize calls re-read the preference and re-cache components
        // without stacking the perk a second time.
        if (perksApplyed) return;
        switch (perkType)
        {
            case PerkType.None:
                break;
            case PerkType.ForceFieldTimeBonus:
                forceFieldNetworked.IncreaseMaxLifetime(0.5f);
                break;
            case PerkType.ExtraAmmo:
                weaponManager.IncreaseAmmoCount(0.25f);
                break;
            case PerkType.LaserProtection:
                characterStats.SetArmorCoeff(Bullet.BulletType.Laser, 0.3f);
                break;
            case PerkType.ExplosiveProtection:
                characterStats.SetArmorCoeff(Bullet.BulletType.Explosive, 0.3f);
                break;
            case PerkType.HeavyArmor:
                // This overload takes no bullet type, unlike the two protection perks.
                characterStats.SetArmorCoeff(0.1f);
                break;
            case PerkType.DroneCooldown:
                weaponManager.ChangeShooterSpecialCooldown(1, -0.2f);
                break;
            case PerkType.AbilityCooldown:
                weaponManager.ChangeShooterSpecialCooldown(2, -0.2f);
                break;
        }

        perksApplyed = true;
    }
}
