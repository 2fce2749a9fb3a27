using System.Collections;
using UnityEngine;

/// <summary>
/// Death effect: blinks every renderer of the character, then leaves them hidden.
/// </summary>
public class BlinkAndDisappear2D : MonoBehaviour
{
    [Header("Blink")]
    [SerializeField] private float blinkDuration = 0.6f;
    [SerializeField] private float blinkInterval = 0.1f;

    public IEnumerator Play()
    {
        // Inactive children are included so nothing pops back into view later.
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        bool visible = true;

        for (float t = 0f; t < blinkDuration; t += blinkInterval)
        {
            visible = !visible;
            SetVisible(renderers, visible);
            yield return new WaitForSeconds(blinkInterval);
        }

        SetVisible(renderers, false);
    }

    private static void SetVisible(Renderer[] renderers, bool visible)
    {
        foreach (var r in renderers)
            if (r != null) r.enabled = visible;
    }
}
