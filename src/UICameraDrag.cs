using UnityEngine;

/// <summary>
/// On a touchable object: passes its press and drag to the camera's UICameraDraggable, so
/// dragging over the object moves the camera.
/// </summary>
public class UICameraDrag : MonoBehaviour
{
    public UICameraDraggable cameraDraggable;

    void OnPress(bool isPressed)
    {
        if (enabled && cameraDraggable != null)
        {
            cameraDraggable.Press(isPressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && cameraDraggable != null)
        {
            cameraDraggable.Drag(delta);
        }
    }
}
