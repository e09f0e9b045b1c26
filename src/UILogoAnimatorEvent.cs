/*
 * Deactivates the Animator's GameObject as soon as the state carrying this behaviour exits.
 */
using UnityEngine;

// logo切换场景后隐藏
public class UILogoAnimatorEvent : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.SetActive(false);
    }
}
