/*
 * Escape toggles pause by setting Time.timeScale to 0 or 1 and showing the overlay, and the state
 * is exposed through a static flag.
 */
using UnityEngine;

public class PauseMenuManager : MonoBehaviour
{
    [SerializeField] private GameObject pauseOverlay;

    public static bool IsPaused { get; private set; }

    private void Awake()
    {
        if (pauseOverlay != null) pauseOverlay.SetActive(false);
        // Resuming here resets the static flag and timeScale, both of which persist across scene
        // loads.
        Resume();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (IsPaused) Resume();
            else Pause();
        }
    }

    public void Pause()
    {
        IsPaused = true;
        Time.timeScale = 0f;
        if (pauseOverlay != null) pauseOverlay.SetActive(true);
    }

    public void Resume()
    {
        IsPaused = false;
        Time.timeScale = 1f;
        if (pauseOverlay != null) pauseOverlay.SetActive(false);
    }
}
