/*
 * Each time the object is enabled, starts a coroutine that waits one frame and then ends;
 * disabling the object stops it early.
 */
using UnityEngine;
using System.Collections;
namespace UnityStandardAssets.Effects
{
    public class ExplosionPhysicsForce : MonoBehaviour
    {
        public float explosionForce = 4f;


        void OnEnable()
        {
            StartCoroutine(Explode());
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        private IEnumerator Explode()
        {
            //wait one frame
            yield return null;

        }

    }

}
