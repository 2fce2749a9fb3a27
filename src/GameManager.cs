/*
 * A persistent singleton that holds run state: lives, crystal count and goal, the portal-open flag
 * and a pending next-level index. It survives scene loads and records the last gameplay scene's
 * build index in PlayerPrefs. After every load it re-broadcasts all state through its events so
 * that newly loaded listeners catch up. Level scripts call StartLevel, AddCrystals and the lives
 * methods. Reaching the goal opens the portal, and SetPortalOpen raises its event only when the
 * flag actually changes.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    [Header("Build Indexes")]
    [SerializeField] private int mainMenuBuildIndex = 0;
    [SerializeField] private int gameOverBuildIndex = 4;
    [SerializeField] private int youWonBuildIndex = 3;

    private const string PREF_LAST_GAMEPLAY = "LastGameplayBuildIndex";

    public static GameManager I { get; private set; }

    [Header("Lives")]
    [SerializeField] private int maxLives = 5;
    public int MaxLives => maxLives;
    public int Lives { get; private set; }

    [field: Header("Crystals")]
    public int Crystals { get; private set; }
    public int CrystalsGoal { get; private set; }

    [field: Header("Portal")]
    public bool PortalOpen { get; private set; }

    public event Action<int> OnLivesChanged;
    public event Action<int> OnCrystalsChanged;
    public event Action<bool> OnPortalChanged;
    public event Action<int> OnCrystalsGoalChanged;

    private void Awake()
    {
        // A second copy, such as one placed in a scene loaded later, destroys itself so that the
        // first instance and its state are kept.
        if (I != null && I != this)
        {
            Destroy(gameObject);
            return;
        }

        I = this;
        DontDestroyOnLoad(gameObject);

        // Lives is 0 on a fresh instance, so this fills it to maxLives.
        if (Lives <= 0) Lives = maxLives;

        // Стартовое оповещение (если HUD уже на сцене)
        BroadcastAll();
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Если зашли в уровень — запоминаем его (чтобы Restart работал из Game Over)
        int idx = scene.buildIndex;

        // Only build indexes other than the menu, game-over and win scenes count as gameplay;
        // Unity reports -1 for scenes not in build settings.
        if (idx >= 0 && idx != mainMenuBuildIndex && idx != gameOverBuildIndex && idx != youWonBuildIndex)
        {
            PlayerPrefs.SetInt(PREF_LAST_GAMEPLAY, idx);
            PlayerPrefs.Save();
        }

        BroadcastAll();
    }

    private void BroadcastAll()
    {
        OnLivesChanged?.Invoke(Lives);
        OnCrystalsGoalChanged?.Invoke(CrystalsGoal);
        OnCrystalsChanged?.Invoke(Crystals);
        OnPortalChanged?.Invoke(PortalOpen);
    }

    public void ResetRunNow()
    {
        Lives = maxLives;
        Crystals = 0;
        CrystalsGoal = 0;
        SetPortalOpen(false);
        _pendingNextLevelBuildIndex = -1;
        BroadcastAll();
    }

    public void StartLevel(int crystalsGoal, bool refillLives = true)
    {
        if (refillLives) Lives = maxLives;

        Crystals = 0;
        // Negative goals clamp to 0, and with a goal of 0 AddCrystals never opens the portal.
        CrystalsGoal = Mathf.Max(0, crystalsGoal);

        // ЯВНО оповещаем, чтобы HUD точно отобразил на Level 1
        OnLivesChanged?.Invoke(Lives);
        OnCrystalsGoalChanged?.Invoke(CrystalsGoal);
        OnCrystalsChanged?.Invoke(Crystals);

        // The portal closes last, and its event fires only if the portal was open.
        SetPortalOpen(false);
    }

    public void LoseLife(int amount)
    {
        if (amount <= 0) return;
        Lives = Mathf.Max(0, Lives - amount);
        OnLivesChanged?.Invoke(Lives);
    }

    public void AddLife(int amount)
    {
        if (amount <= 0) return;
        Lives = Mathf.Min(maxLives, Lives + amount);
        OnLivesChanged?.Invoke(Lives);
    }

    public void AddCrystals(int amount)
    {
        if (amount <= 0) return;
        Crystals += amount;
        OnCrystalsChanged?.Invoke(Crystals);

        // With a goal of 3 and 2 crystals, AddCrystals(1) makes 3 and opens the portal; further
        // crystals keep it open without raising another event.
        if (CrystalsGoal > 0 && Crystals >= CrystalsGoal)
            SetPortalOpen(true);
    }

    public void SetCrystalsGoal(int goal)
    {
        CrystalsGoal = Mathf.Max(0, goal);
        OnCrystalsGoalChanged?.Invoke(CrystalsGoal);
        SetPortalOpen(false);
        Crystals = 0;
        OnCrystalsChanged?.Invoke(Crystals);
    }

    public void SetPortalOpen(bool open)
    {
        if (PortalOpen == open) return;
        PortalOpen = open;
        OnPortalChanged?.Invoke(PortalOpen);
    }

    // --- Навигация ---
    private int _pendingNextLevelBuildIndex = -1;

    public void SetPendingNextLevel(int buildIndex) => _pendingNextLevelBuildIndex = buildIndex;

    /// <summary>
    /// Returns the stored index once and resets it to -1, so a second call returns false until
    /// SetPendingNextLevel is called again.
    /// </summary>
    public bool TryConsumePendingNextLevel(out int buildIndex)
    {
        if (_pendingNextLevelBuildIndex < 0)
        {
            buildIndex = -1;
            return false;
        }

        buildIndex = _pendingNextLevelBuildIndex;
        _pendingNextLevelBuildIndex = -1;
        return true;
    }

    public int GetLastGameplayBuildIndex(int fallbackBuildIndex)
    {
        // Returns the fallback while no gameplay scene has been recorded in PlayerPrefs.
        return PlayerPrefs.GetInt(PREF_LAST_GAMEPLAY, fallbackBuildIndex);
    }
}
