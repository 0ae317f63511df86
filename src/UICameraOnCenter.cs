using System;
using UnityEngine;

/// <summary>
/// On a grid watched by a dragged camera: after a drag it moves the camera so the nearest active
/// child sits at the camera's pivot plus margin, then reports that child through onCenterFinish.
/// Disabled, it does nothing.
/// </summary>
public class UICameraOnCenter : MonoBehaviour
{
    public Vector3 margin;

    public Action<GameObject> onCenterFinish;

    UICameraDraggable draggable;

    /// <summary>
    /// The world position of the dragged camera (this object's own position when there is none).
    /// </summary>
    public Vector3 GetCameraPivot()
    {
        if (draggable == null)
        {
            draggable = FindObjectOfType<UICameraDraggable>();
        }
        return draggable != null ? draggable.transform.position : transform.position;
    }

    public void Recenter()
    {
        if (!enabled)
        {
            return;
        }

        Vector3 target = GetCameraPivot() + margin;
        Transform nearest = null;
        float nearestDistance = float.MaxValue;
        Transform trans = transform;

        for (int i = 0; i < trans.childCount; i++)
        {
            Transform child = trans.GetChild(i);
            float distance = Vector3.Distance(child.position, target);
            if (child.gameObject.activeSelf && distance < nearestDistance)
            {
                nearest = child;
                nearestDistance = distance;
            }
        }

        if (nearest == null)
        {
            return;
        }

        if (draggable != null)
        {
            draggable.transform.position += nearest.position - target;
        }

        if (onCenterFinish != null)
        {
            onCenterFinish(nearest.gameObject);
        }
    }
}
