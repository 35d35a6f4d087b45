/*
 * Base class with empty virtual damage, recharge and local-control hooks that subclasses override.
 */
using UnityEngine;

public class ForceField : MonoBehaviour {

	public virtual void RecieveDamage(float damage){
	
	}


	public virtual void RechargeForceField(){

	}

	public virtual void CheckLocalControl(){

	}
	
}
