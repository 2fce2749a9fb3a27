/*
 * Sets up each level when the scene starts. It works out how many crystals are needed and passes
 * that goal to the GameManager singleton, closes the portal, and then mirrors the manager's
 * portal-open flag onto the scene's PortalController until this object is destroyed.
 */
using UnityEngine;

public class CollectiblesManager : MonoBehaviour
{
    [Header("Links")]
    [SerializeField] private PortalController portal;
    [Header("Required crystals")]
    [SerializeField] private bool autoCountInScene = true;
    [SerializeField] private int requiredOverride = 0; // 0 = auto

    private void Start()
    {
        if (portal == null)
            portal = FindFirstObjectByType<PortalController>();

        int required = requiredOverride;
        if (autoCountInScene)
        {
            var all = FindObjectsByType<CrystalCollectible>(FindObjectsSortMode.None);
            // If the scene holds 3 crystals and the override is 5, the goal is 5; with an override
            // of 0 it is 3.
            required = (requiredOverride > 0) ? requiredOverride : all.Length;
        }

        if (GameManager.I != null)
            GameManager.I.StartLevel(required, refillLives: true);

        // The portal is closed directly because StartLevel raises its portal event before this
        // handler is subscribed.
        portal?.Close();

        if (GameManager.I != null)
            GameManager.I.OnPortalChanged += OnPortalChanged;
    }

    private void OnDestroy()
    {
        if (GameManager.I != null)
            GameManager.I.OnPortalChanged -= OnPortalChanged;
    }

    private void OnPortalChanged(bool open)
    {
        if (portal == null) return;
        if (open) portal.Open();
        else portal.Close();
    }
}
