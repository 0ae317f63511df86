using UnityEngine;

/// <summary>
/// On a camera: drags it by the touch movement, times scale per axis (a 0 axis does not move).
/// UICameraDrag on the touched objects passes Press and Drag here. Releasing lets the
/// UICameraOnCenter in the scene centre the nearest item.
/// </summary>
public class UICameraDraggable : MonoBehaviour
{
    public Vector2 scale = new Vector2(0f, 0.75f);

    public void Press(bool isPressed)
    {
        if (!isPressed)
        {
            UICameraOnCenter onCenter = FindObjectOfType<UICameraOnCenter>();
            if (onCenter != null)
            {
                onCenter.Recenter();
            }
        }
    }

    public void Drag(Vector2 delta)
    {
        if (!enabled)
        {
            return;
        }

        // The camera moves against the finger, so the content follows it.
        transform.localPosition -= new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
    }
}
