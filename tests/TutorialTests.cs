/*
 * Loads the mouse and keyboard tutorials and the cut scene, counting each raise of the scene's
 * done event, and checks the colours and interactability the tutorials give their keys. Tests
 * click buttons directly or press keys through Play.Key, read colours through Serializer, and
 * assert that done fires only after the last key or the full duration, and once.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    private int completions;

    /// <summary>
    /// The listener is added after Play.Load's first frame.
    /// </summary>
    private T Load<T>(string name) where T : MonoBehaviour
    {
        Scene scene = Play.Load(name);
        scene.done.AddListener(() => completions++);
        return scene.Get<T>();
    }

    [Fact]
    public void MouseTutorialButtonsPulseUntilClickedAndTheLastCompletesIt()
    {
        MouseTutorial tutorial = Load<MouseTutorial>("mouse-tutorial");
        Button[] buttons = Serializer.Get<Button[]>(tutorial, "keys");
        Image last = buttons[2].GetComponent<Image>();
        Color before = last.color;
        // 0.2 s is 12 frames; the third button's colour must have changed by then, showing it
        // pulses before being clicked.
        Play.Seconds(0.2f);
        Assert.NotEqual(before, last.color);

        buttons[0].Click();
        buttons[1].Click();
        Play.Seconds(0.2f);
        Assert.Equal(Serializer.Get<Color>(tutorial, "completedColor"), buttons[0].GetComponent<Image>().color);
        // A clicked button shows completedColor and is no longer interactable.
        Assert.False(buttons[0].IsInteractable());
        Assert.Equal(0, completions);
        buttons[2].Click();
        Assert.Equal(1, completions);
    }

    [Fact]
    public void MouseTutorialCountsASecondClickOnADoneButtonNoMore()
    {
        Button[] buttons = Serializer.Get<Button[]>(Load<MouseTutorial>("mouse-tutorial"), "keys");
        buttons[0].Click();
        buttons[0].Click();
        buttons[1].Click();
        // Three clicks, one repeated on a done button, do not complete; only a click on the third
        // button does.
        Assert.Equal(0, completions);
        buttons[2].Click();
        Assert.Equal(1, completions);
    }

    [Fact]
    public void KeyboardTutorialTakesLeftUpRightDownInTurn()
    {
        KeyboardTutorial tutorial = Load<KeyboardTutorial>("keyboard-tutorial");
        Image[] keys = Serializer.Get<Image[]>(tutorial, "keys");
        KeyCode[] order = { KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow };
        for (int i = 0; i < order.Length; i++)
        {
            Color before = keys[i].color;
            // Each awaited key changes colour within 12 frames before it is pressed.
            Play.Seconds(0.2f);
            Assert.NotEqual(before, keys[i].color);
            Assert.Equal(0, completions);
            // Play.Key presses and runs one frame, after which the key must already show
            // completedColor.
            Play.Key(order[i]);
            Assert.Equal(Serializer.Get<Color>(tutorial, "completedColor"), keys[i].color);
        }
        Assert.Equal(1, completions);
    }

    [Fact]
    public void KeyboardTutorialIgnoresAnyKeyButTheAwaitedOne()
    {
        KeyboardTutorial tutorial = Load<KeyboardTutorial>("keyboard-tutorial");
        Image[] keys = Serializer.Get<Image[]>(tutorial, "keys");
        Play.Key(KeyCode.DownArrow);
        Play.Key(KeyCode.UpArrow);
        Play.Key(KeyCode.RightArrow);
        Assert.NotEqual(Serializer.Get<Color>(tutorial, "completedColor"), keys[0].color);
        // Up was pressed before left, yet the second key stays in remainingColor: presses out of
        // turn are not stored for later.
        Assert.Equal(Serializer.Get<Color>(tutorial, "remainingColor"), keys[1].color);
        Play.Key(KeyCode.LeftArrow);
        Assert.Equal(Serializer.Get<Color>(tutorial, "completedColor"), keys[0].color);
    }

    [Fact]
    public void CutSceneCompletesOnceAfterItsDuration()
    {
        float duration = Serializer.Get<float>(Load<CutSceneManager>("cutscene"), "duration");
        Play.Seconds(duration - 0.1f);
        Assert.Equal(0, completions);
        Play.Seconds(0.2f);
        Assert.Equal(1, completions);
        // A whole further duration brings no second completion.
        Play.Seconds(duration);
        Assert.Equal(1, completions);
    }
}
