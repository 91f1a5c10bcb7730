/*
 * Plays collision sounds chosen by the other collider's tag, with a second, heavier sample layered
 * on when the impact passes a per-surface threshold.
 */
using UnityEngine;
using TeldaLin;

namespace TeldaLin {
public class CollisionSoundEffect : MonoBehaviour
{
    public RandomSampler fabricHit1Samples;
    public RandomSampler fabricRip1Samples;
    public RandomSampler fabricRip2Samples;
    public RandomSampler fabricSlap1Samples;
    public RandomSampler fabricSlapWet1Samples;
    public RandomSampler groundHit1Samples;
    public RandomSampler groundHit2Samples;
    public RandomSampler pvcHit1Samples;
    public RandomSampler pvcHit2Samples;

    public void OnCollision(Collision collision, float impactDamage)
    {
        // Below this level the impact stays silent. For example, impactDamage 0.07 plays both
        // ground samples but only fabricHit1 on GateRag, because the rip needs more than 0.1.
        if (impactDamage < 0.005f)
            return;

        // Tags other than these four fall through every branch, so such collisions play no sound.
        if(collision.collider.tag == "GrasGround" || collision.collider.tag == "Untagged")
        {
            groundHit1Samples.PlayRandomSound();

            if (impactDamage > 0.05f)
                groundHit2Samples.PlayRandomSound();
        }
        else if (collision.collider.tag == "GateRag")
        {
            fabricHit1Samples.PlayRandomSound();

            if (impactDamage > 0.1f)
                fabricRip1Samples.PlayRandomSound();
        }
        else if(collision.collider.tag == "GatePvc")
        {
            pvcHit1Samples.PlayRandomSound();

            if (impactDamage > 0.05f)
                pvcHit2Samples.PlayRandomSound();
        }
    }
}

} // namespace TeldaLin
