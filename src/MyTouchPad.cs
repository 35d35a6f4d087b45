// The game's own third-person look touch area, missing from the first commit.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

// Drags on this area move the "HorizontalLook" and "VerticalLook" virtual axes. The axes hold an
// absolute value that each drag adds its pixels to (times the sensitivity), because
// PlayerController turns by how much the value changed since the last frame; so a release keeps
// the value instead of zeroing it.
public class MyTouchPad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public string horizontalAxisName = "HorizontalLook";
    public string verticalAxisName = "VerticalLook";
    public float Xsensitivity = 1f;
    public float Ysensitivity = 1f;

    CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;
    CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis;
    Vector2 m_PreviousTouchPos;
    Vector2 axisValue;
    bool touched;

    public void CreateVirtualAxes()
    {
        // Replaces axes left by an earlier pad or joystick with the same names.
        if (CrossPlatformInputManager.AxisExists(horizontalAxisName))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        }
        m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);

        if (CrossPlatformInputManager.AxisExists(verticalAxisName))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
        }
        m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);

        // New axes start from the last value, so recreating them does not turn the player.
        UpdateVirtualAxes();
    }

    public void OnPointerDown(PointerEventData data)
    {
        touched = true;
        m_PreviousTouchPos = data.position;
    }

    public void OnDrag(PointerEventData data)
    {
        if (!touched)
            return;
        Vector2 delta = data.position - m_PreviousTouchPos;
        m_PreviousTouchPos = data.position;
        axisValue.x += delta.x * Xsensitivity;
        axisValue.y += delta.y * Ysensitivity;
        UpdateVirtualAxes();
    }

    public void OnPointerUp(PointerEventData data)
    {
        touched = false;
    }

    void UpdateVirtualAxes()
    {
        if (m_HorizontalVirtualAxis == null)
            return;
        m_HorizontalVirtualAxis.Update(axisValue.x);
        m_VerticalVirtualAxis.Update(axisValue.y);
    }

    void OnDisable()
    {
        touched = false;
    }
}
