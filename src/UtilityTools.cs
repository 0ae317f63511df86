using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Small helpers for transforms, scroll views and camera captures.
/// </summary>
public static class UtilityTools
{
    /// <summary>
    /// Destroys every child of parent. Each child is detached first, so the parent is empty at once
    /// even though Destroy takes effect at the end of the frame.
    /// </summary>
    public static void DestroyChild(Transform parent)
    {
        if (parent == null)
        {
            return;
        }

        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            child.SetParent(null);
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Moves the scroll view at once so that target sits at the centre of its panel. A spring still
    /// running from an earlier call is stopped first.
    /// </summary>
    public static void ScrollOnCenter(UIScrollView scrollView, Transform target)
    {
        SpringPanel spring = scrollView.panel.GetComponent<SpringPanel>();
        if (spring != null)
        {
            spring.enabled = false;
        }
        scrollView.MoveRelative(-GetCenterOffset(scrollView, target));
    }

    /// <summary>
    /// Springs the scroll view so that target comes to the centre of its panel.
    /// </summary>
    public static void ScrollOnCenterSpring(UIScrollView scrollView, Transform target)
    {
        Transform panelTrans = scrollView.panel.cachedTransform;
        SpringPanel.Begin(scrollView.panel.cachedGameObject, panelTrans.localPosition - GetCenterOffset(scrollView, target), 8f);
    }

    /// <summary>
    /// Offset from the panel centre to target in the panel's local space, only along the axis the
    /// scroll view moves on.
    /// </summary>
    private static Vector3 GetCenterOffset(UIScrollView scrollView, Transform target)
    {
        Vector3[] corners = scrollView.panel.worldCorners;
        Vector3 panelCenter = (corners[0] + corners[2]) * 0.5f;
        Transform panelTrans = scrollView.panel.cachedTransform;
        Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(panelCenter);

        if (scrollView.movement == UIScrollView.Movement.Horizontal)
        {
            offset.y = 0f;
        }
        else if (scrollView.movement == UIScrollView.Movement.Vertical)
        {
            offset.x = 0f;
        }
        offset.z = 0f;
        return offset;
    }

    /// <summary>
    /// Coroutine: at the end of the frame renders camera into a width x height texture and passes
    /// it to onComplete. The caller owns the texture and destroys it.
    /// </summary>
    public static IEnumerator ScreenCaptureCamera(Camera camera, int width, int height, Action<Texture2D> onComplete)
    {
        yield return new WaitForEndOfFrame();

        RenderTexture rt = new RenderTexture(width, height, 24);
        Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);

        camera.targetTexture = rt;
        camera.Render();

        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenShot.Apply();

        RenderTexture.active = null;
        camera.targetTexture = null;
        UnityEngine.Object.Destroy(rt);

        if (onComplete != null)
        {
            onComplete(screenShot);
        }
    }
}
