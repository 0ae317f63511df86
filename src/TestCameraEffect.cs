/*
 * Full-screen image effect that blits the camera output through a material built from the assigned
 * shader, or one found by name, with on-screen buttons that switch the blend value between 0, -50
 * and 50.
 */
using UnityEngine;

public class TestCameraEffect : MonoBehaviour
{
    public float intensity;
    public Shader sahder;
    Material material;

    private void Awake()
    {
        if(sahder == null)
        {
            sahder = Shader.Find("Hidden/BWDiffuse");
        }

        if (sahder != null)
        {
            material = new Material(sahder);
            
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // With no material or an intensity of exactly zero the frame is copied unchanged.
        if (material == null || intensity == 0)
        {
            Graphics.Blit(source, destination);
            return;
        }

        material.SetFloat("_bwBlend", intensity);
        Graphics.Blit(source, destination, material);
    }

    private void OnGUI()
    {
        if (GUI.Button(new Rect(50f, 150f, 100f, 80f), "intensity 0"))
        {
            intensity = 0f;
        }

        if (GUI.Button(new Rect(50f, 300f, 100f, 80f), "intensity -50"))
        {
            intensity = -50f;
        }

        if (GUI.Button(new Rect(50f, 450f, 100f, 80f), "intensity 50"))
        {
            intensity = 50f;
        }
    }

}
