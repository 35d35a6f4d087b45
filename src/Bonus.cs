/*
 * A pickup bonus that flies to the first object with a PlayerController entering its trigger and
 * grants an effect chosen by its Bonus_type. On enable it snaps to one unit above the ground, gets
 * a random sideways impulse and starts a timer that destroys it if it is not collected. With no
 * primary socket it moves in Update and calls RecieveBonus directly. Otherwise the owner moves it
 * in OwnerUpdate and sends RecieveBonus as an RPC.
 */
using System.Collections;
using System.Collections.Generic;
using BeardedManStudios.Network;
using UnityEngine;

public class Bonus : NetworkedMonoBehavior
{
    public Bonus_type bonus_type;

    public int bonusValue = 1;
    /// <summary>
    /// Seconds LifeTime waits before destroying an uncollected bonus.
    /// </summary>
    private float maxLifeTime = 30f;

    private Transform target;
    private Transform myTransform;

    private GameObject reciever;
    private CharacterStats characterStats;
    private NetworkAgent targetNetworkAgent;
    private WeaponManager weaponManager;

    private bool cooldown;
    private bool bonusGiven;
    /// <summary>
    /// Set only in OnEnable when there is no primary socket; it chooses whether Update or
    /// OwnerUpdate drives the movement.
    /// </summary>
    private bool localGame; //расчет подъема не по сети

    //кэшируем трансформ
    private void Awake()
    {
        myTransform = GetComponent<Transform>();
    }

    private void OnEnable()
    {
        // Cleared so a pooled instance does not keep chasing the player from its previous use.
        target = null;
        //скрипт может быть повторно использован обжект пулом
        StopAllCoroutines();

        StartCoroutine(LifeTime());

        //ставим бонус над землей
        RaycastHit hit;

        if (Physics.Raycast(
            this.transform.position,
            -Vector3.up, out hit, 10f))
        {
            // Only y changes, to the hit point plus one, e.g. ground at y = 2 puts the bonus at y
            // = 3; with no ground within 10 units below, the position stays as spawned.
            myTransform.position = new Vector3(myTransform.position.x,
                hit.point.y + 1, myTransform.position.z);
        }


       
        //подкинуть для красоты
        Vector3 rand = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
        // Normalizing keeps the impulse at strength 10 whatever random direction was picked.
        Vector3 force = rand.normalized * 10;
        GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);

        if (Networking.PrimarySocket == null)
        {
            localGame = true;
        }

    }

    public string StringBonusType()
    {
        return bonus_type.ToString();
    }

    protected override void OwnerUpdate()
    {
        base.OwnerUpdate();
        if (localGame)
        {
            return;
        }

        if (target == null)
        {
            return;
        }

        // Each frame covers a deltaTime * 10 share of the remaining distance, e.g. about one sixth
        // at 60 fps, so the bonus slows as it closes in.
        myTransform.position =
            Vector3.Lerp(transform.position, target.position, Time.deltaTime*10f);


        // Within 0.7 units the bonus counts as collected.
        if (Vector3.Distance(transform.position, target.position) < 0.7f)
        {
            // The enum name is sent as a string, so it must match a case label in RecieveBonus.
            RPC("RecieveBonus", StringBonusType());
            BeardedManStudios.Network.Networking.Destroy(this);
        }
    }

    private void Update()
    {
        if (!localGame)
        {
            return;
        }

        if (target == null)
        {
            return;
        }

        myTransform.position =
            Vector3.Lerp(transform.position, target.position, Time.deltaTime * 10f);


        if (Vector3.Distance(transform.position, target.position) < 0.7f)
        {
            RecieveBonus(StringBonusType());
            BeardedManStudios.Network.Networking.Destroy(this);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        //если в триггер бонуса вошел игрок - запоминаем и летим к нему
        if (other.GetComponent<PlayerController>() != null)
        {
            // Only the first player is kept; later entries do not redirect the bonus.
            if (target == null)
            {
                target = other.transform.root;

                targetNetworkAgent = target.GetComponent<NetworkAgent>();
                characterStats = target.GetComponent<CharacterStats>();
                weaponManager = target.GetComponent<WeaponManager>();
            }
        }
    }

    private void OnDisable()
    {
        //скрипт может быть повторно использован обжект пулом
        StopAllCoroutines();
    }

    private IEnumerator LifeTime()
    {
        float timer = 0;
        while (timer < maxLifeTime)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        Networking.Destroy(this);
    }

    [BRPC]
    private void RecieveBonus(string bonusType)
    {
        // Guards against the effect being applied twice to the same bonus.
        if (bonusGiven)
        {
            return;
        }

        //специфические бонусы
        try
        {
            // Labels are the Bonus_type names as ToString returns them; a type with no label gives
            // nothing.
            switch (bonusType)
            {
                case "health":
                    try
                    {
                        characterStats.TakeHealth();
                    }
                    catch
                    {
                        Debug.Log("can't recieve health bonus");
                    }
                    break;
                case "force_field":
                    try
                    {
                        if (!localGame)
                        {
                            targetNetworkAgent.RPC("TurnOnForceField");
                        }
                        else
                        {
                            targetNetworkAgent.TurnOnForceField();
                        }
                    }
                    catch
                    {
                        Debug.Log("can't activate force field");
                    }
                    break;
                case "ammo_rocket":
                    weaponManager.RecieveAmmoBonus(WeaponManager.WeaponType.Explosive, true);
                    break;
                case "ammo_energy":
                    weaponManager.RecieveAmmoBonus(WeaponManager.WeaponType.Energy, true);
                    break;
                case "ammo_drone":
                    weaponManager.RecieveSpecialBonusAmmo(1, true);
                    break;
                case "crystals":
                    characterStats.RecieveBonusCrystals(1);
                    break;
            }

        }
        catch
        {

        }

        // Set even if the effect threw, since the outer catch swallows the error.
        bonusGiven = true;

    }

    public enum Bonus_type
    {
        health,
        ammo_rocket,
        ammo_energy,
        ammo_drone,
        force_field,
        crystals
    }
}
