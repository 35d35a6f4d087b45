using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

//Attached to Tutorial.Joystick
//Main joystick facility - process moving of Joystick Border/Joystick central inside of it and API for CameraFollow
public class JoystickAdvanced : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public string horizontalAxisName = "h"; //Horizontal Axis for movement
    public string verticalAxisName = "v";   //Vertical Axis for movement
    public float Xsensitivity = 1f;
    public float Ysensitivity = 1f;
    public bool moveCamera;
    public RectTransform joystickImageTransform;    //central part RectTransform
    public RectTransform joystickBorderTransform;   //border RectTransform
    public RectTransform staticJoystickPositionTr;  //used for anchored joystick
    public Canvas canvas;   //canvas requires to determine Screen.WidthHeight scaleFactor
    Vector2 pointerDelta; //little money-save for few frames
    bool touchSupported;
    /// <summary>
    /// Static, so every joystick instance shares one flag.
    /// </summary>
    public static bool touched; //used on dragging to fix down to up error if you touch on Joystick Border while Joystick is running
                                //used by other joneys for separate UI
    UnityEngine.UI.Image joystickImage; //used to on/off image of joystick in static mode;
    GameObject joystickBorderGo;
    Vector2 joyPosV2, direction;
    Vector3 m_JoytickOutput;
    CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis; // Reference to the joystick in the cross platform input
    CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis; // Reference to the joystick in the cross platform input
                                                                 // Joystick parameters here for caching purpose:
    Vector2 m_PreviousTouchPos, // The position of the finger on the touchpad when the joystick was last updated
            m_Center;
    Image m_Image;
    Vector2 m_PreviousMouse;
    Vector2 prevAxisValue;

    private float joystickMoveRadius, staticJoystickStartRadius, touchPadHeight; //computeted joystick radius for corrected % delta
    private bool staticJoystick, correctJoystickStart; //used for static Joystick and also those two vars fix error which appears if you press on touchpad on second finger and move it outside of joystick border while first joystick-finger is still active
    private CameraFollow cameraFollow; //camera that follows tank with a given offset, but can apply joysticka axises value to look around (+ limits)
    void Start()
    {
        // Only Android and iPhone builds use the touch position; other platforms read the mouse
        // position.
        if (Application.platform == RuntimePlatform.Android ||
           Application.platform == RuntimePlatform.IPhonePlayer)
        { // set joystick workable for touchpadeds
            touchSupported = true;
        }

        joystickImage = joystickImageTransform.GetComponent<UnityEngine.UI.Image>();
        joystickBorderGo = joystickBorderTransform.gameObject;

        if (moveCamera)
        {
            Camera cam = ObjectFinder.GetCamera();
            if (cam != null)
                cameraFollow = cam.GetComponent<CameraFollow>();
            // Turns camera control off so the handlers never use a missing CameraFollow.
            if (cameraFollow == null)
                moveCamera = false;
        }
    }

    //joystick initial positioning
    public IEnumerator GetRectWifth()
    {
        // Waits for layout so the RectTransform widths are final before the radii are computed.
        yield return new WaitForEndOfFrame();

        // Screen-pixel travel of the knob; a 200 px border, an 80 px knob and scale factor 1 give
        // 60.
        joystickMoveRadius = (joystickBorderTransform.rect.width - joystickImageTransform.rect.width) * canvas.scaleFactor / 2; //border radius
        // A touch counts as starting the static joystick within 15% beyond the border radius; a
        // 200 px border at scale 1 gives 115.
        staticJoystickStartRadius = 1.15f * joystickBorderTransform.rect.width * canvas.scaleFactor / 2;
        SetStaticJoystick(!SettingsManager.enableDynJoystick);
    }

    void OnEnable() // initial positioning for static joystick
    {
        // Re-registering replaces axes left by an earlier instance with the same names, so Update
        // reaches the current ones.
        CreateVirtualAxes();
        if (cameraFollow != null)
            cameraFollow.joystickPosition = Vector3.zero;
        StartCoroutine(GetRectWifth());
    }

    //is used by SettingsManager when enableDynJoystick parameter is learned/changed
    public void SetStaticJoystick(bool _static)
    {
        staticJoystick = _static;

        if (joystickImage == null)
            joystickImage = joystickImageTransform.GetComponent<UnityEngine.UI.Image>();

        if (joystickBorderGo == null)
            joystickBorderGo = joystickBorderTransform.gameObject;

        if (staticJoystick)
        {
            joystickBorderGo.SetActive(true); //if static - enables Static joystick central part and border, deactivates initial border and image
            joystickImage.enabled = true;
            joystickImageTransform.position = staticJoystickPositionTr.position;
            joystickBorderTransform.position = staticJoystickPositionTr.position;
        }
        else
        {
            joystickBorderGo.SetActive(false);
            joystickImage.enabled = false;  //else - disabled image(bitmaped central if) and border 
        }
    }

    public void CreateVirtualAxes()
    {
        // create new axes based on axes names
        if (CrossPlatformInputManager.AxisExists(horizontalAxisName))  //checks if such axis already exists - if yes
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName); //unregisters it
        }
        m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName); //and creates new
        CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis); //registers to Input class dictionary 

        if (CrossPlatformInputManager.AxisExists(verticalAxisName))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
        }
        m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
    }

    //pointer down overrides, same details for OnDrag
    public void OnPointerDown(PointerEventData data) //working with variables and vectors as usual in easiest way ^^ ok 
    {
        touched = true;
        if (staticJoystick)
        {
            m_Center = staticJoystickPositionTr.position; //m_Center - TouchPad Center
            pointerDelta = new Vector2(data.position.x - m_Center.x, data.position.y - m_Center.y); //just like in unity standard asset touchParts, pointerDelta type is Vector2

            //if pointer delta (a delta between central part of joystick and sent result of data.position is small) - process joystick, else idle
            if (pointerDelta.magnitude < staticJoystickStartRadius) //this is to prevent wrong localization and full range of motion when we start to set joystick from wrong touchpad
            {
                correctJoystickStart = true; //setup joy flag for correct start
                //if central part is out of border - sets it within corresponding border
                //also if central part is out of sensible joystickMoveCoeff - fixes it to line
                if (pointerDelta.magnitude > joystickMoveRadius)
                {
                    pointerDelta = pointerDelta.normalized * joystickMoveRadius;
                }

                joyPosV2 = m_Center + pointerDelta; //joyPosV2 - new Vector2 to position central joystick part
                joystickImageTransform.position = new Vector3(joyPosV2.x, joyPosV2.y, 0); //applies the changes
                // Equals pointerDelta / joystickMoveRadius, a vector of length at most 1; a 30 px
                // drag with a 60 px radius gives 0.5.
                direction = pointerDelta.normalized * pointerDelta.magnitude / joystickMoveRadius; //direction vector that is transformed from DB to Axis data
                UpdateVirtualAxes(direction); //updates Axis data
                if (moveCamera)
                    cameraFollow.joystickPosition = new Vector3(direction.x, 0, direction.y); //updates camera position 

            }
            else
            {
                correctJoystickStart = false;
            }

        }
        else
        {
            if (touchSupported)  //fetches data - if touch supported - takes exact position of our click
            {
                // In dynamic mode the touch point becomes the centre, so the first axis output
                // comes only from OnDrag.
                m_Center = data.position;
            }
            else
            {
                m_Center = Input.mousePosition; // mousepos is without z, fetches inside the screen click
            }

            joystickImage.enabled = true; //enable the central part image
            joystickBorderGo.SetActive(true); //enable the border
            joystickImageTransform.position = m_Center; //positions it to click position
            joystickBorderTransform.position = m_Center;
        }
    }

    public void OnDrag(PointerEventData data)
    {
        // A static drag that did not start inside the start radius leaves the axes as they are.
        if (staticJoystick && !correctJoystickStart) //stops processing if wrong starting position
            return;
        pointerDelta = new Vector2(data.position.x - m_Center.x, data.position.y - m_Center.y); //same as OnclickDown
        if (pointerDelta.magnitude > joystickMoveRadius) //clamps all motion of joystick central motion with border
        {
            pointerDelta = pointerDelta.normalized * joystickMoveRadius;
        }
        joyPosV2 = m_Center + pointerDelta; //same
        joystickImageTransform.position = new Vector3(joyPosV2.x, joyPosV2.y, 0);
        direction = pointerDelta.normalized * pointerDelta.magnitude / joystickMoveRadius; //direction is a normalized like variable that can be transform to usual-accepted -1 to 1 range
        UpdateVirtualAxes(direction);
        if (moveCamera)
            cameraFollow.joystickPosition = new Vector3(direction.x, 0, direction.y);
    }



    void UpdateVirtualAxes(Vector2 newValue)
    {
        m_HorizontalVirtualAxis.Update(newValue.x);
        m_VerticalVirtualAxis.Update(newValue.y); //updates given axis by new value
    }

    public void OnPointerUp(PointerEventData data)
    {
        // Zeroes both axes so the tank stops moving on release.
        m_HorizontalVirtualAxis.Update(0f);
        m_VerticalVirtualAxis.Update(0f); //resets Virtual Axis DB to zero on click up
        touched = false;
        correctJoystickStart = false;
        if (!staticJoystick)
        {
            joystickImage.enabled = false; //while static joystick false - disable central part image
            joystickBorderGo.SetActive(false); //and disable border
        }
        else
        {
            joystickImageTransform.position = staticJoystickPositionTr.position; //else - position back central part to center of static joystick
        }
        if (moveCamera)
            cameraFollow.joystickPosition = Vector3.zero;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        // No pointer-up comes to a disabled joystick, so its axes and touch end here.
        m_HorizontalVirtualAxis.Update(0f);
        m_VerticalVirtualAxis.Update(0f);
        touched = false;
        correctJoystickStart = false;
    }
}
