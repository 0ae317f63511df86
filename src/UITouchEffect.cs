using UnityEngine;

/// <summary>
/// The touch feedback of the main scene (MainScene adds it). The effect is art only; headless
/// there is nothing to show.
/// </summary>
public class UITouchEffect : MonoBehaviour
{
}
