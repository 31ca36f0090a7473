/*
 * Runs an arrow-key combo minigame. A fixed pool of arrow objects cloned from a template shows a
 * random sequence, and the player must press the matching arrow keys in order. Update drives a
 * small state machine. When the time window runs out or the combo is finished, a coroutine fades
 * the arrows out, rewards a flawless combo, builds the next combo and fades the arrows back in.
 * The next combo's length comes from difficultyCurve and its time from timeCurve. Directions are
 * ints shared by input, generation, arrow rotation and the player IK pose: 0 up, 1 down, 2 left, 3
 * right. The game is won after totalSequences combos, which stores the annoyance in
 * GameStateManager and fires onGameComplete. It stops as lost when the annoyance slider reaches
 * 100.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;


public class ArrowComboManager : MonoBehaviour
{
    /// <summary>
    /// Invoked only on a win, after the annoyance level has been written back to GameStateManager.
    /// </summary>
    [SerializeField] private UnityEvent onGameComplete;
    [SerializeField] private TurbulanceTarget turbulanceTarget;

    /// <summary>
    /// Template arrow. Its parent's CanvasGroup is what FadeArrows fades, and its local position is
    /// the centre of every combo row. It is hidden once the pool has been cloned from it.
    /// </summary>
    [SerializeField]
    private GameObject dummyArrow;

    /// <summary>
    /// If none of these is ticked, GetRandomDirection returns -1. Arrows then keep their old
    /// rotation, and every key press counts as wrong because input keys are always 0 to 3.
    /// </summary>
    [Header("Supported Directions:")]
    [SerializeField]
    private bool upSupported = false;
    [SerializeField]
    private bool downSupported = false;
    [SerializeField]
    private bool rightSupported = false;
    [SerializeField]
    private bool leftSupported = false;

    /// <summary>
    /// Its x scale shows the fraction of the current combo's time that is left.
    /// </summary>
    [SerializeField]
    private Transform timeBar;
    /// <summary>
    /// Seeded from GameStateManager in Start. Wrong presses raise it, flawless combos lower it, and
    /// a value of 100 or more ends the game as lost.
    /// </summary>
    [SerializeField]
    private Slider annoyanceMeter;
    [SerializeField]
    private float rightInputAnnoyanceBonus = 20f;
    [SerializeField]
    private float wrongInputAnnoyancePenalty = 5f;
    /// <summary>
    /// Seconds taken off nextUpdateTime per wrong press, which shortens the live combo's window.
    /// </summary>
    [SerializeField]
    private float wrongInputTimePenalty = 0.5f;

    /// <summary>
    /// Size of the arrow pool. Every combo length is clamped to it.
    /// </summary>
    private int maxComboLength = 6;
    [SerializeField]
    private float deltaDisBetweenArrows = 0f;

    [SerializeField]
    private int totalSequences = 10;
    /// <summary>
    /// Evaluated at the sequence number and rounded up to give the arrow count. For example, 2.3
    /// becomes 3 arrows.
    /// </summary>
    [SerializeField]
    private AnimationCurve difficultyCurve;
    /// <summary>
    /// Evaluated at the sequence number to give the seconds allowed for that combo.
    /// </summary>
    [SerializeField]
    private AnimationCurve timeCurve;

    /// <summary>
    /// Per-second factor for the Lerp that turns playerIK toward the pose for the current arrow.
    /// </summary>
    [SerializeField]
    private float speed = 2f;
    

    [Header("Player IK Settings:")]
    [SerializeField]
    private Transform playerIK;
    [SerializeField]
    private Vector3 upArrowPlayerRotation;
    [SerializeField]
    private Vector3 downArrowPlayerRotation;
    [SerializeField]
    private Vector3 leftArrowPlayerRotation;
    [SerializeField]
    private Vector3 rightArrowPlayerRotation;


    
    /// <summary>
    /// Captured in Start. It is used as the IK target for any direction outside 0 to 3.
    /// </summary>
    private Quaternion defaultPlayerIKRotation;

    private List<InputArrow> arrows;
    /// <summary>
    /// Number of combos generated so far. Update compares it against totalSequences before starting
    /// each transition.
    /// </summary>
    private int currentSequence;

    /// <summary>
    /// Length of the live combo. currArrowIndex is the next arrow expected, and the two being equal
    /// means the combo is answered.
    /// </summary>
    private int currNumOfArrows;
    private int currArrowIndex;
    
    /// <summary>
    /// Start and end of the live combo's time window, used for the time bar.
    /// </summary>
    private float lastUpdateTime;
    private float nextUpdateTime;

    /// <summary>
    /// Starts at -1 so the first transition, when there is no combo yet and index and length are
    /// both 0, cannot pass the flawless-combo check.
    /// </summary>
    private int currWrongInputs = -1;

    /// <summary>
    /// UpdatePending asks for a new combo at once. Updating covers the fade coroutine, and Update
    /// skips input during it. Updated means a combo is live. GameComplete stops all play.
    /// </summary>
    private enum GameState
    {
        UpdatePending,
        Updating,
        Updated,
        GameComplete,
    };

    private GameState gameState;

    void Start()
    {
        annoyanceMeter.value = GameStateManager.currentAnnoyanceLevel;

        gameState = GameState.UpdatePending;
        currentSequence = 0;

        timeBar.localScale = new Vector3(0, 1, 1);

        // Each clone copies the template's parent, position and scale, gets a random direction,
        // and starts Disabled until a combo uses it.
        arrows = new List<InputArrow>(maxComboLength);
        for(int i = 0; i < maxComboLength; i++)
        {
            GameObject go = Instantiate(dummyArrow);
            go.transform.SetParent(dummyArrow.transform.parent);
            go.transform.position = dummyArrow.transform.position;
            go.transform.localScale = dummyArrow.transform.localScale;
            go.name = "Arrow" + i;
            arrows.Add(new InputArrow(GetRandomDirection(), go.transform));
            arrows[i].arrowState = InputArrow.State.Disabled;
        }

        // Hidden only after cloning, so the clones are not created inactive.
        dummyArrow.SetActive(false);

        defaultPlayerIKRotation = playerIK.localRotation;
    }

    void Update()
    {
        if (currArrowIndex < currNumOfArrows)
        {
            // Runs before the early return, so the IK keeps turning during fades and after the
            // game ends.
            playerIK.localRotation = Quaternion.Lerp(playerIK.localRotation, GetTargetIKRotation(arrows[currArrowIndex].direction), speed * Time.deltaTime);
        }
        

        // return if game is over or if it is currently updating
        if (gameState == GameState.GameComplete || gameState == GameState.Updating)
        {
            // Only the IK turn above runs in these states.
            return;
        }

        if (Time.time > nextUpdateTime || gameState == GameState.UpdatePending) // time to generate another arrow combo
        {
            // The check comes before the increment, so with totalSequences 10 the combos evaluated
            // at sequence numbers 1 to 10 are played, and the win fires on the transition after
            // the tenth.
            if(currentSequence >= totalSequences)
            {
                OnGameComplete(true);
                return;
            }

            // Set before the coroutine starts, so later frames return early until the callback
            // sets Updated in the middle of the fade.
            gameState = GameState.Updating;
            StartCoroutine(
                FadeInFadeOutArrows(() =>
                {
                    // Bonus only if the combo was answered in full with no wrong presses.
                    if(currWrongInputs == 0 && currArrowIndex == currNumOfArrows)
                    {
                        // Runs while the arrows are faded out, before the next combo replaces
                        // currWrongInputs and the index.
                        annoyanceMeter.value -= rightInputAnnoyanceBonus;
                    }
                    currentSequence++;

                    // A value that rounds below 1 makes GenerateCombo return without changing
                    // anything.
                    int arrowCount = (int)Mathf.Clamp(Mathf.Ceil(difficultyCurve.Evaluate(currentSequence)), 0, arrows.Count);

                    GenerateCombo(arrowCount);
                    lastUpdateTime = Time.time;
                    nextUpdateTime = Time.time + timeCurve.Evaluate(currentSequence);

                    gameState = GameState.Updated;
                },
                duration: 1f)
            );
        }
        else if(currArrowIndex < currNumOfArrows ) // play if the current arrow needs to be updated
        {
            // Reached only while time remains and arrows are still unanswered.
            int currInputKey = GetCurrentInputKey();
            if (currInputKey != -1)
            {
                if (currInputKey == arrows[currArrowIndex].direction)
                {
                    arrows[currArrowIndex].arrowState = InputArrow.State.Correct;
                }
                else
                {
                    arrows[currArrowIndex].arrowState = InputArrow.State.Wrong;
                    currWrongInputs++;

                    // This can push nextUpdateTime into the past, which ends the combo on the next
                    // frame.
                    nextUpdateTime -= wrongInputTimePenalty;
                    annoyanceMeter.value += wrongInputAnnoyancePenalty;
                    if(annoyanceMeter.value >= 100)
                    {
                        // The rest of this frame still runs, and the Updated block below is
                        // skipped because the state is now GameComplete.
                        OnGameComplete(false);
                    }
                }

                currArrowIndex++;
                if (currArrowIndex != currNumOfArrows)
                {
                    // No arrow is activated after the last one. The next frame then takes the else
                    // branch and requests a new combo.
                    arrows[currArrowIndex].arrowState = InputArrow.State.Active;
                }
            }
        }
        else
        {
            // Every arrow is answered, so the next combo starts on the next frame instead of
            // waiting for the timer.
            gameState = GameState.UpdatePending;
        }

        if (gameState == GameState.Updated) // update the progress bar
        {
            // Remaining time over total time. For example, with lastUpdateTime 10, nextUpdateTime
            // 14 and Time.time 11, the factor is 3/4 = 0.75.
            float factor = (nextUpdateTime - Time.time) / (nextUpdateTime - lastUpdateTime);
            timeBar.localScale = new Vector3(factor, 1, 1);
        }
    }

    private void OnGameComplete(bool playerWon)
    {
        gameState = GameState.GameComplete;

        if(playerWon)
        {
            GameStateManager.currentAnnoyanceLevel = annoyanceMeter.value;
            onGameComplete.Invoke();
        }
        else
        {
            Debug.Log("GameOver");
        }
    }

    /// <summary>
    /// Picks uniformly among the ticked directions. It draws an index below their count, then walks
    /// up, down, left and right, decrementing once per ticked direction until it hits -1. For
    /// example, with only up and right ticked and a draw of 1: up takes it to 0, down and left are
    /// skipped, right takes it to -1, and the result is 3.
    /// </summary>
    private int GetRandomDirection()
    {
        if (!upSupported && !downSupported && !leftSupported && !rightSupported)
            return -1;

        int validInputOptions = 0;
        if (upSupported)
            validInputOptions++;
        if (downSupported)
            validInputOptions++;
        if (leftSupported)
            validInputOptions++;
        if (rightSupported)
            validInputOptions++;

        int random = Random.Range(0, validInputOptions);

        if (upSupported)
            random--;
        if (random == -1)
            return 0;

        if (downSupported)
            random--;
        if (random == -1)
            return 1;

        if (leftSupported)
            random--;
        if (random == -1)
            return 2;

        if (rightSupported)
            random--;
        if (random == -1)
            return 3;

        return -1;
    }

    /// <summary>
    /// Each half takes duration/2. The callback runs while the arrows are fully transparent, so the
    /// rearrangement is not seen.
    /// </summary>
    private IEnumerator FadeInFadeOutArrows(UnityAction onTransitionAction, float duration = 1f )
    {
        yield return FadeArrows(false, duration/2f);
        onTransitionAction();
        yield return FadeArrows(true, duration/2f);
    }

    /// <summary>
    /// Steps alpha by frame time. Because the loop can end short of duration, the final assignment
    /// snaps alpha to exactly 0 or 1.
    /// </summary>
    private IEnumerator FadeArrows(bool enable, float duration = 0.5f)
    {
        CanvasGroup group = dummyArrow.transform.parent.gameObject.GetComponent<CanvasGroup>();

        for (float i = 0; i <= duration; i += Time.deltaTime)
        {
            if (enable)
            {
                group.alpha = (i / duration);
            }
            else
            {
                group.alpha = 1 - (i / duration);
            }
            yield return new WaitForEndOfFrame();
        }

        if (enable)
        {
            group.alpha = 1;
        }
        else
        {
            group.alpha = 0;
        }
    }

    private Quaternion GetTargetIKRotation(int direction)
    {
        switch (direction)
        {
            case 0:
                return Quaternion.Euler(upArrowPlayerRotation);
            case 1:
                return Quaternion.Euler(downArrowPlayerRotation);
            case 2:
                return Quaternion.Euler(leftArrowPlayerRotation);
            case 3:
                return Quaternion.Euler(rightArrowPlayerRotation);
            default:
                return defaultPlayerIKRotation;
        }
    }

    /// <summary>
    /// Spreads the arrows evenly and symmetrically about the template's x. For example, with 3
    /// arrows and a spacing of 2, baseOffset is 2 and the arrows land at x−2, x and x+2. The
    /// baseOffset check also avoids dividing by zero for a single arrow. The first arrow becomes
    /// Active, the rest Inactive, and unused pool arrows Disabled.
    /// </summary>
    private void GenerateCombo(int numOfArrows)
    {
        if (numOfArrows < 1 || numOfArrows > arrows.Count)
            return;

        currNumOfArrows = numOfArrows;

        float baseOffset = (numOfArrows - 1) * deltaDisBetweenArrows / 2;

        for (int i = 0; i < numOfArrows; i++)
        {
            Vector3 localPosition = dummyArrow.transform.localPosition;
            if (baseOffset != 0)
            {
                localPosition.x = Mathf.Lerp(
                    dummyArrow.transform.localPosition.x - baseOffset,
                    dummyArrow.transform.localPosition.x + baseOffset,
                    (float)i / (numOfArrows - 1)
                );
            }

            arrows[i].transform.localPosition = localPosition;
            if(i == 0)
            {
                arrows[i].arrowState = InputArrow.State.Active;
            }
            else
            {
                arrows[i].arrowState = InputArrow.State.Inactive;
            }

            arrows[i].UpdateDirection(GetRandomDirection());
        }

        for (int i = numOfArrows; i < arrows.Count; i++)
        {
            arrows[i].arrowState = InputArrow.State.Disabled;
        }

        currArrowIndex = 0;
        currWrongInputs = 0;
    }

    /// <summary>
    /// Checks keys in a fixed order, so if several arrows go down in the same frame only the first
    /// in that order counts.
    /// </summary>
    private int GetCurrentInputKey()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
            return 0;
        if (Input.GetKeyDown(KeyCode.DownArrow))
            return 1;
        if (Input.GetKeyDown(KeyCode.LeftArrow))
            return 2;
        if (Input.GetKeyDown(KeyCode.RightArrow))
            return 3;
        return -1;
    }

    /// <summary>
    /// One pooled arrow. Each assignment to arrowState fires a matching trigger on an Animator in
    /// the arrow's children, even when the state is unchanged, so that Animator must exist.
    /// </summary>
    private class InputArrow
    {
        public int direction;
        public Transform transform;
        private Renderer renderer;
        private State state;

        public State arrowState
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                
                switch (state)
                {
                    case State.Disabled:
                        transform.GetComponentInChildren<Animator>().SetTrigger("Disable");
                        break;
                    case State.Inactive:
                        transform.GetComponentInChildren<Animator>().SetTrigger("Enable");
                        break;
                    case State.Active:
                        transform.GetComponentInChildren<Animator>().SetTrigger("Active");
                        break;
                    case State.Wrong:
                        transform.GetComponentInChildren<Animator>().SetTrigger("Wrong");
                        break;
                    case State.Correct:
                        transform.GetComponentInChildren<Animator>().SetTrigger("Correct");
                        break;
                    default:
                        break;
                }
            }
        }


        public enum State
        {
            Disabled,
            Inactive,
            Active,
            Wrong,
            Correct
        };

        public InputArrow(int direction, Transform transform)
        {
            this.transform = transform;
            this.renderer = transform.gameObject.GetComponentInChildren<Renderer>();
            UpdateDirection(direction);
        }

        /// <summary>
        /// Sets world rotation about z. Any value outside 0 to 3, such as -1, stores the direction
        /// but leaves the old rotation.
        /// </summary>
        public void UpdateDirection(int direction)
        {
            // 0 - Up, 1 - Down, 2 - Left, 3 - Right
            this.direction = direction;

            switch (direction)
            {
                case 0:
                    transform.rotation = Quaternion.Euler(0, 0, 0);
                    break;
                case 1:
                    transform.rotation = Quaternion.Euler(0, 0, 180);
                    break;
                case 2:
                    transform.rotation = Quaternion.Euler(0, 0, 90);
                    break;
                case 3:
                    transform.rotation = Quaternion.Euler(0, 0, -90);
                    break;
                default:
                    break;
            }
        }

        public void SetColor(Color color)
        {
            renderer.material.color = color;
        }

        
    }
}
