/*
 * Lazily gathers parts of a character hierarchy and hands them out through accessor methods. Most
 * accessors return a public field as it stands. Each accessor method first calls FindComponents if
 * no search has run yet, so the first such call fills the special-shooter list and the animation
 * control. The search runs only once per instance because searchCompleted is never cleared, so
 * components added later are not picked up.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComponentFinder : MonoBehaviour
{
	/// <summary>
	/// Set by FindComponents; every accessor method checks it to avoid repeating the child search.
	/// </summary>
	private bool searchCompleted;
	public Transform bonusField;
	public Transform healthField;
	public Transform weaponPlatform;
	public Transform battlePlatform;
	public Transform radar;
	public Transform collisionChecker;
	public Transform eyePoint;
	public Transform healthBar;
	public Transform healthBarRing;
	public Transform forceField;
	public DroneFormationHelper droneFormationHelper;
    public Transform cameraPosTwinStick;
    public Transform cameraPosThirdPerson;
    public Transform lookControlHorizontal;

    private Transform myTransform;
    /// <summary>
    /// Created with the field, so ShootersSpecial never returns null. Callers get this same list
    /// instance, so changing it changes the list held here.
    /// </summary>
    private List<ShooterSpecial> shootersSpecial = new List<ShooterSpecial>();
    private HumanoidAnimationControl humanAnimControl;

    public Transform ForceField()
    {
        if (!searchCompleted)
        {
            FindComponents();
        }
        
        return forceField;
    }

    /// <summary>
    /// Unlike the accessor methods, this property does not trigger the child search.
    /// </summary>
    public Transform LookControlHorizontal
    {
        get { return lookControlHorizontal; }
    }

    public Transform HealthBar ()
	{
		if (!searchCompleted) {
			FindComponents();
		}

		return healthBar;
	}
	
	public Transform HealthBarRing ()
	{
		if (!searchCompleted) {
			FindComponents();
		}
		
		return healthBarRing;
	}
	
	public Transform BonusField ()
	{
		if (!searchCompleted) {
			FindComponents();
		}
		
		return bonusField;
	}
	
	public Transform HealthField () 
	{
		if (!searchCompleted) {
			FindComponents();
		}
		
		return healthField;
	}

	public Transform WeaponPlatform ()
	{
		if (!searchCompleted) {
			FindComponents ();
		}
		
		return weaponPlatform;
	}

	public Transform BattlePlatform ()
	{
		if (!searchCompleted) {
			FindComponents ();
		}
		
		return battlePlatform;
	}
	
	
	public Transform Radar ()
	{
		if (!searchCompleted) {
			FindComponents ();
		}
		
		return radar;
	}
	
	public Transform CollisionChecker ()
	{
		if (!searchCompleted) {
			FindComponents ();
		}
		
		return collisionChecker;
	}

	public Transform EyePoint ()
	{
		if (!searchCompleted) {
			FindComponents ();
		}
		
		return eyePoint;
	}
	
	public DroneFormationHelper DroneFormationHelper ()
	{
		if (!searchCompleted) {
			FindComponents ();
		}
		
		return droneFormationHelper;
	}

    public List<ShooterSpecial> ShootersSpecial ()
    {
		if (!searchCompleted) {
			FindComponents ();
		}

        return shootersSpecial;
    }

    public HumanoidAnimationControl HumanAnimControl()
    {
		if (!searchCompleted) {
			FindComponents ();
		}

        return humanAnimControl;
    }

    private void FindComponents ()
	{
        myTransform = transform;
        // Cleared first so a repeated search adds no duplicates. The true argument below also
        // collects ShooterSpecial components on inactive children and on this object itself.
        shootersSpecial.Clear();
        foreach (ShooterSpecial ss in myTransform.GetComponentsInChildren<ShooterSpecial>(true))
        {
            shootersSpecial.Add(ss);
        }
        
        // Without the includeInactive argument, this returns the first match on an active object,
        // or null if there is none.
        humanAnimControl = GetComponentInChildren<HumanoidAnimationControl>();

		// Set the flag to true
		searchCompleted = true;
	}
}
