/*
 * A left click starts a coroutine that fires the Attack trigger and slash effect, waits hitDelay,
 * then damages each Enemy found on colliders within attackRadius of attackPoint. canAttack stays
 * false for hitDelay plus attackCooldown, 0.43 seconds with the defaults, so clicks in that time
 * are dropped.
 */
using UnityEngine;
using System.Collections;

public class PlayerAttack2D : MonoBehaviour
{
    [Header("Animator")]
    [SerializeField] private Animator animator;

    [Header("Hit area")]
    [SerializeField] private Transform attackPoint;
    [SerializeField] private LayerMask enemyMask;

    [Header("Attack settings")]
    [SerializeField] private float attackCooldown = 0.35f;
    [SerializeField] private float hitDelay = 0.08f;      // момент, когда реально наносим урон
    [SerializeField] private float damageToEnemy = 1f;
    [SerializeField] private float attackRadius = 0.6f;

    [Header("VFX")]
    [SerializeField] private SlashVFXFollow slashVfx;

    private bool canAttack = true;

    void Awake()
    {
        if (animator == null) animator = GetComponent<Animator>();
        if (attackPoint == null) attackPoint = transform;
    }

    void Update()
    {
        // если пауза/меню — атаку не даём
        if (Time.timeScale == 0f) return;

        // The coroutine's waits use scaled time, so an attack started before a pause resumes when
        // time does.
        if (Input.GetMouseButtonDown(0) && canAttack)
            StartCoroutine(AttackRoutine());
    }

    private IEnumerator AttackRoutine()
    {
        canAttack = false;

        // 1) запускаем Slash3 из контроллера через Trigger "Attack"
        if (animator != null)
            animator.SetTrigger("Attack");

        // 2) включаем/обновляем VFX
        if (slashVfx != null)
            slashVfx.Play();

        // 3) ждём момент удара внутри анимации
        yield return new WaitForSeconds(hitDelay);

        DoHit();

        yield return new WaitForSeconds(attackCooldown);
        canAttack = true;
    }

    private void DoHit()
    {
        Collider2D[] hits = Physics2D.OverlapCircleAll(attackPoint.position, attackRadius, enemyMask);
        if (hits == null || hits.Length == 0) return;

        for (int i = 0; i < hits.Length; i++)
        {
            // GetComponentInParent lets a hit on a child collider reach the Enemy; an enemy with
            // several colliders in range is damaged once per collider.
            Enemy e = hits[i].GetComponentInParent<Enemy>();
            if (e != null) e.ApplyDamage(damageToEnemy);
        }
    }
}
