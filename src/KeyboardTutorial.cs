/*
 * Walks the player through pressing the Left, Up, Right and Down arrows in that order, pulsing the
 * current key's image between two highlight colors and marking each pressed key completed. After
 * the fourth press it invokes onTutorialComplete and stops.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class KeyboardTutorial : MonoBehaviour
{
    [SerializeField] private UnityEvent onTutorialComplete;

    private int tutorialState = 0;

    [SerializeField] private Image[] keys;
    [SerializeField] Color highlightColorA, highlightColorB;
    [SerializeField] Color completedColor;
    [SerializeField] Color remainingColor;
    [SerializeField] float animationFrequency = 4;

    float time = 0;

    void Start()
    {
        foreach(Image key in keys)
        {
            key.color = remainingColor;
        }
    }

    void Update()
    {

        KeyCode currentKey;
        // State 3 falls to the default case and maps to DownArrow; state 4 also lands there but is
        // ignored by the guards below.
        switch (tutorialState)
        {
            case 0:
                currentKey = KeyCode.LeftArrow;
                break;
            case 1:
                currentKey = KeyCode.UpArrow;
                break;
            case 2:
                currentKey = KeyCode.RightArrow;
                break;
            default:
                currentKey = KeyCode.DownArrow;
                break;
        }

        if (tutorialState != 4 && Input.GetKeyDown(currentKey))
        {
            NextState();
        }

        // Once all four keys are done, this skips the pulse, so keys is never indexed with 4.
        if (tutorialState != 4)
        {
            time += Time.deltaTime;

            // Shifts the sine from -1..1 into 0..1 for Lerp; for example, sin 0 gives 0.5, the
            // midpoint of the two highlight colors.
            float sineVal = (1 + Mathf.Sin(time * animationFrequency)) / 2.0f;
            keys[tutorialState].color = Color.Lerp(highlightColorA, highlightColorB, sineVal);
        }
    }

    void NextState()
    {
        keys[tutorialState].color = completedColor;
        tutorialState++;
        if(tutorialState == 4)
        {
            onTutorialComplete.Invoke();
        }
    }
}
