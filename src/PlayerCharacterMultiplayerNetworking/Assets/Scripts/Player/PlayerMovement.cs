/*
 * Owner-only top-down movement and animation. FixedUpdate reads raw axis input, normalises it, and
 * moves the sibling PlayerController's rigidbody at runtimeStats.moveSpeed. Update pushes the
 * latest input and the last non-zero direction into both the top and bottom Animators, so they
 * share the same parameters.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerMovement : NetworkBehaviour
{
    private PlayerController playerController;

    private Vector2 moveInput;
    /// <summary>
    /// Keeps the last non-zero direction so the idle pose keeps facing the way the player last
    /// moved.
    /// </summary>
    private Vector2 lastMoveDirection;

    void Awake()
    {
        playerController = GetComponent<PlayerController>();    
    }

    void Update()
    {
        // Only the owning client reads input; other copies are left to whatever syncs this object.
        if (!IsOwner) return;
        UpdateAnimation();
    }

    void FixedUpdate()
    {
        // Movement runs in the physics step so MovePosition lines up with rigidbody updates.
        if (!IsOwner) return;
        UpdateMovement();
    }

    void UpdateMovement()
    {
        moveInput = new Vector2(
            Input.GetAxisRaw("Horizontal"),
            Input.GetAxisRaw("Vertical")
        );

        // Normalising stops diagonals from being faster: raw (1, 1) becomes about (0.707, 0.707).
        moveInput = moveInput.normalized;

        // Raw axes give -1, 0 or 1, so after normalising the magnitude is 0 or 1 and this test
        // just means any key is held.
        if (moveInput.sqrMagnitude > 0.01f)
        {
            lastMoveDirection = moveInput;
        }

        // Distance per step is speed times fixedDeltaTime. For example, 6 × 0.02 moves 0.12 units
        // each physics step.
        playerController.rb.MovePosition(
            playerController.rb.position + moveInput * playerController.runtimeStats.moveSpeed * Time.fixedDeltaTime
        );
    }

    void UpdateAnimation()
    {
        // Both animators receive identical values, so the upper and lower body stay in step.
        Animator top = playerController.topPart;
        Animator bottom = playerController.bottomPart;
        // Parameters
        top.SetFloat("Vertical", moveInput.y);
        bottom.SetFloat("Vertical", moveInput.y);

        top.SetFloat("Horizontal", moveInput.x);
        bottom.SetFloat("Horizontal", moveInput.x);

        // Magnitude is 0 or 1 here, which lets the animator tell idle from moving.
        top.SetFloat("Magnitude", moveInput.magnitude);
        bottom.SetFloat("Magnitude", moveInput.magnitude);

        top.SetFloat("LastVertical", lastMoveDirection.y);
        bottom.SetFloat("LastVertical", lastMoveDirection.y);

        top.SetFloat("LastHorizontal", lastMoveDirection.x);
        bottom.SetFloat("LastHorizontal", lastMoveDirection.x);
    }
}
