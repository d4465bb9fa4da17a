using UnityEngine;

/// <summary>
/// Base for collectible masks: while equipped it is parented to the player, has physics turned off,
/// and bobs at an offset that mirrors with the player's facing.
/// </summary>
public abstract class Mask : MonoBehaviour
{
    [SerializeField] private Sprite equippedSprite; // sprite to show when equipped, can be null
    [SerializeField] private Vector2 equippedOffset = new Vector2(0f, 0.341f);
    [SerializeField] private Vector3 equippedScaleMultiplier = Vector3.one;

    [SerializeField] private float bobAmplitude = 0.03f;
    [SerializeField] private float bobSpeed = 6f;

    private Vector3 originalWorldScale;
    private Rigidbody2D rb2d;
    private RigidbodyType2D originalBodyType;
    protected GameObject player;
    protected PlayerController playerController;

    // base offset (absolute value) used for left/right mirroring
    private float baseOffsetX = 0.01f;

    private bool isEquipped;
    private Vector3 equippedBaseLocalPos;
    private float bobT;

    // sprite / facing state
    private SpriteRenderer sr;
    private Sprite originalSprite;
    private bool lastFlipX;

    public ParticleSystem collect;
    public ParticleSystem action;
    public float collectTimer;
    public float actionTimer;

    public abstract void particleEffect();
    public abstract void collectionEffect();
    public abstract void dropEffect();

    private void Awake()
    {
        // cache sprite and original sprite
        sr = GetComponent<SpriteRenderer>();
        if (sr != null) originalSprite = sr.sprite;

        // cache world scale of the prefab before parenting
        originalWorldScale = transform.lossyScale;

        // cache rigidbody and its original body type
        rb2d = GetComponent<Rigidbody2D>();
        if (rb2d != null)
        {
            originalBodyType = rb2d.bodyType;
        }

        // record base offset magnitude from inspector (use absolute X)
        baseOffsetX = Mathf.Abs(equippedOffset.x);

        // Requires a PlayerController in the scene when this wakes; otherwise the next line
        // throws.
        playerController = FindFirstObjectByType<PlayerController>();
        player = playerController.gameObject;
    }

    private void Update()
    {
        if (!isEquipped) return;
        bobT += Time.deltaTime;
        float bob = Mathf.Sin(bobT * bobSpeed) * bobAmplitude;
        // Bob is added to a stored base position rather than accumulated, so there is no drift.
        transform.localPosition = equippedBaseLocalPos + Vector3.up * bob;
    }

    // Mirror equippedOffset.x depending on player's facing direction.
    // Call this when player moves left/right (or each frame if you want).
    public void SetFacingFlip(bool flipX)
    {
        lastFlipX = flipX;
        float desiredX = flipX ? -baseOffsetX : baseOffsetX;
        equippedOffset = new Vector2(desiredX, equippedOffset.y);

        // update equippedBaseLocalPos so bobbing follows
        equippedBaseLocalPos = new Vector3(equippedOffset.x, equippedOffset.y, transform.localPosition.z);

        if (isEquipped)
        {
            Vector3 p = transform.localPosition;
            p.x = equippedOffset.x;
            transform.localPosition = p;
        }

        if (sr != null)
        {
            sr.flipX = flipX;
        }
    }

    // Called when this Mask is collected by the player
    public void EquipTo(Transform player)
    {
        if (AudioController.Instance != null)
            AudioController.Instance.PlaySoundEffect("pickup", 0.2f);
        if (rb2d != null)
        {
            rb2d.linearVelocity = Vector2.zero;
            rb2d.angularVelocity = 0f;
            // disable physics while equipped
            rb2d.simulated = false;
        }

        // parent to the player PRESERVING LOCAL NULLS so we can control scale/pos
        transform.SetParent(player, worldPositionStays: false);

        // compute compensation: target_localScale = originalWorldScale / parentLossyScale * multiplier
        if (player != null)
        {
            Vector3 ps = player.lossyScale;
            // protect against near-zero scale
            float sx = Mathf.Abs(ps.x) < 0.0001f ? 1f : ps.x;
            float sy = Mathf.Abs(ps.y) < 0.0001f ? 1f : ps.y;
            float sz = Mathf.Abs(ps.z) < 0.0001f ? 1f : ps.z;

            Vector3 derivedScale = new Vector3(originalWorldScale.x / sx, originalWorldScale.y / sy, originalWorldScale.z / sz);

            // apply user multiplier
            transform.localScale = Vector3.Scale(derivedScale, equippedScaleMultiplier);
        }

        // apply equipped offset
        transform.localPosition = equippedOffset;

        equippedBaseLocalPos = transform.localPosition;
        isEquipped = true;
        bobT = 0f;

        // if an equipped sprite was assigned, swap it in; otherwise leave original sprite untouched
        if (sr != null && equippedSprite != null)
        {
            sr.sprite = equippedSprite;
        }

        // apply last known flip so visuals and offset match facing
        SetFacingFlip(lastFlipX);
    }

    public void Unequip()
    {
        isEquipped = false;
        // worldPositionStays true leaves the mask where it was; its local scale keeps the equip
        // compensation.
        transform.SetParent(null, worldPositionStays: true);

        if (rb2d != null)
        {
            rb2d.simulated = true;
        }

        // restore original sprite if we changed it
        if (sr != null && originalSprite != null)
        {
            sr.sprite = originalSprite;
        }
    }
}
