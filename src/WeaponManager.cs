/*
 * Equips and fires a character's weapons. On Awake, FindComponents places the weapons prefab at
 * the gun socket, collects every Shooter under the character, numbers them and equips
 * primaryWeaponNum by id. InitializePlayerWeaponManager then picks a mode. The local player loads
 * saved weapon ids, gets three WeaponSlot components with ammo and heat, and switches by
 * WeaponType; other characters switch by weapon id. Both switch paths fill activeShooters, which
 * StartFire drives, and re-apply the shooting flag so a held trigger carries over to the new
 * weapon.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponManager : MonoBehaviour
{

    public int primaryWeaponNum;
    /// <summary>
    /// These defaults match the fallbacks LoadActiveWeaponIds uses when nothing is saved.
    /// </summary>
    public int explosiveWeaponNum = 20;
    public int energyWeaponNum = 30;
    public int specialWeaponNum = 5;

    public GameObject weaponsPrefab;
    public Transform gunSocket;
    /// <summary>
    /// When set, ShellSpeed takes the slowest matching shooter's bullet speed, starting from 100.
    /// Otherwise it takes the fastest, starting from 0.
    /// </summary>
    public bool bulletSpeedBySlowest;
    public enum WeaponType
    {
        Primary,
        Energy,
        Explosive,
        Special,
        Drone
    }

    private int activeWeaponAmmo;
    [SerializeField]
    private int activeWeaponNum;
    [SerializeField]
    private int weaponPoseId;
    private WeaponType activeWeaponType;
    private Transform myTransform;
    private WeaponButtonHelper[] weaponButtonHelpers;
    private WeaponButtonHelper myButton;
    private bool localControl;
    private bool localControlPlayer;
    private bool shooting;
    private GameObject weapons;
    private WeaponSlot weaponSlot;
    private WeaponSlot activeWeaponSlot;
    /// <summary>
    /// shooters holds only non-special shooters and is trimmed by ClearShooters. shootersAll keeps
    /// every shooter for ShootRPC, and shootersLastUsed caches those ShootRPC has found.
    /// </summary>
    private List<Shooter> shooters = new List<Shooter>();
    private List<Shooter> shootersAll = new List<Shooter>();
    private List<Shooter> shootersLastUsed = new List<Shooter>();
    private List<Shooter> activeShooters = new List<Shooter>();
    private List<WeaponSlot> weaponSlots = new List<WeaponSlot>();
    private List<ShooterSpecial> shootersSpecial = new List<ShooterSpecial>();
    private ComponentFinder componentFinder;
    private NetworkAgent networkAgent;
    private CharacterStats characterStats;
    private HumanoidAnimationControl humanAnimationControl;
    private Ai ai;


    #region Variables

    /// <summary>
    /// WeaponSlot.ChangeAmmo leaves an amount of 999 untouched, so the primary slot does not run
    /// down. The energy and explosive amounts serve both as start ammo and as pickup size.
    /// </summary>
    private int primaryWeaponAmmo = 999;
    private int energyWeaponAmmo = 20;
    private int explosiveWeaponAmmo = 20;
    private float shellSpeed;

    #endregion


    public int ActiveWeaponNum
    {
        get
        {
            return activeWeaponNum;
        }
        // Stores the number only; it neither switches shooters nor updates the network agent.
        set
        {
            activeWeaponNum = value;
        }
    }
    public float ShellSpeed
    {
        get
        {
            return shellSpeed;
        }
    }


    private void Awake()
    {
        FindComponents();
    }

    /// <summary>
    /// Call after Awake. The local player loads saved ids and builds slots before switching to
    /// Primary. A local non-player loads saved ids only on autoPilot and then equips by id.
    /// Characters under remote control re-equip primaryWeaponNum. localControlPlayer stays false
    /// outside the first branch, so slot and ammo checks are skipped.
    /// </summary>
    public void InitializePlayerWeaponManager(bool locCont, bool isPl, bool autoPilot)
    {
        if (locCont)
        {
            localControl = true;
            if (isPl)
            {
                localControlPlayer = true;
                LoadActiveWeaponIds();
                CreateWeaponSlots();
                WeaponChange(WeaponType.Primary);
            }
            else
            {
                localControlPlayer = false;
                if (autoPilot)
                {
                    LoadActiveWeaponIds();
                }
                WeaponChange(primaryWeaponNum);
            }
        }
        else
        {
            WeaponChange(primaryWeaponNum);
        }
    }

    public void StartFire(bool fire)
    {
        shooting = fire;
        for (int i = 0; i < activeShooters.Count; i++)
        {
            if (fire)
            {
                activeShooters[i].StartFire();
            }
            else
            {
                activeShooters[i].StopFire();
            }
        }
    }

    public void WeaponSwap()
    {
        // Cycles Primary, Energy, Explosive, then Primary again; Special and Drone also go to
        // Primary. If the target cannot shoot, WeaponChange returns early, so Primary with an
        // empty energy slot stays on Primary.
        switch (activeWeaponType)
        {
            case WeaponType.Primary:
                WeaponChange(WeaponType.Energy);
                break;
            case WeaponType.Energy:
                WeaponChange(WeaponType.Explosive);
                break;
            default:
                WeaponChange(WeaponType.Primary);
                break;
        }
    }

    public void ShowWeapons(bool _show)
    {
        weapons.SetActive(_show);
    }

    public void WeaponChange(WeaponType weaponType)
    {
        // For the local player, this asks the target slot, which also flashes its button error on
        // failure.
        if (!CanShoot(weaponType))
        {
            return;
        }
        // CreateWeaponSlots adds one slot per type. The match is enabled, and the rest hide their
        // shooters and buttons.
        foreach (WeaponSlot ws in weaponSlots)
        {
            if (ws.weaponType == weaponType)
            {
                activeWeaponSlot = ws;
                activeWeaponSlot.EnableSlot(true);
                activeShooters = ws.shooters;
                activeWeaponNum = ws.weaponNum;
                weaponPoseId = ws.weaponPoseId;
                activeWeaponType = ws.weaponType;
            }
            else
            {
                ws.EnableSlot(false);
            }
        }
        // Checks the slot now active and equips Primary instead on failure.
        if (!activeWeaponSlot.CanShoot())
        {
            WeaponChange(WeaponType.Primary);
            return;
        }
        if (humanAnimationControl != null)
        {
            humanAnimationControl.SetWeaponPose(weaponPoseId);
        }
        StartFire(shooting);
        if (networkAgent != null && localControl)
        {
            networkAgent.ActiveVeaponNum = activeWeaponNum;
        }
    }

        
    /// <summary>
    /// Hides every non-special shooter, then shows those with weaponId and links them to this
    /// manager and the Ai. Matching speeds of 80 and 60 give ShellSpeed 60 with
    /// bulletSpeedBySlowest and 80 without. With no match, ShellSpeed stays 100 or 0. The pose
    /// comes from the last match.
    /// </summary>
    public void WeaponChange(int weaponId)
    {
        activeShooters.Clear();
        if (bulletSpeedBySlowest)
        {
            shellSpeed = 100;
        }
        else
        {
            shellSpeed = 0;
        }
        foreach (Shooter sh in shooters)
        {
            if (sh.gameObject.activeSelf)
            {
                sh.gameObject.SetActive(false);
            }
            if (sh.weaponId == weaponId)
            {
                sh.gameObject.SetActive(true);
                sh.WeaponManager = this;
                sh.Ai = ai;
                activeShooters.Add(sh);
                if (bulletSpeedBySlowest)
                {
                    shellSpeed = sh.GetBulletSpeed() < shellSpeed ? sh.GetBulletSpeed() : shellSpeed;
                }
                else
                {
                    shellSpeed = sh.GetBulletSpeed() > shellSpeed ? sh.GetBulletSpeed() : shellSpeed;
                }
                weaponPoseId = sh.GetWeaponPoseId();
            }
        }
        activeWeaponNum = weaponId;
        if (humanAnimationControl != null)
        {
            humanAnimationControl.SetWeaponPose(weaponPoseId);
        }
        if (networkAgent != null && localControl)
        {
            networkAgent.ActiveVeaponNum = activeWeaponNum;
        }
        StartFire(shooting);
    }

    /// <summary>
    /// Returns true when not the local player. For the local player, a failed check on a
    /// non-primary slot switches to Primary, yet this call still returns false.
    /// </summary>
    public bool CanShoot()
    {
        if (!localControlPlayer)
        {
            return true;
        }
        if (activeWeaponSlot.CanShoot())
        {
            return true;
        }
        if (activeWeaponSlot.weaponType != WeaponType.Primary)
        {
            WeaponChange(WeaponType.Primary);
        }
        return false;
    }

    /// <summary>
    /// Returns true when no slot has the type, as for Special or Drone, or before slots exist.
    /// </summary>
    public bool CanShoot(WeaponType wt)
    {
        if (!localControlPlayer)
        {
            return true;
        }
        for (int i = 0; i < weaponSlots.Count; i++)
        {
            if (weaponSlots[i].weaponType == wt)
            {
                return weaponSlots[i].CanShoot();
            }
        }
        return true;
    }

    public void IncreaseAmmoCount(float _coeff)
    {
        // Compounds and truncates: 20 with _coeff 0.5 becomes 30, and a second call makes 45. Only
        // the pickup size changes, not ammo already in slots.
        energyWeaponAmmo = (int)(energyWeaponAmmo * (1f + _coeff));
        explosiveWeaponAmmo = (int)(explosiveWeaponAmmo * (1f + _coeff));
    }

    public void ChangeShooterSpecialCooldown(int _id, float _coeff)
    {
        // Only the first special shooter whose number matches is changed.
        for (int i = 0; i < shootersSpecial.Count; i++)
        {
            if (shootersSpecial[i].GetMyNum() == _id)
            {
                shootersSpecial[i].ChangeRegenCooldownTime(_coeff);
                break;
            }
        }
    }

    public void RecieveSpecialBonusAmmo(int weaponNum, bool withEffect)
    {
        if (!localControlPlayer)
        {
            return;
        }
        // A match triggers VisualiseBonus, and withEffect triggers it separately, whether or not a
        // shooter matched.
        for (int i = 0; i < shootersSpecial.Count; i++)
        {
            if (shootersSpecial[i].GetMyNum() == weaponNum)
            {
                shootersSpecial[i].RecieveBonusAmmo();
                if (characterStats != null)
                {
                    characterStats.VisualiseBonus();
                }
                break;
            }
        }
        if (characterStats != null)
        {
            if (withEffect)
            {
                characterStats.VisualiseBonus();
            }
        }
    }
    //Ammo pack bonus
    public void RecieveAmmoPack()
    {
        if (!localControlPlayer)
        {
            return;
        }
        // Gives special weapon 1, explosive and energy ammo without per-call effects, then shows
        // one bonus effect.
        RecieveSpecialBonusAmmo(1, false);
        RecieveAmmoBonus(WeaponType.Explosive, false);
        RecieveAmmoBonus(WeaponType.Energy, false);
        if (characterStats != null)
        {
            characterStats.VisualiseBonus();
        }
    }

    public void UpdateAmmo(float value)
    {
        if (!localControlPlayer)
        {
            return;
        }
        // Negative values spend ammo and add heat in the slot.
        activeWeaponSlot.ChangeAmmo(value);
    }

    public void RecieveAmmoBonus(WeaponType weaponType, bool withEffact)
    {
        if (!localControlPlayer)
        {
            return;
        }
        int pickedAmmo = 0;
        // Primary and other types use the energy pickup size. Only the first slot of the type
        // receives the ammo, and the effect needs more than 1 picked up plus withEffact.
        switch (weaponType)
        {
            case WeaponType.Energy:
                pickedAmmo = energyWeaponAmmo;
                break;
            case WeaponType.Explosive:
                pickedAmmo = explosiveWeaponAmmo;
                break;
            default:
                pickedAmmo = energyWeaponAmmo;
                break;
        }
        foreach (WeaponSlot ws in weaponSlots)
        {
            if (ws.weaponType == weaponType)
            {
                ws.ChangeAmmo(pickedAmmo);
                break;
            }
        }
        if (characterStats != null)
        {
            if (pickedAmmo > 1)
            {
                if (withEffact)
                {
                    characterStats.VisualiseBonus();
                }
            }
        }
    }

    public void ShootRPC(int weaponIndex, Quaternion dir, Vector3 pos)
    {
        // Checks the cache first, then all shooters including special ones, caching the hit; an
        // unknown index fires nothing.
        foreach (Shooter sh in shootersLastUsed)
        {
            if (sh.WeaponIndex == weaponIndex)
            {
                sh.Shoot(dir, pos);
                return;
            }
        }
        foreach (Shooter sh in shootersAll)
        {
            if (sh.WeaponIndex == weaponIndex)
            {
                sh.Shoot(dir, pos);
                shootersLastUsed.Add(sh);
                return;
            }
        }
    }



    protected void FindComponents()
    {
        myTransform = transform;
        characterStats = GetComponent<CharacterStats>();
        componentFinder = GetComponent<ComponentFinder>();
        networkAgent = GetComponent<NetworkAgent>();
        shootersSpecial = componentFinder.ShootersSpecial();
        humanAnimationControl = componentFinder.HumanAnimControl();
        ai = GetComponent<Ai>();
        if (weaponsPrefab != null)
        {
            weapons = Instantiate(weaponsPrefab, gunSocket);
            weapons.transform.position = gunSocket.position;
            weapons.transform.rotation = gunSocket.rotation;
            // Laser sights are switched off when CharacterStats is not active and enabled.
            if (!characterStats.isActiveAndEnabled)
            {
                DisableLaserSights laserDisable = weapons.GetComponent<DisableLaserSights>();
                if (laserDisable != null)
                {
                    laserDisable.DisableLS();
                }
            }
        }
        shooters.Clear();
        shootersAll.Clear();
        shootersLastUsed.Clear();
        // The true argument includes inactive children. Special shooters keep their state and stay
        // out of shooters, so id-based switching never toggles them. WeaponIndex is the position
        // in this array.
        Shooter[] sArr = myTransform.GetComponentsInChildren<Shooter>(true);
        for (int i = 0; i < sArr.Length; i++)
        {
            if (!sArr[i].specialWeapon)
            {
                shooters.Add(sArr[i]);
                sArr[i].gameObject.SetActive(false);
            }
            shootersAll.Add(sArr[i]);
            sArr[i].WeaponIndex = i;
        }
        WeaponChange(primaryWeaponNum);
    }

    /// <summary>
    /// Builds a fresh list per slot and turns its shooters on; unlike WeaponChange(int), it does
    /// not assign the Ai.
    /// </summary>
    private List<Shooter> GetActiveShooters(int weaponId)
    {
        List<Shooter> activeShooters = new List<Shooter>();
        foreach (Shooter sh in shooters)
        {
            if (sh.weaponId == weaponId)
            {
                sh.gameObject.SetActive(true);
                sh.WeaponManager = this;
                activeShooters.Add(sh);
            }
        }
        return activeShooters;
    }

    private void LoadActiveWeaponIds()
    {
        primaryWeaponNum = PlayerPrefs.GetInt(ArmoryManager.primaryWeaponKey, 0);
        explosiveWeaponNum = PlayerPrefs.GetInt(ArmoryManager.explosiveWeaponKey, 20);
        energyWeaponNum = PlayerPrefs.GetInt(ArmoryManager.energyWeaponKey, 30);
    }

    public void CreateWeaponSlots()
    {
        if (!localControlPlayer)
        {
            return;
        }
        // Equips the primary by id first. Destroy is deferred, so old slot components linger this
        // frame. GetActiveShooters switches on the shooters of all three weapons;
        // InitializePlayerWeaponManager's later WeaponChange(WeaponType.Primary) hides the other
        // slots.
        WeaponChange(primaryWeaponNum);
        weaponSlots.Clear();
        foreach (WeaponSlot ws in GetComponentsInChildren<WeaponSlot>())
        {
            Destroy(ws);
        }
        weaponSlot = gameObject.AddComponent<WeaponSlot>();
        weaponSlot.InitialiseWeaponSlot(WeaponType.Primary, primaryWeaponNum, GetActiveShooters(primaryWeaponNum), primaryWeaponAmmo);
        weaponSlots.Add(weaponSlot);
        weaponSlot = gameObject.AddComponent<WeaponSlot>();
        weaponSlot.InitialiseWeaponSlot(WeaponType.Energy, energyWeaponNum, GetActiveShooters(energyWeaponNum), energyWeaponAmmo);
        weaponSlots.Add(weaponSlot);
        weaponSlot = gameObject.AddComponent<WeaponSlot>();
        weaponSlot.InitialiseWeaponSlot(WeaponType.Explosive, explosiveWeaponNum, GetActiveShooters(explosiveWeaponNum), explosiveWeaponAmmo);
        weaponSlots.Add(weaponSlot);
        // Unused weapons' shooters are removed only after all three slots have taken theirs.
        ClearShooters();
    }

    private void ClearShooters()
    {
        int count = shooters.Count;
        for (int a = 0; a < count; a++)
        {
            // Destroy is deferred until the frame ends, so the entries cannot read as null yet
            // here; each is set to null for the removal below.
            if (shooters[a].weaponId != primaryWeaponNum && shooters[a].weaponId != energyWeaponNum && shooters[a].weaponId != explosiveWeaponNum)
            {
                Destroy(shooters[a].gameObject);
                shooters[a] = null;
            }
        }
        // Indexing backward, so removals skip no entry and stay in range.
        for (int a = count - 1; a >= 0; a--)
        {
            if (shooters[a] == null)
            {
                shooters.RemoveAt(a);
            }
        }
    }

    private void OnDisable()
    {
        // Only CreateWeaponSlots rebuilds slots, so type checks find no slot until it runs again.
        for (int i = 0; i < weaponSlots.Count; i++)
        {
            Destroy(weaponSlots[i]);
        }
        weaponSlots.Clear();
    }
}
