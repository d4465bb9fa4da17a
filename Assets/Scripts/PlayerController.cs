using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Moves, jumps and dashes the player, and wears the masks it touches; a bat takes its health.
/// </summary>
public class PlayerController : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float speed = 5f;
    [SerializeField] private float jumpForce = 10f;
    [SerializeField] private float dashSpeed = 15f;
    [SerializeField] private float dashDuration = 0.2f;

    [Header("Checks")]
    public Transform groundCheck;
    public Transform leftWallCheck;
    public Transform rightWallCheck;
    [SerializeField] private float groundCheckRadius = 0.2f;
    [SerializeField] private LayerMask groundLayer;

    [Header("Input")]
    public InputAction moveAction;
    public InputAction jumpAction;
    public InputAction dropAction;
    /// <summary>
    /// Stays disabled until a DashMask enables it.
    /// </summary>
    public InputAction DashAction;

    public int health = 1;
    public bool isMovingRight = true;
    /// <summary>
    /// Jumps allowed in the air; each worn JumpMask adds one.
    /// </summary>
    public int extraJumpsValue;

    private int extraJumps;
    private float dashTimeLeft;
    private bool isDead;
    private Rigidbody2D rb;
    private SpriteRenderer sr;
    // Worn masks in the order they were put on; drop takes off the last one.
    private readonly List<Mask> masks = new List<Mask>();

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        sr = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        moveAction.Enable();
        jumpAction.Enable();
        jumpAction.performed += OnJump;
        dropAction.Enable();
        dropAction.performed += OnDrop;
        DashAction.performed += OnDash;
    }

    private void OnDestroy()
    {
        // Disabled so the actions stop calling a destroyed player after a reload.
        moveAction.Disable();
        jumpAction.Disable();
        dropAction.Disable();
        DashAction.Disable();
    }

    private void Update()
    {
        if (isDead) return;
        if (IsGrounded()) extraJumps = extraJumpsValue;

        float move = moveAction.ReadValue<float>();
        if (move != 0f)
        {
            isMovingRight = move > 0f;
            sr.flipX = !isMovingRight;
            foreach (Mask mask in masks) mask.SetFacingFlip(!isMovingRight);
        }

        // Movement input does not cut a dash short.
        if (dashTimeLeft > 0f)
        {
            dashTimeLeft -= Time.deltaTime;
            return;
        }
        rb.linearVelocity = new Vector2(move * speed, rb.linearVelocity.y);
    }

    private bool IsGrounded()
    {
        return Physics2D.OverlapCircle(groundCheck.position, groundCheckRadius, groundLayer);
    }

    private void OnJump(InputAction.CallbackContext context)
    {
        if (isDead) return;
        if (IsGrounded()) extraJumps = extraJumpsValue;
        else if (extraJumps > 0) extraJumps--;
        else return;

        rb.linearVelocity = new Vector2(rb.linearVelocity.x, jumpForce);
        foreach (Mask mask in masks) mask.particleEffect();
    }

    private void OnDash(InputAction.CallbackContext context)
    {
        if (isDead) return;
        rb.linearVelocity = new Vector2(isMovingRight ? dashSpeed : -dashSpeed, 0f);
        dashTimeLeft = dashDuration;
        foreach (Mask mask in masks) mask.particleEffect();
    }

    private void OnDrop(InputAction.CallbackContext context)
    {
        if (masks.Count == 0) return;
        Mask mask = masks[masks.Count - 1];
        masks.RemoveAt(masks.Count - 1);
        mask.Unequip();
        mask.dropEffect();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        Mask mask = collision.gameObject.GetComponent<Mask>();
        if (mask != null && !masks.Contains(mask))
        {
            masks.Add(mask);
            mask.EquipTo(transform);
            mask.collectionEffect();
        }

        if (collision.gameObject.GetComponent<Bat_moving>() != null)
        {
            health--;
        }
    }

    /// <summary>
    /// Stops the player for good, then waits delay seconds; GameController restarts after it.
    /// </summary>
    public IEnumerator Die(float delay)
    {
        isDead = true;
        rb.linearVelocity = Vector2.zero;
        yield return new WaitForSeconds(delay);
    }
}
