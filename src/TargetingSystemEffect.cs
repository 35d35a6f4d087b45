/*
 * Plays a targeting marker that grows in, spins and fills an optional radial indicator over
 * totalLifeTime, then deactivates itself. Each enable restarts the animation from zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TargetingSystemEffect : MonoBehaviour {
    public float rotationSpeed = 150f;
    public float expandTime = 1f;
    public float totalLifeTime = 5f;
    public float targetSize = 1f;

    public Image indicator;
    
    private Transform myTransform;
    private float lifetime;
    private float sizeCoeff;

    private void Awake() {
        myTransform = GetComponent<Transform>();
        myTransform.localScale = new Vector3(0f,0f,0f);
    }

    private void OnEnable() {
        StartCoroutine(Lifetime());
    }

    private void OnDisable() {
        StopAllCoroutines();
    }

    IEnumerator Lifetime() {
        lifetime = 0f;
        if (indicator != null) {
            indicator.fillAmount = 0f;
        }
        
        while (lifetime < totalLifeTime) {
            if (lifetime < expandTime) {
                // Scale grows linearly to targetSize over expandTime: with expandTime 1 and
                // targetSize 1, the scale is 0.5 at half a second. After expandTime the scale
                // stays at the last value set.
                sizeCoeff = lifetime / expandTime;
                myTransform.localScale = new Vector3(sizeCoeff,sizeCoeff,sizeCoeff) * targetSize;
            }

            if (indicator != null) {
                indicator.fillAmount = lifetime / totalLifeTime;
            }
            
            if (rotationSpeed != 0) {
                // rotationSpeed is in degrees per second around the marker's own forward axis.
                myTransform.RotateAround(myTransform.position,myTransform.forward,Time.deltaTime * rotationSpeed);
            }
            
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
