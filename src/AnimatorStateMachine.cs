using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs its end listeners when the animator leaves the state it is attached to.
/// </summary>
public class AnimatorStateMachine : StateMachineBehaviour
{
    private UnityAction onEnd;

    public void AddEndListener(UnityAction callback)
    {
        onEnd += callback;
    }

    public void RemoveAllListener()
    {
        onEnd = null;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        onEnd?.Invoke();
    }
}
