/*
 * Reads keyboard input every frame and hands it to CharacterController2D.Move once per physics
 * step, also driving the animator's Speed and IsJumping values.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    [Header("References")]
    public CharacterController2D controller;
    public Animator animator;
    public PlayerSFX sfx;

    [Header("Movement")]
    public float runSpeed = 40f;

    float _horizontal;
    bool _jumpPressed;
    bool _dashPressed;

    void Update()
    {
        _horizontal = Input.GetAxisRaw("Horizontal");

        if (animator != null)
        {
            animator.SetFloat("Speed", Mathf.Abs(_horizontal));

            if (controller != null)
                animator.SetBool("IsJumping", !controller.IsGrounded);
        }

        // ПРЫЖОК (ВСЕГДА)
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Press flags stay set until the next FixedUpdate consumes them, so a press in a frame
            // without a physics step isn't lost.
            _jumpPressed = true;

            // SFX: запоминаем момент нажатия, реальный звук сыграет на момент отрыва
            if (sfx != null)
                sfx.NotifyJumpPressed();
        }

        // РЫВОК / ДАШ (по умолчанию F, можно поменять)
        if (Input.GetKeyDown(KeyCode.F))
        {
            _dashPressed = true;
        }
    }

    void FixedUpdate()
    {
        if (controller == null) return;

        // For keys, GetAxisRaw gives -1, 0 or 1, so with runSpeed 40 Move gets a target x velocity
        // of -40, 0 or 40.
        controller.Move(_horizontal * runSpeed, _jumpPressed, _dashPressed);

        _jumpPressed = false;
        _dashPressed = false;
    }
}
