/*
 * While held, reverses gravity for other masks. Collecting negates the gravityScale of each other
 * active Mask that has a Rigidbody2D and starts a persistent effect on this mask. Dropping negates
 * those gravity scales again and clears the effect.
 */
using UnityEngine;

public class GravityMask : Mask
{
    private ParticleSystem actionEffect;
    private void Start()
    {
        // The effect is created once, stopped and cleared immediately, and parented so it follows
        // the mask; the collect and drop handlers only play or stop it.
        actionEffect = Instantiate(action, transform.position, Quaternion.identity);
        actionEffect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        actionEffect.transform.SetParent(transform, true);
    }

    public override void particleEffect()
    {
    }

    public override void collectionEffect()
    {
        ParticleSystem particle = Instantiate(collect, transform.position, Quaternion.identity);
        particle.Play();

        Destroy(particle.gameObject, collectTimer);

        actionEffect.Play();
        Mask[] otherMasks = FindObjectsByType<Mask>(FindObjectsSortMode.None);
        if (AudioController.Instance != null)
            AudioController.Instance.PlaySoundEffect("gravity", 0.2f);
        foreach (Mask m in otherMasks)
        {
            if (m == this)
            {
                continue;
            }

            Rigidbody2D otherRigidbody = m.GetComponent<Rigidbody2D>();
            if (otherRigidbody != null)
            {
                // Negating rather than assigning lets a collect then a drop restore the original
                // value, for example 1 becomes -1 and then 1 again.
                otherRigidbody.gravityScale *= -1;
            }
        }
    }

    public override void dropEffect()
    {
        Mask[] otherMasks = FindObjectsByType<Mask>(FindObjectsSortMode.None);
        foreach (Mask m in otherMasks)
        {
            if (m == this)
            {
                continue;
            }

            Rigidbody2D otherRigidbody = m.GetComponent<Rigidbody2D>();
            if (otherRigidbody != null)
            {
                otherRigidbody.gravityScale *= -1;
            }
        }

        if (actionEffect != null)
        {
            actionEffect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }
}
