/*
 * Plays one-shot particle bursts at the mask's position on action and on collection, each
 * destroyed after its timer; collecting or dropping it changes nothing on the player.
 */
using UnityEngine;

/// <summary>
/// Mask with no lasting ability; its only effects are particles.
/// </summary>
public class GoldenMask : Mask
{

    private void Start()
    {
    }

    public override void particleEffect()
    {
        // Unlike the jump and dash bursts, this one is not parented, so it stays where spawned
        // instead of following the player.
        ParticleSystem particle = Instantiate(action, transform.position, Quaternion.identity);
        particle.Play();
        Destroy(particle.gameObject, actionTimer);
    }

    public override void collectionEffect()
    {
        ParticleSystem particle = Instantiate(collect, transform.position, Quaternion.identity);
        particle.Play();
        Destroy(particle.gameObject, collectTimer);
    }

    public override void dropEffect()
    {
    }
}
