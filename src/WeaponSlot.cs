/*
 * Holds one weapon type's ammo, shooters and heat for the local player. Each negative ChangeAmmo
 * adds the highest shootHeat among the shooters. Update cools heat at coolDownSpeed per second
 * unless locked; above 1.1 it starts Overheat, which blocks firing for overHeatMaxTime seconds and
 * then resumes at 1.05. With shootHeat 0.25, five quick shots reach 1.25 and lock; cooling from
 * 1.05 to 0 then takes about 3.4 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class WeaponSlot : MonoBehaviour
{
    public WeaponManager.WeaponType weaponType;
    public float ammo;
    public List<Shooter> shooters;
    public int weaponNum;
    public int weaponPoseId;
    private WeaponButtonHelper myButton;
    #region HeatWeapons
    private float heatPercent;
    private float heatPercentSmooth;
    public bool canShoot = true;
    private float shootHeat;
    private float overHeatTime;
    private float overHeatMaxTime = 2f;
    private float coolDownSpeed = 0.31f;
    private float bulletsConsuption;
    private bool overHeat;
    private Shooter shooter;
    #endregion


    public void InitialiseWeaponSlot(WeaponManager.WeaponType newWeaponType, int newWeaponNum, List<Shooter> slotShooters, int startAmmo)
    {
        weaponType = newWeaponType;
        shooters = slotShooters;
        ammo = startAmmo;
        weaponNum = newWeaponNum;
        overHeat = false;
        heatPercent = 0;
        heatPercentSmooth = 0;
        // The button counts shots: 20 ammo with consumption 3 shows ceil(6.67) = 7. The first
        // shooter's consumption stands for all of them.
        bulletsConsuption = shooters[0].bulletsConsuption;
        for (int i = 0; i < shooters.Count; i++)
        {
            shooter = shooters[i];
            shootHeat = shooter.GetShootHeat() > shootHeat ? shooter.GetShootHeat() : shootHeat;
            weaponPoseId = shooter.GetWeaponPoseId();
        }
        foreach (WeaponButtonHelper wb in ObjectFinder.WeaponButtonHelpers())
        {
            if (wb.weaponType == weaponType)
            {
                myButton = wb;
                myButton.SetText((int)Mathf.Ceil(ammo / bulletsConsuption));
                break;
            }
        }
    }

    private void Update()
    {
        if (heatPercent > 0 || heatPercentSmooth > 0)
        {
            if (!overHeat)
                heatPercent -= Time.deltaTime * coolDownSpeed;
            // The displayed heat eases toward the real value at 5 per second, so it can lag behind
            // a drop.
            heatPercentSmooth = Mathf.Lerp(heatPercentSmooth, heatPercent, Time.deltaTime * 5);
            if (myButton != null)
                myButton.SetHeat(heatPercentSmooth);
            if (heatPercent > 1.1f)
                if (!overHeat)
                    StartCoroutine(Overheat());
        }
    }

    IEnumerator Overheat()
    {
        overHeat = true;
        overHeatTime = 0;
        while (overHeatTime < overHeatMaxTime)
        {
            overHeatTime += Time.deltaTime;
            yield return null;
        }
        heatPercent = 1.05f;
        overHeat = false;
        yield break;
    }

    public void EnableSlot(bool enable)
    {
        foreach (Shooter sh in shooters)
        {
            sh.gameObject.SetActive(enable);
        }
        if (myButton != null)
            myButton.ActivateButton(enable);
    }

    public void ChangeAmmo(float changeCount)
    {
        if (changeCount < 0)
        {
            heatPercent += shootHeat;
        }
        // Heat is added before this check, so 999-ammo slots still heat while their count stays
        // fixed.
        if (ammo == 999)
        {
            return;
        }
        ammo += changeCount;
        if (ammo < 0)
        {
            ammo = 0;
        }
        if (myButton != null)
            myButton.SetText((int)Mathf.Ceil(ammo / bulletsConsuption));
    }

    public int GetAmmo()
    {
        return (int)ammo;
    }

    public bool CanShoot()
    {
        // Stores the result in canShoot and flashes the button error on failure.
        if (ammo > 0 && !overHeat)
        {
            canShoot = true;
        }
        else
        {
            canShoot = false;
            if (myButton != null)
            {
                myButton.VisualiseError();
            }
        }
        return canShoot;
    }

    private void OnEnable()
    {
        // Clears any lock coroutine left running.
        this.StopAllCoroutines();
    }

    private void OnDisable()
    {
        this.StopAllCoroutines();
        // The stopped lockout never clears its flag; Update starts it again if still overheated.
        overHeat = false;
        if (myButton != null)
            myButton.SetHeat(0);
    }
}
