/*
 * Steps a sai attack one animator state per call with zero-length cross-fades on layer 0.
 */
using UnityEngine;

public class SaiAnimator : MonoBehaviour, IWeapon
{
    public Animator animator;

    public void PlayAnimation()
    {
        var stateInfo = animator.GetCurrentAnimatorStateInfo(0);

        if (stateInfo.IsName("SaiIdle"))
        {
            animator.CrossFade("SaiDown", 0f);
        }
        else if (stateInfo.IsName("SaiDown"))
        {
            animator.CrossFade("SaiForward", 0f);
        }
    }
}
//SaiIdle -> SaiDown
//SaiDown -> SaiForward
