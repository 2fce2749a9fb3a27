/*
 * A trigger that, when open, sends the player out of the level by recording the next level's build
 * index on the GameManager and loading the main menu scene. Open and Close set the flag and mirror
 * it into an optional Animator bool.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Collider2D))]
public class PortalController : MonoBehaviour
{
    [Header("State")]
    [SerializeField] private bool isOpen;

    [Header("Scene transition")]
    [SerializeField] private int mainMenuBuildIndex = 0;
    [SerializeField] private int nextLevelBuildIndex = 2;

    [Header("Optional visuals")]
    [SerializeField] private Animator animator;
    [SerializeField] private string openBoolName = "IsOpen";

    private Collider2D _col;

    private void Awake()
    {
        _col = GetComponent<Collider2D>();
        _col.isTrigger = true;

        if (animator == null) animator = GetComponent<Animator>();

        ApplyState();
    }

    public void Open()
    {
        isOpen = true;
        ApplyState();
    }

    public void Close()
    {
        isOpen = false;
        ApplyState();
    }

    private void ApplyState()
    {
        if (animator != null)
            animator.SetBool(openBoolName, isOpen);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) return;

        Debug.Log($"[Portal] Trigger enter by: {other.name} tag={other.tag} isOpen={isOpen}");

        // A closed portal still logs the contact but does nothing else.
        if (!isOpen) return;

        // Resets timeScale to 1 so that the loaded scene does not start frozen if the game was
        // paused.
        Time.timeScale = 1f;

        // Запоминаем, куда идти дальше (на следующей сцене MainMenu пользователь нажмёт PLAY)
        if (GameManager.I != null)
            GameManager.I.SetPendingNextLevel(nextLevelBuildIndex);

        // Загружаем MainMenu
        SceneManager.LoadScene(mainMenuBuildIndex);
    }
}
