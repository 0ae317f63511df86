using UnityEngine;

/// <summary>
/// Frame-rate counter of the editor menu (added to and removed from AppManager's object).
/// It keeps a smoothed frames-per-second value; headless nothing is drawn.
/// </summary>
public class FPSDisplay : MonoBehaviour
{
    float deltaTime;

    public float fps
    {
        get { return deltaTime > 0f ? 1f / deltaTime : 0f; }
    }

    void Update()
    {
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }
}
