using UnityEngine;

/// <summary>
/// Orients the health bar to always face the camera and hides it once its lifetime has passed.
/// </summary>
public class HealthBar : MonoBehaviour 
{
	Transform mainCamera;

    Transform myTransform;

    public bool onlyX;
	
	Vector3 lookAt;

    Canvas barCanvas;

    float lifetime;

    public float maxLifeTime = 1.0f;

	void Awake ()
	{
        mainCamera = ObjectFinder.GetCamera().transform;
		myTransform = transform;
	}

	void OnEnable()
	{
        // Resetting on enable lets a pooled bar show again for a full maxLifeTime.
        lifetime = 0.0f;
	}
	
	void LateUpdate ()
	{
        if (onlyX)
        {
            // With onlyX set the bar keeps world-axis orientation instead of turning to the
            // camera.
            myTransform.rotation = Quaternion.identity;
        }
        else
        {
		    myTransform.forward = mainCamera.forward;
        }

        lifetime += Time.deltaTime;
        // The bar hides itself maxLifeTime seconds after its last enable, here 1 second by
        // default.
        if(lifetime > maxLifeTime)
        {
            gameObject.SetActive(false);
        }
	}
}
