/*
 * Forwards each animator state exit to the UIController on the animator's object, which is found
 * on first use and cached, so UpdateActive runs after transitions.
 */
using UnityEngine;

public class UIAnimatorEvent : StateMachineBehaviour
{
    private UIController uiController;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(uiController == null)
        {
            uiController = animator.GetComponent<UIController>();
        }

        if(uiController != null)
        {
            uiController.OnAnimationEnd(stateInfo);
        }
    }
}
