/*
 * Crossfades instantly into the mace swing, but only from the idle state.
 */
using UnityEngine;

public class MaceAnimator : MonoBehaviour, IWeapon
{
    public Animator animator;

    public void PlayAnimation()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("MaceIdle"))
        {
            animator.CrossFade("MaceSwing", 0f);
        }
    }
}
