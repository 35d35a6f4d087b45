/*
 * Lets the player spin a target object around its local Y axis by dragging, and eases it back
 * toward a rest angle after release. Pointer down records the start X and pauses the easing. Each
 * drag event lerps the rotation toward an angle scaled from the horizontal distance dragged since
 * the press, and pointer up resumes the easing in Update. The drag angle is absolute, measured
 * from the press point.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class ObjectTouchRotator :
        MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public Transform targetItem;
		public float rotationRate;

		private bool touchSupported = false;
        private float startX = 0.0f;
        private float delta = 0.0f;
        private bool isRotating = false;
		private float originRotAngle = 0.0f;
		private float screenWidth;

        void OnEnable() {
			// On touch platforms the press position comes from the event; on others it comes from
			// the mouse position.
			if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ) 
			{
				touchSupported = true;
			}

			// Starts with easing on, so the target moves toward originRotAngle as soon as the
			// component is enabled.
			isRotating = true;
			screenWidth = Screen.width;
        }  

		void Update()
		{
			if (targetItem == null)
			{
				return;
			}
			if (isRotating)
			{
				if (Mathf.Abs(targetItem.localRotation.y - originRotAngle) > 0.01f)
				{
					targetItem.localRotation = Quaternion.Lerp(targetItem.localRotation, Quaternion.Euler(0f, originRotAngle, 0f), Time.deltaTime* rotationRate);
				}
			}
		}

        public void OnDrag(PointerEventData data)
        {
			delta = startX - data.position.x;

			// Scaled so that a drag across the full screen width gives 300 degrees; for example,
			// on a 1080-pixel screen, moving 540 pixels left gives 150.
			delta = delta/screenWidth*300.0f;

			// A lerp factor of deltaTime times rotationRate covers only part of the gap at each
			// event, so the object trails the pointer.
			targetItem.localRotation = Quaternion.Lerp(targetItem.localRotation, Quaternion.Euler(0f, delta, 0f), Time.deltaTime* rotationRate);
        }

		private bool InRistrictedArea(Vector3 tapPos)
		{
			if (EventSystem.current.IsPointerOverGameObject()) // cursor is over any UI object
			{
				return(true);
			}
			return(false);
		}
        	
		public void OnPointerDown(PointerEventData data)
		{
			isRotating = false;

			if (touchSupported)
			{
				startX = data.position.x;
			}
			else
			{
				startX = Input.mousePosition.x;
			}
		}

		public void OnPointerUp(PointerEventData data)
		{
			isRotating = true;
		}		
    }
}
