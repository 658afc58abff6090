/*
 * Steps a scimitar attack one animator state per call with zero-length cross-fades on layer 0:
 * idle draws once, then further calls alternate down and up.
 */
using UnityEngine;

public class Scimitar : MonoBehaviour, IWeapon
{
    public Animator animator;

    public void PlayAnimation()
    {
        var stateInfo = animator.GetCurrentAnimatorStateInfo(0);

        if (stateInfo.IsName("ScimitarIdle"))
        {
            animator.CrossFade("ScimitarDraw", 0f);
        }
        else if (stateInfo.IsName("ScimitarDraw"))
        {
            animator.CrossFade("ScimitarDown", 0f);
        }
        else if (stateInfo.IsName("ScimitarDown"))
        {
            animator.CrossFade("ScimitarUp", 0f);
        }
        else if (stateInfo.IsName("ScimitarUp"))
        {
            // Returning to ScimitarDown rather than ScimitarDraw keeps the draw to the first
            // strike from idle.
            animator.CrossFade("ScimitarDown", 0f);
        }
    }
}
//ScimitarIdle -> ScimitarDraw
//ScimitarDraw -> ScimitarDown
//ScimitarDown -> ScimitarUp
//ScimitarUp -> ScimitarDown
