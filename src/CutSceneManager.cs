/*
 * When the scene starts, passes duration and a callback that invokes onCutSceneComplete to
 * Braradex.Utilities.DelayBeforeAction.
 */
using UnityEngine;
using UnityEngine.Events;

public class CutSceneManager : MonoBehaviour {

    [SerializeField]
    private float duration;

    [SerializeField]
    private UnityEvent onCutSceneComplete;

    private void Start()
    {
        Braradex.Utilities.DelayBeforeAction(this, duration, () => { onCutSceneComplete.Invoke(); });
    }
}
