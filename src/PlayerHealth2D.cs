/*
 * Tracks a float life total and runs a death sequence once it reaches zero: chosen scripts are
 * disabled, physics and all colliders, inactive ones included, are switched off, the animator's
 * IsDead flag is set if it exists, an optional blink plays to completion, and the object is
 * destroyed or deactivated.
 */
using System.Collections;
using UnityEngine;

public class PlayerHealth2D : MonoBehaviour
{
    [Header("Stats")]
    [SerializeField] private float life = 5f;

    [SerializeField] private bool invincible = false;

    [Header("Death")]
    [SerializeField] private MonoBehaviour[] disableOnDeath;
    [SerializeField] private bool destroyOnDeath = false;

    private Rigidbody2D rb;
    private Collider2D[] cols;
    private Animator anim;

    // ВАЖНО: чтобы блинк срабатывал, на персонаже должен быть BlinkAndDisappear2D
    private BlinkAndDisappear2D deathBlink;

    private bool dead;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        cols = GetComponentsInChildren<Collider2D>(true);

        anim = GetComponent<Animator>(); // если у тебя анимации на ребёнке — можно GetComponentInChildren<Animator>()
        deathBlink = GetComponent<BlinkAndDisappear2D>();
    }

    public void ApplyDamage(float dmg)
    {
        if (dead) return;
        if (invincible) return;

        // The damage sign is ignored, so -2 and 2 both remove 2 life; amounts at or below 0.0001
        // do nothing.
        float d = Mathf.Abs(dmg);
        if (d <= 0.0001f) return;

        life -= d;

        if (life <= 0f)
            StartCoroutine(DieRoutine());
    }

    private IEnumerator DieRoutine()
    {
        // This is set on the call that starts the coroutine, before its first yield, so later hits
        // are rejected straight away.
        dead = true;

        if (disableOnDeath != null)
        {
            foreach (var mb in disableOnDeath)
                if (mb != null) mb.enabled = false;
        }

        if (rb != null)
        {
            rb.linearVelocity = Vector2.zero;
            rb.simulated = false;
        }

        if (cols != null)
        {
            foreach (var c in cols)
                if (c != null) c.enabled = false;
        }

        if (HasParam(anim, "IsDead"))
            anim.SetBool("IsDead", true);

        if (deathBlink != null)
            yield return StartCoroutine(deathBlink.Play());

        if (destroyOnDeath)
            Destroy(gameObject);
        else
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Scans the parameter list so SetBool is only called on animators that define the name,
    /// avoiding Unity's missing-parameter warning.
    /// </summary>
    private static bool HasParam(Animator a, string name)
    {
        if (a == null) return false;
        foreach (var p in a.parameters)
            if (p.name == name) return true;
        return false;
    }
}
