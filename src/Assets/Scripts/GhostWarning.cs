using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a UI sequence warning about the ghost. Slides in, wiggles, then slides out.
/// </summary>
public class GhostWarning : MonoBehaviour
{
    /// <summary>Static flag indicating whether a ghost warning animation is currently playing.</summary>
    public static bool playingGhostWarningAnimation = false;

    [SerializeField] private GameObject textBackground;
    [SerializeField] private GameObject textGroup;

    // Define the off-screen starting positions for both the background and the message group.
    private Vector2 backgroundStart = new Vector2(-2022f, 154f);
    private Vector2 groupStart = new Vector2(-2047.593f, 170.8962f);

    // Define the off-screen ending positions for both elements.
    private Vector2 groupEnd = new Vector2(2047.593f, -170.8962f);

    // Define the center position (change these values to adjust the overlay position).
    private Vector2 center = new Vector2(0, 0);
    // Call this function to start the animation sequence.
    public void BeginAnimation()
    {
        // The flag is raised before pausing and is cleared only as the sequence's last step, so it
        // stays true for the whole run.
        playingGhostWarningAnimation = true;
        // Pause the game
        Time.timeScale = 0;
        // Initialize both elements to their off-screen positions.
        textBackground.GetComponent<RectTransform>().anchoredPosition = backgroundStart;
        textGroup.GetComponent<RectTransform>().anchoredPosition = groupStart;
        // The game is paused with timeScale 0, so every wait here uses realtime and
        // AnimatePosition uses unscaledDeltaTime; scaled timing would never advance.
        StartCoroutine(PlaySequence());
    }

    /// <summary>
    /// Timeline in real seconds: background in 0 to 0.75, group in 0.5 to 1.5, wiggle 1.5 to 2.5,
    /// group out 2.5 to 3.25, background out 3.0 to 3.75, resume at 4.0.
    /// </summary>
    private IEnumerator PlaySequence()
    {
        RectTransform bgRT = textBackground.GetComponent<RectTransform>();
        RectTransform groupRT = textGroup.GetComponent<RectTransform>();

        // Animate the background sliding into the center.
        StartCoroutine(AnimatePosition(bgRT, backgroundStart, center, 0.75f, EaseOutExpo));

        // Wait until the background is near the center before starting the group animation.
        yield return new WaitForSecondsRealtime(0.5f);

        // Animate the text group sliding into the center.
        StartCoroutine(AnimatePosition(groupRT, groupStart, center, 1f, EaseOutExpo));

        // Wait for the group's arrival.
        yield return new WaitForSecondsRealtime(1f);

        // Animate a quick wiggle for the text group: move right by 20.
        yield return StartCoroutine(AnimatePosition(groupRT, center, center + new Vector2(20f, 0), 1f, EaseOutCubic));

        // Animate the text group sliding out off-screen (faster than its entry).
        StartCoroutine(AnimatePosition(groupRT, groupRT.anchoredPosition, groupEnd, 0.75f, EaseInExpo));

        // Wait until the group finishes its exit to start the background animation.
        yield return new WaitForSecondsRealtime(0.5f);

        // Animate the background sliding out.
        StartCoroutine(AnimatePosition(bgRT, center, new Vector2(2022f, -154), 0.75f, EaseInExpo));

        // This outlasts the 0.75 s background exit, which must finish before SetActive(false)
        // below stops this object's coroutines.
        yield return new WaitForSecondsRealtime(1f);
        // Sets timeScale to 1 rather than to whatever value it had before the pause.
        Time.timeScale = 1;
        // End the animation
        gameObject.SetActive(false);
        playingGhostWarningAnimation = false;
    }

    /// <summary>
    /// t stays in [0, 1) inside the loop, and the last frame can stop short of the end, so the
    /// final assignment snaps to `to`. With a duration of zero or less, the loop is skipped and the
    /// target jumps straight to `to`.
    /// </summary>
    private IEnumerator AnimatePosition(RectTransform target, Vector2 from, Vector2 to, float duration, Func<float, float> easing)
    {
        float elapsed = 0f;
        while (elapsed < duration)
        {
            float t = elapsed / duration;
            float easedT = easing(t);
            // Use LerpUnclamped to allow for any overshoot or backward motion, if desired.
            target.anchoredPosition = Vector2.LerpUnclamped(from, to, easedT);
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        target.anchoredPosition = to;
    }

    // Easing functions:
    private float EaseOutExpo(float t) => (t == 1) ? 1 : 1 - Mathf.Pow(2, -10 * t);
    /// <summary>
    /// At t = 0 this returns exactly 0, where the formula alone would give 2^-10, about 0.001.
    /// </summary>
    private float EaseInExpo(float t) => (t != 0) ? Mathf.Pow(2, 10 * (t - 1)) : 0;
    private float EaseOutCubic(float t) => 1 - Mathf.Pow(1 - t, 3);
}
