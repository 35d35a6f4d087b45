using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The third-person look touch area: drags on it move the "HorizontalLook" and "VerticalLook"
/// virtual axes. The axes hold an absolute value that each drag adds its pixels to (times the
/// sensitivity), because PlayerController turns by how much the value changed since the last
/// frame; so a release keeps the value instead of zeroing it.
/// </summary>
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
        m_HorizontalVirtualAxis = ReplaceAxis(horizontalAxisName);
        m_VerticalVirtualAxis = ReplaceAxis(verticalAxisName);

        // New axes start from the last value, so recreating them does not turn the player.
        UpdateVirtualAxes();
    }

    // Replaces an axis left by an earlier pad or joystick with the same name.
    static CrossPlatformInputManager.VirtualAxis ReplaceAxis(string axisName)
    {
        if (CrossPlatformInputManager.AxisExists(axisName))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(axisName);
        }
        CrossPlatformInputManager.VirtualAxis axis = new CrossPlatformInputManager.VirtualAxis(axisName);
        CrossPlatformInputManager.RegisterVirtualAxis(axis);
        return axis;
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
