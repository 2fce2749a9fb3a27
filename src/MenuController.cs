using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Menu buttons: PLAY on the main menu, Restart on Game Over.
/// </summary>
public class MenuController : MonoBehaviour
{
    [Header("Levels")]
    [SerializeField] private int firstLevelBuildIndex = 1;

    public void Play()
    {
        // A portal leaves the next level pending; without one the run starts at the first level.
        int level = firstLevelBuildIndex;
        if (GameManager.I != null && GameManager.I.TryConsumePendingNextLevel(out int pending))
            level = pending;

        SceneManager.LoadScene(level);
    }

    public void Restart()
    {
        // The controller's record is the fallback for when GameManager has stored no level yet.
        int level = CharacterController2D.GetLastGameplaySceneFromPrefs();
        if (GameManager.I != null)
        {
            GameManager.I.ResetRunNow();
            level = GameManager.I.GetLastGameplayBuildIndex(level);
        }

        SceneManager.LoadScene(level);
    }
}
