/*
 * Ties the dash ability to holding this mask. Collecting it enables playerController.DashAction
 * and plays a collect burst, and dropping it disables the action. Each action spawns a short-lived
 * particle at one of the player's wall checks.
 */
using UnityEngine;

public class DashMask : Mask
{
    private void Start()
    {
    }

    public override void particleEffect()
    {
        // Uses leftWallCheck when isMovingRight is true, otherwise rightWallCheck. The particle is
        // parented to that check so it follows the player, and it is destroyed after actionTimer
        // seconds.
        Transform wallCheck = playerController.isMovingRight ? playerController.leftWallCheck : playerController.rightWallCheck;
        ParticleSystem particle = Instantiate(action, wallCheck.position, Quaternion.identity);
        particle.transform.SetParent(wallCheck, true);
        particle.Play();
        Destroy(particle.gameObject, actionTimer);
    }

    public override void collectionEffect()
    {
        if (player != null && playerController != null)
        {
            ParticleSystem particle = Instantiate(collect, transform.position, Quaternion.identity);
            particle.Play();
            playerController.DashAction.Enable();
            Destroy(particle.gameObject, collectTimer);
        }
    }

    public override void dropEffect()
    {
        playerController.DashAction.Disable();
    }
}
