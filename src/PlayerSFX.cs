using UnityEngine;

/// <summary>
/// Derives jump, landing and step sounds from changes in the controller's ground state.
/// </summary>
public class PlayerSFX : MonoBehaviour
{
    [Header("References")]
    public CharacterController2D controller;
    public Rigidbody2D rb;

    [Header("Audio Sources")]
    public AudioSource sfxSource;   // для одноразовых звуков (прыжки/мёртв/дамаг/дш)
    public AudioSource runSource;   // для бега (лучше отдельный AudioSource)

    [Header("Clips")]
    public AudioClip dashClip;      // рывок
    public AudioClip hitClip;       // удар по игроку

    public AudioClip jumpUpClip;
    public AudioClip jumpLandClip;
    public AudioClip runClip;

    [Header("Volumes")]
    [Range(0f, 1f)] public float dashVol = 0.25f;
    [Range(0f, 1f)] public float hitVol = 1f;
    [Range(0f, 1f)] public float jumpUpVol = 1f;
    [Range(0f, 1f)] public float landVol = 1f;
    [Range(0f, 1f)] public float runVol = 0.6f;

    [Header("Run Settings")]
    public float runMinSpeed = 0.5f;
    public float stepInterval = 0.28f;

    [Header("Anti spam")]
    public float jumpPressWindow = 0.12f;
    public float minAirTimeForLand = 0.08f;

    bool wasGrounded;
    float airStartTime;
    float nextStepTime;

    // пометка "нажал прыжок" из PlayerMovement
    float lastJumpPressTime = -999f;

    void Awake()
    {
        if (rb == null) rb = GetComponent<Rigidbody2D>();
    }

    public void NotifyJumpPressed()
    {
        lastJumpPressTime = Time.time;
    }

    void FixedUpdate()
    {
        // защита от null
        if (controller == null || rb == null)
            return;

        bool grounded = controller.IsGrounded;

        // === 1) Прыжок вверх — только когда ОТРЫВАЕМСЯ ===
        if (wasGrounded && !grounded)
        {
            airStartTime = Time.time;

            // проигрываем только если реально нажимали прыжок рядом
            if ((Time.time - lastJumpPressTime) <= jumpPressWindow)
                PlayOneShot(sfxSource, jumpUpClip, jumpUpVol);
        }

        // === 2) Приземление — только если был в воздухе ===
        if (!wasGrounded && grounded)
        {
            // Landings after less than minAirTimeForLand are silent, which hides brief
            // ground-check flicker.
            if (Time.time - airStartTime >= minAirTimeForLand)
                PlayOneShot(sfxSource, jumpLandClip, landVol);

            // чтобы шаг сразу не выстрелил на приземлении
            nextStepTime = Time.time + 0.05f;
        }

        // === 3) Бег — только на земле и с движением ===
        float speedAbs = Mathf.Abs(rb.linearVelocity.x);

        // While grounded and moving, a step sounds every stepInterval: with 0.28 s, about 3.6
        // steps per second.
        if (grounded && speedAbs > runMinSpeed && Time.time >= nextStepTime)
        {
            // лучше через runSource, чтобы шаги не перебивали прыжки
            PlayOneShot(runSource != null ? runSource : sfxSource, runClip, runVol);
            nextStepTime = Time.time + stepInterval;
        }

        // Stored last so the checks above compare against the previous physics step.
        wasGrounded = grounded;
    }

    void PlayOneShot(AudioSource src, AudioClip clip, float vol)
    {
        if (src == null || clip == null) return;
        src.PlayOneShot(clip, vol);
    }

    // ====== твои методы, которые вызывает CharacterController2D ======

    public void PlayDash()
    {
        PlayOneShot(sfxSource, dashClip, dashVol);
    }

    public void PlayHit()
    {
        PlayOneShot(sfxSource, hitClip, hitVol);
    }
}
