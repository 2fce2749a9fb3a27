/*
 * A one-time pickup. The first Player-tagged collider to enter the trigger disables it, plays the
 * pickup sound on a separate AudioSource, adds this crystal's amount to the GameManager count and
 * destroys the crystal object.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class CrystalCollectible : MonoBehaviour
{
    [Header("Collect")]
    [SerializeField] private int amount = 1;

    [Header("SFX")]
    [SerializeField] private AudioClip pickupSfx;
    [Range(0f, 1f)] [SerializeField] private float pickupVolume = 1f;
    [Tooltip("Если не задано — попробует взять AudioSource у Player.")]
    [SerializeField] private AudioSource sfxSource;

    private Collider2D _col;
    private bool _picked;

    private void Awake()
    {
        _col = GetComponent<Collider2D>();
        _col.isTrigger = true;

        if (sfxSource == null)
        {
            // Falls back to the AudioSource on the Player-tagged object; if neither exists,
            // pickups are silent.
            var player = GameObject.FindGameObjectWithTag("Player");
            if (player != null) sfxSource = player.GetComponent<AudioSource>();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Once _picked is set, any later trigger call returns here, so the amount is added only
        // once.
        if (_picked) return;
        if (!other.CompareTag("Player")) return;

        _picked = true;
        _col.enabled = false;

        // ЗВУК (играем на источнике игрока, чтобы не обрезался Destroy кристалла)
        if (pickupSfx != null && sfxSource != null)
            sfxSource.PlayOneShot(pickupSfx, pickupVolume);

        if (GameManager.I != null) GameManager.I.AddCrystals(amount);

        Destroy(gameObject);
    }
}
