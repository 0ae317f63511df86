using UnityEngine;

/// <summary>
/// Scale for the particles of its object, set to follow a scaled parent (FlyingWelcomeCard).
/// Particles are not drawn headless, so only the value is kept.
/// </summary>
public class ParticleScaler : MonoBehaviour
{
    public float particleScale = 1f;
}
