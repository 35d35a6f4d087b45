/*
 * A beam that lives for maxLifeTime seconds once enabled, then turns its own GameObject off. While
 * it runs, it keeps a target inside a cone of lockAngle degrees around the parent's forward and
 * looks for a new one at set intervals. At a fixed rate it applies damage through the base
 * SetDamage, and each frame it draws the line renderer as an arc ending at hitEffectStatic.
 * FindComponents, called from the base Awake, sets step, the point count and the cached transforms
 * that the coroutine relies on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BeamSticky : Bullet
{
	public float maxLifeTime = 2f;
	public float hetEverySeconds = 0.2f;
	public float searchEverySeconds = 0.25f;
	public float lockAngle = 30f;
	public Transform target;
	public Transform centerTransform;
	public Transform hitEffectStatic;
	public LineRenderer lineRenderer;

	public int segmentsCount;

	Vector3 theArc = new Vector3(0, 0, 0);
	Vector3 relCenter, aimRelCenter, center = new Vector3(0, 0, 0);
	Vector3 targetDirection;
	float step;
	float x = -0.125f;
	int index = -1;
	float targetAngle, distance, angle;
	float timeSpan, searchTargetTime, hitCoolDownTime;
	float lifetime;
	Transform parentTransform, rootTransform;
	RaycastHit hit;
	protected int hittableLayerMask = 22528;
	protected List<SearchableCharacter> scTemp = new List<SearchableCharacter>();

	protected override void FindComponents()
	{
		base.FindComponents();
		// The arc samples run from 0 to 1 in equal steps: for example, segmentsCount 11 gives step
		// 0.1. The count needs to be at least two.
		step = 1f / (segmentsCount - 1);
		lineRenderer.positionCount = segmentsCount;
		myTransform = transform;
		parentTransform = myTransform.parent;
		rootTransform = myTransform.root;
		// A negative damage value swaps the hit raycast mask for a different fixed mask. This
		// overrides the mask SetBullet picks only if SetBullet runs before this.
		if(damage < 0)
		{
			layerMask = 23297;
		}
	}

	void OnEnable()
	{
		// This keeps only one StickyBeam loop running for each enable.
		StopAllCoroutines();
		StartCoroutine(StickyBeam());
	}


	IEnumerator StickyBeam()
	{
		lifetime = 0f;
		// Starting the timer at half the interval brings the first damage check forward: with
		// hetEverySeconds 0.2, it comes after about 0.1 s. searchTargetTime is not reset, so it
		// carries over between enables.
		hitCoolDownTime = hetEverySeconds / 2;
		ReloadLineRenderer();
		while (lifetime < maxLifeTime)
		{
			if(target != null)
			{
				targetDirection = target.position - myTransform.position;
				// A target is dropped only by angle here, with no distance check. A later search
				// may pick it again.
				if(Mathf.Abs(Vector3.Angle(parentTransform.forward, targetDirection)) > lockAngle)
				{
					target = null;
				}
			}
			// A lockAngle of zero or less turns searching off, so only a target set from outside
			// is used.
			if(lockAngle > 0 && searchTargetTime > searchEverySeconds)
			{
				target = FindNewTargetAdvanced();
				searchTargetTime = 0f;
			}

			if(hitCoolDownTime > hetEverySeconds)
			{
				if(target != null)
				{
					// Measured again here, as the search above may have just changed the target.
					targetDirection = target.position - myTransform.position;
					if(Physics.Raycast(myTransform.position, targetDirection, out hit, shootDistance, layerMask))
					{
						if(hitCoolDownTime > hetEverySeconds)
						{
							SetDamage(hit.collider, hit.point, 1f, false, false, false);
							hitCoolDownTime = 0f;
						}
					}
				}
				// The timer resets even when there is no target or the ray misses, so the next try
				// waits a full interval.
				hitCoolDownTime = 0f;
			}			
			if(hitEffectStatic != null)
			{
				if(target != null)
				{
					hitEffectStatic.position = target.position;
				}
				else
				{
					// With no target, the effect sits at its parent's origin, which collapses the
					// arc.
					hitEffectStatic.localPosition = Vector3.zero;
				}
			}
			// Slerp works on offsets from centerTransform, blending both direction and length.
			// This makes the line bow around the center instead of running straight. Point index i
			// gets fraction i·step, so the last point lands on hitEffectStatic.
			if(hitEffectStatic != null)
			{
				center = centerTransform.position;
				relCenter = myTransform.position - center;
				aimRelCenter = hitEffectStatic.position - center;
				x = -step;
				index = -1;
				while(index < segmentsCount - 1)
				{
					x += step;
					index++;
					theArc = Vector3.Slerp(relCenter, aimRelCenter, x);
					lineRenderer.SetPosition(index, theArc + center);
				}
			}
			// The timers advance after the checks, by one frame's delta for each pass of the loop.
			timeSpan = Time.deltaTime;
			searchTargetTime += timeSpan;
			hitCoolDownTime += timeSpan;
			
			lifetime += timeSpan;
			yield return null;
		}
		if(hitEffectStatic != null)
		{
			hitEffectStatic.localPosition = Vector3.zero;
		}
		ReloadLineRenderer();
		gameObject.SetActive(false);
	}

	void ReloadLineRenderer()
	{
		Vector3 _pos = myTransform.position;
		// This sets every point except the last one to the beam origin.
		for(int i = 0; i < segmentsCount - 1; i++)
		{
			lineRenderer.SetPosition(i, _pos);
		}
	}

	/// <summary>
	/// The first pass filters the candidates, and the second pass keeps the smallest angle. Because
	/// targetAngle starts at lockAngle, only strictly smaller angles win, and on a tie the earlier
	/// candidate stays. It also writes the target field directly.
	/// </summary>
	protected Transform FindNewTargetAdvanced()
	{
		targetAngle = lockAngle;
		target = null;
		scTemp.Clear();
		foreach(SearchableCharacter character in CharacterStats.searhableCharacters)
		{
			if(character.scTransform == rootTransform)
			{
				continue;
			}
			// Healing beams look only at their own team, and all other beams look only at other
			// teams.
			if(!healing)
			{
				if(character.scTeamId == playerId)
				{
					continue;
				}
			}
			else
			{
				if(character.scTeamId != playerId)
				{
					continue;
				}
			}

			if(Vector3.Distance(character.scTransform.position, myTransform.position) > shootDistance + 1f)
			{
				continue;
			}
			if(Mathf.Abs(Vector3.Angle(parentTransform.forward, character.scTransform.position - myTransform.position)) > lockAngle)
			{
				continue;
			}
			if(CanSeeTarget(character.scTransform))
			{
				scTemp.Add(character);
			}
		}
		if(scTemp.Count == 0)
		{
			return null;
		}
		foreach(SearchableCharacter character in scTemp)
		{
			angle = Mathf.Abs(Vector3.Angle(parentTransform.forward, character.scTransform.position - myTransform.position));
			if(angle < targetAngle)
			{
				targetAngle = angle;
				target = character.scTransform;
			}
		}
		return target;
	}

	/// <summary>
	/// The result is true only if the first hit within shootDistance + 1 on hittableLayerMask
	/// resolves to this exact transform. It overwrites the shared hit field.
	/// </summary>
	protected bool CanSeeTarget(Transform targetTransform)
	{
		Vector3 dir = targetTransform.position - myTransform.position;
		if(Physics.Raycast(myTransform.position, dir, out hit, shootDistance + 1f, hittableLayerMask))
		{
			if(hit.transform == targetTransform)
			{
				return true;
			}
		}
		return false;
	}
}
