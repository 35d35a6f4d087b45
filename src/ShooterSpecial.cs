/*
 * Base class for special weapons: it tracks ammo, runs a cooldown coroutine and drives a UI button
 * picked by the digits in the object's name. Subclasses start FindNetworkAgent as a coroutine; it
 * decides local control and, for local control, binds the button. WaitForCooldown picks the longer
 * regeneration time when ammo is empty, and hands back one shot when it ends. An ammo value of 999
 * means unlimited.
 */
using UnityEngine;
using System.Collections; 
using System.Text.RegularExpressions;

public class ShooterSpecial : MonoBehaviour {
	
	// cooldown time 
    public int startAmmo = 0;

    public float regularCooldownTime;
    public float regenCooldownTime;
    public GameObject graphicsEffect;

    public bool disableGeAfterPrewarm = false;

    protected AudioSource audioEffect;

    protected bool localControl;

    protected bool isPlayer;
    protected NetworkAgent networkAgent;
    protected PlayerController playerController;
    protected GameManager ownerGameManager;
    protected WeaponSpecialButtonHelper myButton;

    protected bool cooldown;
    protected float cooldownTime;
    protected float cooldownTimePassed;

    protected int weaponSpecialNum = 0;

    protected int ammo = 0;
    protected string ammoText;

    public virtual bool Shoot(int weaponId = -1) {
		return true;
	}

    public virtual void Initialize(AbilitiesManager _abilitiesManager)
    {
    }

    /// <summary>
    /// The two yields put off the lookup by two frames. With no agent found, localControl defaults
    /// to true, so the weapon acts as locally controlled.
    /// </summary>
    protected IEnumerator FindNetworkAgent() {
        yield return null;
        yield return null;

        if (playerController != null)
            networkAgent = playerController.GetComponent<NetworkAgent>();

        if (networkAgent != null)
            localControl = networkAgent.LocalControl;
        else
            localControl = true;

        if (localControl) FindButton();
    }

    public int GetMyNum() {
        if (weaponSpecialNum == 0) {
            // Takes the first run of digits in the name, so "Special2" gives 2. If there are no
            // digits, or the number is 0, the field stays 0 and the regex runs again on each call.
            Match match = Regex.Match(transform.name, @"(\d+)");
            if (match.Success)
            {
                weaponSpecialNum = int.Parse(match.Groups[1].Value);
            }
        }

        return weaponSpecialNum;
    }

    protected void FindButton() {
        if (ownerGameManager == null)
            return;

        // Every button is checked, so if several share the number, the last match wins.
        WeaponSpecialButtonHelper[] wsbhs = ObjectFinder.WeaponSpecialButtonHelpers();
        foreach (WeaponSpecialButtonHelper wsbh in wsbhs) {
            if (wsbh.GetMyNum() == GetMyNum()) {
                myButton = wsbh;
            }
        }
        UpdateButton();
        myButton.ResetCooldown();
    }

    /// <summary>
    /// Both times are scaled by the same factor and repeated calls compound. For example, _coeff
    /// -0.2 turns 10 s into 8 s, and a second call turns that into 6.4 s.
    /// </summary>
    public void ChangeRegenCooldownTime(float _coeff)
    {
        regenCooldownTime *= (1 + _coeff);
        regularCooldownTime *= (1 + _coeff);
    }

    protected void UpdateButton() {
        // Unlimited weapons keep whatever text the button already has.
        if (startAmmo == 999)
            return;

        if (isPlayer && localControl) {
            if (ownerGameManager != null && myButton != null) {
                myButton.SetText(GetButtonText());
            }
        }
    }

    /// <summary>
    /// The subclasses' Shoot starts this coroutine after spending ammo, so firing the last shot (1
    /// to 0) selects regenCooldownTime. When the wait ends, an empty weapon gets exactly one shot
    /// back. Ammo above zero is left as it is.
    /// </summary>
    protected IEnumerator WaitForCooldown() {
        cooldown = true;
        if (ammo == 0) {
            cooldownTime = regenCooldownTime;
        } else {
            cooldownTime = regularCooldownTime;
        }
        if(myButton != null) myButton.VisualiseCooldown(cooldownTime);
        cooldownTimePassed = 0.0f;
        // Counts frame time, and RecieveBonusAmmo can end the loop early by raising
        // cooldownTimePassed to cooldownTime.
        while (cooldownTimePassed < cooldownTime) {
            cooldownTimePassed += Time.deltaTime;
            yield return null;
        }
        if (ammo == 0) {
            ammo = 1;
        }
        UpdateButton();
        cooldown = false;
    }
	
    public void RecieveBonusAmmo()
    {
        ammo++;
        UpdateButton();
        if( cooldown == true )
        {
            // Bonus ammo ends a running cooldown at once: its wait is cut short, and any other
            // coroutine on this component (a fire sequence) runs on.
            cooldownTimePassed = cooldownTime;
            myButton.ResetCooldown();
            cooldown = false;
        }
    }

    /// <summary>
    /// 0 shows "-", 999 shows the infinity sign, and any other count shows its number.
    /// </summary>
    protected string GetButtonText() {
        switch (ammo) {
        case 0:
                ammoText = "-";
            break;
        case 999:
                ammoText = "∞";
            break;
        default:
                ammoText = ammo.ToString();
            break;
        }
        return ammoText;
    }

    // find all the components
    protected virtual void FindComponents(){
	}
	
	// called when the character is removed or 
	void OnDisable() {
		
		// Ends the pending network lookup and any running cooldown together.
		StopAllCoroutines();
	}
}
