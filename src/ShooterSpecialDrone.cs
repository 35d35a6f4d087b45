/*
 * Special weapon that spawns drone prefabs over the network at the barrel end. Awake finds the
 * barrel and light, picks a drone model by the stored tier when no prefab is assigned, starts the
 * network lookup and forces spawnCount to at least 1. Shoot refuses during a cooldown or before an
 * agent exists. Otherwise it runs SpawnCor and WaitForCooldown side by side. SpawnCor spawns
 * drones half a second apart and stops early at the on-scene limit unless noCountLimit is set.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class ShooterSpecialDrone : ShooterSpecial
{
    // spawn settings
    public GameObject spawnPrefab;
    public bool setDroneProtector = true;
    public int spawnCount = 1;
    public bool noCountLimit;
    /// <summary>
    /// Spawning stops once the count for this player reaches this value.
    /// </summary>
    private int maxBulletsOnScene = 3;

    public GameObject[] droneModels;
    private int activeDroneTier = 0;

    private Light shootLight;

    private Transform barrelEndTransform;

    // Constructor
    void Awake()
    {
        // find all components
        FindComponents();

        // find spawn prefab on 
        SetBullet();

        StartCoroutine(FindNetworkAgent());

        if (spawnCount < 1)
            spawnCount = 1;
    }

    // Shoot the weapon - start rotation
    public override bool Shoot(int _weaponId = -1)
    {
        // if we are cooling down we return false
        if (cooldown)
        {
            // tempo
            if (myButton != null)
            {
                myButton.VisualiseError();
            }
            return false;
        }

        if (!gameObject.activeSelf)
            return false;

        // networkAgent is set only after the two-frame lookup finds a PlayerController, so earlier
        // calls return false.
        if (networkAgent == null)
        {
            return false;
        }

        StartCoroutine(SpawnCor());
        // SpawnCor runs up to its first wait inside StartCoroutine, so the first spawn's ammo is
        // already spent when the cooldown reads it.
        StartCoroutine(WaitForCooldown());

        return true;
    }

    IEnumerator SpawnCor()
    {
        for (int i = 0; i < spawnCount; i++)
        {
            if (noCountLimit == false)
            {
                // The count comes from SearchableCharacter for this player's id.
                int currentCount = SearchableCharacter.CountSearchableCharacters(networkAgent.PlayerId, false);
                if (currentCount >= maxBulletsOnScene)
                {
                    if (myButton != null)
                        myButton.VisualiseError();
                    // Ends the remaining spawns; no ammo is spent for the ones skipped.
                    break;
                }
            }

            // Each drone is offset i units along world z: with spawnCount 3 they appear at +0, +1
            // and +2.
            Vector3 spawnPoint = new Vector3(barrelEndTransform.position.x, barrelEndTransform.position.y, barrelEndTransform.position.z + i);
            networkAgent.ClientSpawn(spawnPrefab.name, setDroneProtector, spawnPoint, barrelEndTransform.rotation);
            
            if (startAmmo < 999 && localControl)
            {
                ammo--;
                UpdateButton();
            }
            // The half-second wait also follows the last spawn.
            yield return new WaitForSeconds(0.5f);
        }
    }

    // set the bullet - if there's any
    protected void SetBullet()
    {
        // PlayerPrefs.GetInt gives 0 for a missing key, which selects the first model.
        activeDroneTier = PlayerPrefs.GetInt(ArmoryManager.droneKey);

        if (spawnPrefab == null)
        {
            spawnPrefab = droneModels[activeDroneTier];
        }
    }

    // find all the components
    protected override void FindComponents()
    {
        // search through transforms and try to find all the shooting parts
        Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < transforms.Length; i++)
        {
            // The match is a case-insensitive substring and the first match is kept. Because of
            // the else-if, one transform can fill only one of the two slots.
            if (shootLight == null && transforms[i].name.IndexOf("ShootLight", System.StringComparison.OrdinalIgnoreCase) != -1)
            {
                shootLight = transforms[i].GetComponent<Light>();
            }
            else if (barrelEndTransform == null && transforms[i].name.IndexOf("BarrelEnd", System.StringComparison.OrdinalIgnoreCase) != -1)
            {
                barrelEndTransform = transforms[i];
            }
        }

        // disable all the child effects
        if (shootLight != null) shootLight.enabled = false;

        playerController = transform.root.GetComponent<PlayerController>();
        ownerGameManager = ObjectFinder.GetGameManager();
        if (playerController != null)
            isPlayer = true;

        Match match = Regex.Match(transform.name, @"(\d+)");
        if (match.Success)
        {
            weaponSpecialNum = int.Parse(match.Groups[1].Value);
        }

        // Ammo starts at startAmmo, as in the bullet weapon.
        ammo = startAmmo;
    }
}
