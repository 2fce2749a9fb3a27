using UnityEngine;

/// <summary>
/// Health and death come from PlayerHealth2D; an enemy adds only the hurt it deals on touching the
/// player.
/// </summary>
public class Enemy : PlayerHealth2D
{
    [Header("Contact")]
    [SerializeField] private float damage = 1f;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!collision.gameObject.CompareTag("Player")) return;

        // Our position is passed so the player's knockback pushes away from this enemy.
        CharacterController2D player = collision.gameObject.GetComponent<CharacterController2D>();
        if (player != null) player.ApplyDamage(damage, transform.position);
    }
}
