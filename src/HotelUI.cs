/*
 * Shows relief and annoyance on two sliders and picks a mood sprite and overlay colour from the
 * annoyance value. It starts at full relief and zero annoyance.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotelUI : MonoBehaviour {

    [SerializeField]
    private Slider reliefSlider;
    [SerializeField]
    private Slider annoyanceSlider;

    [SerializeField]
    private Sprite[] moodSprites;
    [SerializeField]
    private Color[] moodOverlayColors;
    [SerializeField]
    private Image moodImage;

    private void Awake()
    {
        SetRelief(1f);
        SetAnnoyance(0f);
    }

    public void SetRelief(float relief)
    {
        reliefSlider.value = relief;
    }

    public void SetAnnoyance(float annoyance)
    {
        annoyanceSlider.value = annoyance;

        int moodIndex;
        // Annoyance is split into quarters of 0 to 1. For example, 0.6 gives index 2. Both arrays
        // need at least four entries.
        if(annoyance < 0.25f)
        {
            moodIndex = 0;
        }
        else if(annoyance < 0.5f)
        {
            moodIndex = 1;
        }
        else if (annoyance < 0.75f)
        {
            moodIndex = 2;
        }
        else 
        {
            moodIndex = 3;
        }
        moodImage.sprite = moodSprites[moodIndex];
        moodImage.color = moodOverlayColors[moodIndex];
    }
    
}
