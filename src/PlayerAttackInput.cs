using UnityEngine;

public class PlayerAttackInput : MonoBehaviour
{
    [Header("Links")]
    [SerializeField] private Animator animator;          // аниматоры морта
    [SerializeField] private PlayerAttackVFX vfx;        // скрипт VFX морта

    [Header("Attack timing")]
    [SerializeField] private float attackCooldown = 0.25f;

    private float _nextAttackTime;

    void Awake()
    {
        if (animator == null)
            animator = GetComponentInChildren<Animator>();

        if (vfx == null)
            vfx = GetComponent<PlayerAttackVFX>();
    }

    void Update()
    {
        // Uses scaled Time.time; clicks before _nextAttackTime are dropped, not queued.
        if (Time.time < _nextAttackTime) return;

        if (Input.GetMouseButtonDown(0)) // ЛКМ
        {
            // Only the animator trigger fires here; the slash is spawned through an animation
            // event.
            _nextAttackTime = Time.time + attackCooldown;

            if (animator != null)
                animator.SetTrigger("Attack");

            // НИЧЕГО ТУТ БОЛЬШЕ НЕ ДЕЛАЕМ С VFX,
            // им займётся анимация через Animation Event
        }
    }
}
