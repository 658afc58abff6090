/*
 * Steps a dagger attack forward one animator state per call, reading base layer 0 and jumping
 * there with zero-length cross-fades.
 */
using UnityEngine;

public class DaggerAnimator : MonoBehaviour, IWeapon
{
    public Animator animator;

    public void PlayAnimation()
    {
        var stateInfo = animator.GetCurrentAnimatorStateInfo(0);

        if (stateInfo.IsName("DaggerIdle"))
        {
            animator.CrossFade("DaggerDown", 0f);
        }
        else if (stateInfo.IsName("DaggerDown") || stateInfo.IsName("DaggerDownFromUp"))
        {
            // Both down states lead up, so repeated calls alternate DaggerUp and DaggerDownFromUp
            // after the first strike.
            animator.CrossFade("DaggerUp", 0f);
        }
        else if (stateInfo.IsName("DaggerUp"))
        {
            animator.CrossFade("DaggerDownFromUp", 0f);
        }
    }
}
//DaggerIdle -> DaggerDown
//DaggerDown -> DaggerUp
//DaggerUp -> DaggerDownFromUp
