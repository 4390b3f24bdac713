/*
 * Turns itself off whenever enabled, so its pass-through Blit image effect normally does not run.
 */
using UnityEngine;


public class AndroidShow : MonoBehaviour
{

    void OnEnable()
    {
        enabled = false;
    }
    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        Graphics.Blit(sourceTexture, destTexture);
    }
}
