using UnityEngine;

public class ThrowableWeapon : MonoBehaviour
{
    public Vector2 direction;
    public bool hasHit = false;
    public float speed = 10.0f;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        if (hasHit) return;
        // Velocity is reapplied every step, so gravity and contacts can't slow the weapon before
        // it hits.
        GetComponent<Rigidbody2D>().linearVelocity = direction * speed;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Enemy")
        {
            // Sends 2 signed by travel direction, so a leftward throw sends -2. Contact with the
            // Player tag is ignored, so the thrower doesn't destroy it.
            collision.gameObject.SendMessage("ApplyDamage", Mathf.Sign(direction.x) * 2);
            Destroy(gameObject); // Removes THIS object
        } else if (collision.gameObject.tag != "Player")
        {
            Destroy(gameObject); // Removes THIS object
        }
    }
}
