/*
 * Bobs the object up and down around local y = 0: a phase advances at hoverSpeed and wraps after
 * 2π, and the position eases each frame toward sin(phase) times hoverDiap.
 */
using UnityEngine;

public class LocalHover : MonoBehaviour {

	public float hoverSpeed = 1;
	public float hoverDiap = 0.5f;
	float currentLerpTime = 0;
	float offset = 0;
	float targetOffset = 0;
	Vector3 targetPosition;

    private void OnEnable()
    {
        currentLerpTime = 0;
    }

    private void Update()
    {
        currentLerpTime += Time.deltaTime * hoverSpeed;
        if (currentLerpTime > (2 * Mathf.PI))
        {
            currentLerpTime = 0;
        }

        float offsetY = Mathf.Sin(currentLerpTime) * hoverDiap;

        // Only y is driven; x and z keep their current values.
        targetPosition = new Vector3(transform.localPosition.x, offsetY, transform.localPosition.z);

        transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition, Time.deltaTime);
    }

}
