/*
 * Counts down the buttons that remain to be clicked, pulsing every interactable button's image
 * each frame. ButtonClicked(id) takes an index into keys, paints that button completed, disables
 * it and invokes onTutorialComplete when the count reaches zero.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MouseTutorial : MonoBehaviour
{
    [SerializeField] private UnityEvent onTutorialComplete;

    private int tutorialState = 0;

    [SerializeField] private Button[] keys;
    private Image[] keyImages;
    [SerializeField] Color highlightColorA, highlightColorB;
    [SerializeField] Color completedColor;
    [SerializeField] Color remainingColor;
    [SerializeField] float animationFrequency = 4;

    float time = 0;

    void Start()
    {
        // The counter starts at the button count and drops by one per click.
        tutorialState = keys.Length;

        keyImages = new Image[keys.Length];
        for(int i = 0; i < keys.Length; i++)
        {
            keyImages[i] = keys[i].GetComponent<Image>();
        }
     }

    void Update()
    {
        time += Time.deltaTime;

        float sineVal = (1 + Mathf.Sin(time * animationFrequency)) / 2.0f;

        for(int i = 0; i < keys.Length; i++)
        {
            // Clicked buttons are disabled, so they keep completedColor instead of being repainted
            // here.
            if(keys[i].IsInteractable())
            { 
                keyImages[i].color = Color.Lerp(highlightColorA, highlightColorB, sineVal);
            }
        }
    }

    public void ButtonClicked(int id)
    {
        keyImages[id].color = completedColor;
        keys[id].interactable = false;
        tutorialState--;
        if (tutorialState == 0)
        {
            onTutorialComplete.Invoke();
        }
    }
}
