/*
 * Grants an extra jump while held. Collecting increments playerController.extraJumpsValue and
 * plays a collect burst, and dropping decrements it. Each action spawns a particle at the player's
 * groundCheck that is destroyed after actionTimer seconds.
 */
using UnityEngine;

public class JumpMask : Mask
{

    private void Start()
    {
    }

    public override void particleEffect()
    {
        ParticleSystem particle = Instantiate(action, playerController.groundCheck.position, Quaternion.identity);
        particle.transform.SetParent(playerController.groundCheck.transform, true);
        particle.Play();
        Destroy(particle.gameObject, actionTimer);
    }

    public override void collectionEffect()
    {
        if (playerController != null && player != null)
        {
            ParticleSystem particle = Instantiate(collect, transform.position, Quaternion.identity);
            particle.Play();

            // Paired with the decrement in dropEffect, so a collect followed by a drop leaves the
            // jump count unchanged.
            playerController.extraJumpsValue++;

            Destroy(particle.gameObject, collectTimer);
        }
    }

    public override void dropEffect()
    {
        if (player != null && playerController != null)
        {
            playerController.extraJumpsValue--;
        }
    }
}
