/*
 * Moves a 2D physics character: each FixedUpdate refreshes ground and wall-slide state and caps
 * fall speed, while Move, fed input every physics step, eases horizontal velocity, starts timed
 * dashes and spends jumps. ApplyDamage and KillInstant take hearts from GameManager.I when it
 * exists or from localLives otherwise, and Die loads the GameOver scene by build index. Awake
 * records the active scene's build index in PlayerPrefs, which GetLastGameplaySceneFromPrefs reads
 * back.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Awake and the ground cast use both components without null checks, so Unity is required to add
/// them along with this script.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class CharacterController2D : MonoBehaviour
{
    private const string PREF_LAST_GAMEPLAY_SCENE = "LastGameplaySceneBuildIndex";

    [Header("Scene Tracking")]
    [Tooltip("Если true — этот уровень будет записываться как 'последний игровой' для Restart.")]
    public bool recordThisSceneAsGameplay = true;

    [Header("Movement")]
    public float movementSmoothing = 0.05f;
    public bool airControl = true;
    public float limitFallSpeed = 15f;
    public float wallCheckRadius = 0.15f;

    [Header("Ground Check (stable)")]
    public float groundCastDistance = 0.04f;
    /// <summary>
    /// A hit counts as ground only when its normal's y is at least this; 0.9 accepts slopes up to
    /// about 26 degrees and rejects walls.
    /// </summary>
    [Range(0f, 1f)] public float groundNormalMinY = 0.9f;
    [Range(0.1f, 1f)] public float groundBoxWidthFactor = 0.6f;
    public float groundBoxHeight = 0.08f;
    /// <summary>
    /// With the defaults the box spans 0.01 to 0.09 above the collider's bottom and is swept 0.04
    /// down, so it probes to 0.03 below the feet.
    /// </summary>
    public float groundBoxLift = 0.05f;

    [Header("Ground / Wall Layers")]
    public LayerMask whatIsGround;
    public Transform wallCheck;

    [Header("Jump")]
    public float jumpForce = 1000f;
    public int maxJumps = 2;

    [Header("Dash")]
    public float dashForce = 25f;
    public float dashDuration = 0.12f;

    public float invincibleTime = 0.6f;
    [Header("Damage / Invincible")]
    public bool invincible = false;
    [Tooltip("Если хочешь вообще без отталкивания — поставь 0.")]
    public float knockbackForce = 0f;

    [Header("Hearts")]
    [Tooltip("Сколько сердец снимать за один удар (обычно 1).")]
    public int heartsPerHit = 1;

    [Header("Fallback Lives (если GameManager отсутствует)")]
    public int localLives = 3;

    [Header("Flip")]
    public Transform graphicsToFlip;

    [Header("Death -> GameOver")]
    [Tooltip("Индекс сцены GameOver из File -> Build Profiles.")]
    public int gameOverSceneBuildIndex = 4;

    [Header("Events")]
    public UnityEvent OnFallEvent;
    public UnityEvent OnLandEvent;

    private Rigidbody2D _rb;
    private Collider2D _col;
    private PlayerSFX _sfx;

    private bool _facingRight = true;
    private Vector3 _velocityRef;

    public bool IsGrounded { get; private set; }
    private bool _wasGrounded;

    public bool IsDashing { get; private set; }
    private int _jumpsUsed;
    private Coroutine _dashRoutine;

    public bool IsWallSliding { get; private set; }

    public bool FacingRight { get { return _facingRight; } }

    private bool _isDead;
    private bool _warnedNoGM;

    public static void SaveLastGameplaySceneToPrefs(int buildIndex)
    {
        PlayerPrefs.SetInt(PREF_LAST_GAMEPLAY_SCENE, buildIndex);
        PlayerPrefs.Save();
    }

    public static int GetLastGameplaySceneFromPrefs()
    {
        // default = 1 если НИКОГДА не записывали
        return PlayerPrefs.GetInt(PREF_LAST_GAMEPLAY_SCENE, 1);
    }

    void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _col = GetComponent<Collider2D>();
        _sfx = GetComponent<PlayerSFX>(); // если нет звуков — будет null (и игра будет работать, просто без SFX)

        if (OnFallEvent == null) OnFallEvent = new UnityEvent();
        if (OnLandEvent == null) OnLandEvent = new UnityEvent();

        // Каждый раз, когда загружается любая сцена с этим скриптом,
        // мы записываем её как "последний игровой уровень",
        // но НЕ перезаписываем, если это GameOver.
        if (recordThisSceneAsGameplay)
        {
            // Skipping the GameOver index keeps the stored value on the level the player died in,
            // even if a GameOver scene also holds this component.
            int idx = SceneManager.GetActiveScene().buildIndex;
            if (idx != gameOverSceneBuildIndex)
                SaveLastGameplaySceneToPrefs(idx);
        }
    }

    void FixedUpdate()
    {
        if (_isDead) return;

        // Ground is refreshed first because the wall-slide test reads IsGrounded.
        UpdateGrounded();
        UpdateWallSliding();
        ClampFallSpeed();
    }

    public void Move(float moveX, bool jumpPressed, bool dashPressed)
    {
        if (_isDead) return;

        // DashRoutine runs synchronously up to its first yield, so IsDashing is already true when
        // the steering check below runs on this same call.
        if (dashPressed && !IsDashing)
            StartDash();

        if (!IsDashing)
        {
            if (IsGrounded || airControl)
            {
                Vector3 currentVelocity = new Vector3(_rb.linearVelocity.x, _rb.linearVelocity.y, 0);
                // The target keeps the current y, so only x is eased; with 0.05 smoothing x
                // reaches moveX in roughly 0.05 seconds.
                Vector3 targetVelocity = new Vector3(moveX, _rb.linearVelocity.y, 0);

                Vector3 smoothed = Vector3.SmoothDamp(
                    currentVelocity,
                    targetVelocity,
                    ref _velocityRef,
                    movementSmoothing
                );

                _rb.linearVelocity = new Vector2(smoothed.x, smoothed.y);

                if (moveX > 0.01f && !_facingRight) Flip();
                else if (moveX < -0.01f && _facingRight) Flip();
            }
        }

        if (jumpPressed)
        {
            // With maxJumps 2, a ground jump resets the count and then makes it 1, one air jump
            // makes it 2, and further presses fail until landing.
            if (IsGrounded || _jumpsUsed < maxJumps)
            {
                if (IsGrounded) _jumpsUsed = 0;
                _jumpsUsed++;

                // Clearing vertical speed first makes every jump the same height, whether the
                // character was rising or falling.
                _rb.linearVelocity = new Vector2(_rb.linearVelocity.x, 0f);
                _rb.AddForce(Vector2.up * jumpForce);
            }
        }
    }

    private void UpdateGrounded()
    {
        _wasGrounded = IsGrounded;
        IsGrounded = CheckGroundedStable();

        if (!_wasGrounded && IsGrounded)
        {
            // Landing restores all jumps; OnLandEvent and OnFallEvent fire only on the step where
            // the grounded state flips.
            _jumpsUsed = 0;
            OnLandEvent.Invoke();
        }
        else if (_wasGrounded && !IsGrounded)
        {
            OnFallEvent.Invoke();
        }
    }

    private bool CheckGroundedStable()
    {
        Bounds b = _col.bounds;

        float boxWidth = b.size.x * groundBoxWidthFactor;
        Vector2 boxSize = new Vector2(boxWidth, groundBoxHeight);

        Vector2 origin = new Vector2(b.center.x, b.min.y + groundBoxLift);

        RaycastHit2D hit = Physics2D.BoxCast(
            origin,
            boxSize,
            0f,
            Vector2.down,
            groundCastDistance,
            whatIsGround
        );

        if (!hit) return false;
        return hit.normal.y >= groundNormalMinY;
    }

    private void UpdateWallSliding()
    {
        if (wallCheck == null)
        {
            IsWallSliding = false;
            return;
        }

        bool isTouchingWall = Physics2D.OverlapCircle(wallCheck.position, wallCheckRadius, whatIsGround);
        IsWallSliding = (!IsGrounded) && isTouchingWall && _rb.linearVelocity.y < 0 && !IsDashing;
    }

    private void ClampFallSpeed()
    {
        // Caps downward speed: at limitFallSpeed 15, a y velocity of -20 becomes -15, while upward
        // speed is never limited.
        if (_rb.linearVelocity.y < -limitFallSpeed)
            _rb.linearVelocity = new Vector2(_rb.linearVelocity.x, -limitFallSpeed);
    }

    private void StartDash()
    {
        if (_dashRoutine != null)
            StopCoroutine(_dashRoutine);

        _dashRoutine = StartCoroutine(DashRoutine());
    }

    private IEnumerator DashRoutine()
    {
        IsDashing = true;

        // Gravity is stored and zeroed so the dash travels level; it is restored after
        // dashDuration.
        float oldGravity = _rb.gravityScale;
        _rb.gravityScale = 0;

        // Zeroing velocity lets the impulse set the dash speed outright to dashForce divided by
        // mass, 25 units per second at mass 1.
        _rb.linearVelocity = Vector2.zero;

        float dir = _facingRight ? 1f : -1f;
        _rb.AddForce(new Vector2(dir * dashForce, 0f), ForceMode2D.Impulse);

        // ЗВУК DASH
        _sfx?.PlayDash();

        yield return new WaitForSeconds(dashDuration);

        _rb.gravityScale = oldGravity;
        IsDashing = false;
    }

    private void Flip()
    {
        _facingRight = !_facingRight;

        Transform t = graphicsToFlip != null ? graphicsToFlip : transform;
        Vector3 scale = t.localScale;
        scale.x *= -1f;
        t.localScale = scale;
    }

    // ===== ДАМАГ (по сердцам) =====
    public void ApplyDamage(float damage, Vector3 hitPosition)
    {
        if (_isDead) return;
        if (invincible) return;

        // ЗВУК HIT
        _sfx?.PlayHit();

        // отталкивание от удара (можно выключить, поставив 0)
        if (knockbackForce > 0.001f)
        {
            // Pushes away from the hit point; the one-argument overload passes the character's own
            // position, which normalizes to a zero vector and gives no push.
            Vector2 dir = ((Vector2)transform.position - (Vector2)hitPosition).normalized;
            _rb.linearVelocity = Vector2.zero;
            _rb.AddForce(dir * knockbackForce, ForceMode2D.Impulse);
        }

        int livesAfter;

        // Hearts come from GameManager.I when present; otherwise localLives keeps a per-instance
        // count that resets to the inspector value when the scene reloads.
        if (GameManager.I != null)
        {
            GameManager.I.LoseLife(heartsPerHit);
            livesAfter = GameManager.I.Lives;
        }
        else
        {
            if (!_warnedNoGM)
            {
                _warnedNoGM = true;
                Debug.LogWarning("GameManager.I == null → использую localLives. Добавь GameManager в сцену, если нужны сердца/UI.");
            }

            localLives -= heartsPerHit;
            livesAfter = localLives;
        }

        // With localLives 3 and heartsPerHit 1, the third hit leaves 0 and calls Die instead of
        // starting invincibility.
        if (livesAfter <= 0)
        {
            Die();
            return;
        }

        StartCoroutine(InvincibleRoutine(invincibleTime));
    }

    // старый вариант (без hitPosition) — чтобы не ломать остальной код
    public void ApplyDamage(float damage)
    {
        ApplyDamage(damage, transform.position);
    }

    // === ДЛЯ МИНИ-ПУЗЫРЯ ===
    public void KillInstant()
    {
        if (_isDead) return;

        if (GameManager.I != null)
        {
            // Passing the current count to LoseLife drains every heart in one call; at zero
            // nothing is taken.
            int cur = GameManager.I.Lives;
            if (cur > 0) GameManager.I.LoseLife(cur);
        }
        else
        {
            localLives = 0;
        }

        Die();
    }

    private void Die()
    {
        if (_isDead) return;
        _isDead = true;

        // timeScale persists across scene loads, so resetting it keeps the GameOver scene from
        // starting slowed or paused.
        Time.timeScale = 1f;

        if (_dashRoutine != null)
            StopCoroutine(_dashRoutine);

        IsDashing = false;
        _rb.linearVelocity = Vector2.zero;

        SceneManager.LoadScene(gameOverSceneBuildIndex);
    }

    private IEnumerator InvincibleRoutine(float time)
    {
        invincible = true;
        // This is a realtime wait, so the immunity window runs out even while timeScale is 0.
        yield return new WaitForSecondsRealtime(time);
        invincible = false;
    }

    void OnDrawGizmosSelected()
    {
        // Гизмос — безопасно (даже когда игра не запущена)
        if (_col == null)
            _col = GetComponent<Collider2D>();

        if (_col == null) return;

        Bounds b = _col.bounds;
        float boxWidth = b.size.x * groundBoxWidthFactor;
        Vector2 boxSize = new Vector2(boxWidth, groundBoxHeight);

        Vector2 origin = new Vector2(b.center.x, b.min.y + groundBoxLift);
        // Draws the box where it ends after the downward sweep, matching CheckGroundedStable; the
        // collider is fetched above because Awake doesn't run in edit mode.
        Gizmos.DrawWireCube(origin + Vector2.down * groundCastDistance, boxSize);

        if (wallCheck != null)
            Gizmos.DrawWireSphere(wallCheck.position, wallCheckRadius);
    }
}
