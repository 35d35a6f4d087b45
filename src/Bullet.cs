/*
 * Base class for projectiles. SetBullet stores the team, picks the ally or enemy raycast mask by
 * comparing that team with PlayerSpawner.TeamId, and computes damageCorrected. Subclasses call
 * SetDamage as their common hit path: it works out whether the collider's root is hittable, sends
 * damage to a ForceField or to CharacterStats along with any special effect, and can then spawn a
 * hit effect and call the DisableBullet hook. Awake runs the FindComponents hook before pooling
 * the hit-effect prefabs.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
	public ulong PlayerId
	{
		get { return playerId; }
	}

	public enum BulletType
	{
		Ballistic = 0,
		Energy = 1,
		Explosive = 2,
		Laser = 3,
		Melee = 4
	}

	public enum BulletSpecialEffect
	{
		None = 0,
		Frost = 1,
		Fire = 2,
		Acid = 3,
		Healing = 4
	}

	public delegate void CameraShake(float power);
	/// <summary>
	/// ShakeCamera raises this event with camShakeCoeff as the power.
	/// </summary>
	public static event CameraShake OnCameraShake;

	public float damage;
	public float stopForce;
	public float shootDistance;
	public float bulletSpeed;
	public float camShakeCoeff;
	public int hePoolSize;
	public BulletType bulletType;
	public BulletSpecialEffect bulletSpecialEffect;
	public float effectPower;
	public float effectTime;
	public bool healing;

	[Space(10f)]
	public GameObject hitEffectPrefab;
	public GameObject hitEffectPrefabWall;
	public GameObject hitEffectPrefabFlesh;

	[Space(10f)]
	protected float damageCorrected;
	protected float distanceDamageReduceCoeff;
	protected ulong playerId;
	protected NetworkAgent networkAgent;
	protected bool isHittable;
	protected bool enemyHitted;
	protected bool awake;

    protected int playersCount;
	protected GameObject hitEffect;
	protected ForceField forceField;
	protected Bullet otherBullet;
    protected Transform myTransform;
	protected Transform hittedTransformRoot;
	protected Transform hittedTransform;
	protected Collider lastHittedCollider;
	protected Collider hittedCollider;
	protected Vector3 hitPosition;
	protected Vector3 targetPosNormalized;
	protected Vector3 relativePos;
	protected Quaternion hitEffectRotation;
    protected PlayerController myPlayerController;
	protected CharacterStats characterStats;
	protected ulong lastTeamId;
    protected LayerMask layerMask;
	protected int layerMaskAlly = 4218625;
	protected int layerMaskEnemy = 2121473;
	protected int layerMaskNoFF = 24321;
	protected int layerMaskStone = 256;
	protected int layerMaskAlien = 2048;
	protected LayerMask targetLayerMask;
	protected SpecialBulletEffectApplyer specialBulletEffectApplyer;

	public bool reduceDamageWithDistance = true;

	void Awake()
	{
		FindComponents();
		CreatePool();
	}
	/// <summary>
	/// The default -999 means "keep the current damage". Any value above it replaces damage before
	/// the correction is computed.
	/// </summary>
	public void SetBullet(ulong _teamId, float _damage = -999f)
	{
		playerId = _teamId;
		if(playerId == PlayerSpawner.TeamId)
		{
			layerMask = layerMaskAlly;
		}
		else
		{
			layerMask = layerMaskEnemy;
		}
		if(_damage > -999f)
		{
			damage = _damage;
		}
		// Neutral-team damage grows by 33% for each player beyond the first: for example, damage
		// 10 with 3 players gives 10·(1 + 2·0.33) = 16.6. With one player or fewer, damage stays
		// as it is.
		if(playerId == GameSettings.NEUTRAL_TEAM_ID)
		{
			playersCount = ScoreCounter.playersCount;
			if(playersCount > 1)
			{
				damageCorrected = damage * (1f + (playersCount - 1) * 0.33f);
			}
			else
			{
				damageCorrected = damage;
			}
		}
		else
		{
			damageCorrected = damage;
		}
		awake = true;
	}

	void OnDisable()
	{
		awake = false;
	}

	protected virtual void FindComponents() {}

	protected virtual void DisableBullet() {}

	protected void ShakeCamera()
	{
		// Nothing happens when the coefficient is zero or there are no subscribers.
		if(camShakeCoeff == 0)
			return;

		if(OnCameraShake != null)
			OnCameraShake(camShakeCoeff);
	}

	/// <summary>
	/// This returns false only when the target is not hittable and either has a ForceField or
	/// passThroughFriend is set. Otherwise it returns true, even for walls, and enemyHitted records
	/// whether damage was dealt.
	/// </summary>
	protected bool SetDamage(Collider otherCol, Vector3 hitPos, float damageCoefficient, bool spawnHitEffect, bool destroyAfterHit, bool passThroughFriend = false)
	{
		enemyHitted = false;
		// Lookups are cached per collider and team, so repeated hits on one collider skip
		// GetComponent.
		if(otherCol != lastHittedCollider || playerId != lastTeamId)
		{
			lastHittedCollider = otherCol;
			lastTeamId = playerId;
			hittedTransform = otherCol.transform;
			hittedTransformRoot = hittedTransform.root;
			characterStats = hittedTransformRoot.GetComponent<CharacterStats>();
			networkAgent = hittedTransformRoot.GetComponent<NetworkAgent>();
			// Another team is hittable unless the bullet is healing, and the same team is hittable
			// only when it is. A root without a NetworkAgent counts as hittable only for healing
			// bullets.
			if(networkAgent != null)
			{
				if(networkAgent.TeamId != PlayerId){
					isHittable = !healing;
				}else{
					isHittable = healing;
				}
			}
			else
			{
				isHittable = healing;
			}
		}
		if(characterStats != null)
		{	
			// Only CharacterStats is cached. The ForceField is looked up on each call, on the hit
			// collider's own transform rather than its root.
			forceField = hittedTransform.GetComponent<ForceField>();
			if(forceField != null)
			{
				if(isHittable)
				{				
					// A force field takes the damage in place of the character, and no special
					// effect is applied.
					forceField.RecieveDamage(damageCorrected*damageCoefficient);
					enemyHitted = true;
				}
				else 
				{
					return false;
				}
			}
			else
			{
				if(isHittable)
				{
					characterStats.TakeDamage(damageCorrected * damageCoefficient, hitPos, bulletType, playerId);
					enemyHitted = true;
					// Any effect other than None counts here, but only when effectPower is
					// positive.
					if(bulletSpecialEffect > 0 && effectPower > 0f)
					{
						specialBulletEffectApplyer = characterStats.GetComponent<SpecialBulletEffectApplyer>();
						if(specialBulletEffectApplyer != null)
						{
							specialBulletEffectApplyer.ApplyEffect(bulletSpecialEffect, effectPower, effectTime, playerId);
						}
					}
				}
				else if(passThroughFriend)
				{
					return false;
				} 
			}
		}
		// GetHitEffect must run first because it picks hitEffect. SpawnHitEffect then uses
		// hittedTransform from the cache above.
		if(spawnHitEffect)
		{
			GetHitEffect(otherCol);
			SpawnHitEffect(otherCol, hitPos);
		}
		if(destroyAfterHit)
		{
			DisableBullet();
		}
		return true;
	}

	protected virtual void CreatePool () 
	{
		if (hitEffectPrefab!= null)
		{
			// Each prefab that is set gets CreatePool(1), and unset prefabs are skipped.
			hitEffectPrefab.CreatePool(1);
		}
		if (hitEffectPrefabWall!= null)
		{
			hitEffectPrefabWall.CreatePool(1);
		}
		if (hitEffectPrefabFlesh!= null)
		{
			hitEffectPrefabFlesh.CreatePool(1);
		}
	}

	protected void SpawnHitEffect(Collider col, Vector3 hp)
	{			
		// The effect faces horizontally away from the hit transform's vertical axis at the height
		// of the hit. For example, a hit at (2,1,0) on a transform at the origin gives relativePos
		// (2,0,0), so the effect faces +x. A hit exactly on the axis gives identity rotation.
		targetPosNormalized = new Vector3(hittedTransform.position.x, hp.y, hittedTransform.position.z);
		relativePos = hp - targetPosNormalized;
		if(relativePos != Vector3.zero)
		{
			hitEffectRotation = Quaternion.LookRotation(relativePos);
		}
		else
		{
			hitEffectRotation = Quaternion.identity;
		}
		hitEffect.Spawn( hp, hitEffectRotation);
	}

	protected void GetHitEffect(Collider col)
	{
		// The layer becomes a single-bit mask. The wall or flesh prefab is used only on an exact
		// match with that mask and when the prefab is set; otherwise the default prefab is used.
		targetLayerMask = 1 << col.gameObject.layer;
		if(targetLayerMask == layerMaskStone && hitEffectPrefabWall != null)
		{
			hitEffect = hitEffectPrefabWall;
		}
		else if(targetLayerMask == layerMaskAlien && hitEffectPrefabFlesh != null)
		{
			hitEffect = hitEffectPrefabFlesh;
		}
		else
		{
			hitEffect = hitEffectPrefab;
		}
	}
}
