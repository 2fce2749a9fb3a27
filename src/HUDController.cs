/*
 * Keeps the on-screen lives, crystal and portal displays in step with the GameManager singleton.
 * On enable and after every scene load, it restarts a coroutine that waits frame by frame until
 * the singleton exists. The coroutine then subscribes to the lives, crystal and portal events and
 * pulls the current values once. Disabling stops the coroutine and unsubscribes.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HUDController : MonoBehaviour
{
    [Header("Hearts (перетащи 5 объектов-сердец по порядку)")]
    [SerializeField] private GameObject[] hearts;

    [Header("Text")]
    [SerializeField] private TMP_Text crystalsText;
    [SerializeField] private TMP_Text portalText;

    [Header("Optional")]
    [SerializeField] private GameObject portalOpenIcon;

    [SerializeField] private string crystalsPrefix = "Collected: ";
    [SerializeField] private string portalPrefix = "Portal: ";

    private GameManager _gm;
    private Coroutine _bindRoutine;

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        StartBindRoutine();
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        StopBindRoutine();
        Unbind();
    }

    private void OnSceneLoaded(Scene s, LoadSceneMode m)
    {
        StartBindRoutine();
    }

    private void StartBindRoutine()
    {
        // Stops any earlier wait so that only one coroutine is binding at a time.
        StopBindRoutine();
        _bindRoutine = StartCoroutine(BindWhenReady());
    }

    private void StopBindRoutine()
    {
        if (_bindRoutine != null)
        {
            StopCoroutine(_bindRoutine);
            _bindRoutine = null;
        }
    }

    private IEnumerator BindWhenReady()
    {
        while (GameManager.I == null)
            yield return null;

        Bind(GameManager.I);
        RefreshAll();
    }

    private void Bind(GameManager gm)
    {
        // Rebinding to the same instance is skipped, so handlers are not added twice after each
        // scene load.
        if (_gm == gm) return;

        Unbind();

        _gm = gm;
        _gm.OnLivesChanged += UpdateLives;
        _gm.OnCrystalsChanged += UpdateCrystals;
        _gm.OnPortalChanged += UpdatePortal;
    }

    private void Unbind()
    {
        if (_gm == null) return;

        _gm.OnLivesChanged -= UpdateLives;
        _gm.OnCrystalsChanged -= UpdateCrystals;
        _gm.OnPortalChanged -= UpdatePortal;

        _gm = null;
    }

    private void RefreshAll()
    {
        if (_gm == null) return;
        UpdateLives(_gm.Lives);
        UpdateCrystals(_gm.Crystals);
        UpdatePortal(_gm.PortalOpen);
    }

    private void UpdateLives(int lives)
    {
        if (hearts == null) return;

        // With 5 hearts and 3 lives, hearts 0–2 show and 3–4 hide; any value above the array
        // length shows all of them.
        lives = Mathf.Clamp(lives, 0, hearts.Length);

        for (int i = 0; i < hearts.Length; i++)
        {
            if (hearts[i] != null)
                hearts[i].SetActive(i < lives);
        }
    }

    private void UpdateCrystals(int crystals)
    {
        if (crystalsText != null)
            crystalsText.text = $"{crystalsPrefix}{crystals}";
    }

    private void UpdatePortal(bool open)
    {
        if (portalOpenIcon != null)
            portalOpenIcon.SetActive(open);

        if (portalText != null)
            portalText.text = $"{portalPrefix}{(open ? "OPEN" : "CLOSED")}";
    }
}
