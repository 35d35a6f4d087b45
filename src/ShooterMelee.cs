/*
 * Holds melee weapon settings on top of ShooterBullet, and its Start sets shootByRPC to false.
 */
using UnityEngine;

public class ShooterMelee : ShooterBullet {
 
	public int animationIndex = 0; 
	public GameObject meleeWeaponModel;

	[Space(10)]
	public float meleeCooldownTime = 3.0f;
	public float maxActionTime = 1.0f;
	public float hitTime = 0.5f; 

	public AudioClip whooshSound; 

    void Start() {       
        shootByRPC = false;
	}
}
