using UnityEngine;

/// <summary>
/// Moves at constant speed and bounces off groundLayer surfaces by reflecting across the averaged
/// contact normal, then clamping the result to stay mostly horizontal.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class Bat_moving : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float speed = 7f;
    [SerializeField] private float separationNudge = 0.02f;

    [Tooltip("How 'vertical' the bat is allowed to be after a bounce. 0 = horizontal only.")]
    [Range(0f, 0.5f)]
    [SerializeField] private float verticalBias = 0.12f;

    [Tooltip("Hard cap for vertical component of direction (prevents steep up/down travel).")]
    [Range(0.01f, 0.8f)]
    [SerializeField] private float maxVerticalComponent = 0.25f;

    [Header("Collision Layers")]
    [SerializeField] private LayerMask groundLayer;

    [Header("Timing")]
    [SerializeField] private float minTimeBetweenReacts = 0.02f;

    [Header("Visuals")]
    [SerializeField] private bool flipSpriteWithDirection = true;

    private Rigidbody2D rb;
    private Collider2D col;
    private Animator anim;
    private SpriteRenderer sr;

    private Vector2 velocity;
    private float lastReactTime = -999f;

    // Reused to avoid allocations
    private readonly ContactPoint2D[] contacts = new ContactPoint2D[16];

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        col = GetComponent<Collider2D>();
        anim = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();

        rb.freezeRotation = true;

        // If Ground uses CompositeCollider2D, this helps avoid missing surface contacts
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        rb.interpolation = RigidbodyInterpolation2D.Interpolate;
    }

    private void Start()
    {
        // Start with a biased direction (right + slight vertical)
        Vector2 dir = new Vector2(1f, verticalBias).normalized;
        velocity = dir * speed;
        rb.linearVelocity = velocity;

        UpdateFacing();
    }

    private void FixedUpdate()
    {
        // If something teleports/pushes us and velocity becomes ~0 with no change,
        // we keep rb.linearVelocity = velocity.
        if (velocity.sqrMagnitude > 0.0001f)
        {
            // Renormalising every step keeps the bat at exactly speed even after physics pushes
            // change the magnitude; a near-zero velocity is left as is to avoid normalising zero.
            velocity = velocity.normalized * speed;
        }

        rb.linearVelocity = velocity;

        if (!col.IsTouchingLayers(groundLayer))
            return;

        // Throttles bounces so several physics steps touching the same wall don't reflect the
        // velocity back and forth.
        if (Time.time - lastReactTime < minTimeBetweenReacts)
            return;

        // GetContacts fills at most 16 entries, so only the first 16 contacts take part in the
        // averaged normal.
        int count = rb.GetContacts(contacts);
        if (count == 0)
            return;

        // Average normals
        Vector2 n = Vector2.zero;
        for (int i = 0; i < count; i++)
            n += contacts[i].normal;

        // Opposing normals, such as a floor and a ceiling at once, can cancel to zero; normalising
        // that would give no direction, so the bounce is skipped.
        if (n == Vector2.zero)
            return;

        n.Normalize();

        lastReactTime = Time.time;

        // Reflect
        velocity = Vector2.Reflect(velocity, n);

        // Force "mostly horizontal" AFTER reflect
        velocity = MakeMostlyHorizontal(velocity);

        // Separation to avoid re-triggering on same contact
        rb.position += n * separationNudge;

        // Apply immediately too (helps if physics is between steps)
        rb.linearVelocity = velocity;

        ReverseAnimation();
        UpdateFacing();
    }

    /// <summary>
    /// Example with maxVerticalComponent 0.25: a reflected direction of (0.6, 0.8) becomes (1,
    /// 0.25) normalised, about (0.97, 0.24), times speed. The horizontal part is always a full
    /// unit, so the bat never travels straight up or down.
    /// </summary>
    private Vector2 MakeMostlyHorizontal(Vector2 v)
    {
        if (v.sqrMagnitude < 0.0001f)
            v = new Vector2(1f, 0f);

        // Clamp vertical to a small cap (both limits)
        Vector2 u = v.normalized;
        float ySafe = Mathf.Clamp(u.y, -maxVerticalComponent, maxVerticalComponent);

        // Preserve horizontal direction
        float xSign = Mathf.Sign(v.x);
        // Mathf.Sign returns 1 for zero, so this only guards against a future change in that
        // behaviour.
        if (xSign == 0f) xSign = 1f;

        Vector2 dir = new Vector2(xSign, ySafe);
        return dir.normalized * speed;
    }

    private void UpdateFacing()
    {
        if (!flipSpriteWithDirection || sr == null)
            return;

        sr.flipX = velocity.x < 0f;
    }

    // Reverses the current animation playback speed (keeps effect visible when clip is speed-0)
    private void ReverseAnimation()
    {
        if (anim == null)
            return;

        // A speed of 0 has no sign to flip, so it is set to 1 so the reversal still shows.
        anim.speed = anim.speed == 0f ? 1f : -anim.speed;

        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
        float t = info.normalizedTime % 1f;

        // Mirrors the playback position so a reversed clip continues from the same visual frame,
        // e.g. t 0.3 becomes 0.7.
        float targetT = anim.speed < 0f ? (1f - t) : t;
        anim.Play(info.fullPathHash, 0, targetT);
    }
}
