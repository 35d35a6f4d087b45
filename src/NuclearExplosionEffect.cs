/*
 * Animates a pooled explosion. The child light rises to 0.5 intensity over 0.5 s and fades out by
 * 2 s, while the mushroom head moves from local height 1 toward 6. After maxLifeTime the object is
 * recycled.
 */
using UnityEngine;
using System.Collections;

public class NuclearExplosionEffect : HitEffect {

	public Transform mushroomHead;
	Vector3 mushroomHeadDestination = new Vector3(0, 6f, 0 );
	Vector3 mushroomHeadStartPos = new Vector3(0, 1f,0 );
	float targetLightIntensity = 0.5f;
	Light explosionLight;

	protected override IEnumerator Shoot()
	{
		// Reset on each run, because a recycled instance keeps its last light value and head
		// position.
		explosionLight.intensity = 0;
		mushroomHead.localPosition = mushroomHeadStartPos;
		float _ts = 0;
		while (_ts < maxLifeTime)
		{
			_ts += Time.deltaTime;
			if (_ts < 2)
			{
				if (_ts < 0.5f)
				{
					explosionLight.intensity = Mathf.Lerp(0, targetLightIntensity, _ts / 0.5f );
				}
				else
				{
					explosionLight.intensity = Mathf.Lerp(targetLightIntensity, 0, (_ts - 0.5f) / (2-0.5f) );
				}
			}
			float k = _ts / maxLifeTime;
			// The easing factor grows with elapsed time, so the head moves slowly at first and
			// faster later.
			mushroomHead.localPosition = Vector3.Lerp(mushroomHead.localPosition, mushroomHeadDestination, k*Time.deltaTime*15f);
			yield return null;
		}
		gameObject.Recycle();
	}

	protected override void FindComponents()
	{
		base.FindComponents();
		// Shoot needs this light, so FindComponents must run first.
		explosionLight = GetComponentInChildren<Light>();
	}

}
