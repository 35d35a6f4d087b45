/*
 * Runs a particle hit effect for a fixed time and then recycles its object. FindComponents caches
 * the child ParticleSystem's emission and main modules, along with their constant emission rate
 * and particle lifetime. Shoot turns emission on, counts time up to maxLifeTime and turns emission
 * off once the time left is shorter than one particle's lifetime, so the particles already emitted
 * can fade before Recycle. Recharge turns emission back on.
 */
using UnityEngine;
using System.Collections;

public class HitEffectParticles : HitEffect
{
    private ParticleSystem ps;
    private ParticleSystem.EmissionModule emissionModule;
    private ParticleSystem.MainModule main;
    /// <summary>
    /// Only the constant part of the curves is read. A curve- or range-based rate or lifetime is
    /// reduced to that constant.
    /// </summary>
    private float startEmRate;
    private float psParticleLifetime;
    private bool psIsActive;

    public override void Recharge()
    {
        base.Recharge();
        SetPS(true);
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        ps = GetComponentInChildren<ParticleSystem>();
        emissionModule = ps.emission;
        main = ps.main;
        startEmRate = emissionModule.rateOverTime.constant;
        psParticleLifetime = main.startLifetime.constant;
    }

    protected override IEnumerator Shoot()
    {
        lifetime = 0;
        SetPS(true);
        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            // For example, with maxLifeTime 3 and a particle lifetime of 1, emission stops once
            // lifetime passes 2. psIsActive makes sure this switch happens only once per run.
            if (psIsActive && maxLifeTime - lifetime < psParticleLifetime)
            {
                SetPS(false);
            }
            yield return null;
        }

        gameObject.Recycle();
    }

    private void SetPS(bool active)
    {
        if (active)
        {
            // Writing through the module struct changes the ParticleSystem itself, so the cached
            // copy from FindComponents stays usable.
            emissionModule.rateOverTime = startEmRate;
            psIsActive = true;
        }
        else
        {
            emissionModule.rateOverTime = 0;
            psIsActive = false;
        }
    }
}
