/*
 * Drives switch and credits animations from UI events. Each toggle handler flips its own static
 * flag and sets the animator's "on" parameter to the new value. Because the flags are static,
 * every instance shares them. The credits scroll plays at normal speed until any key is pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UiAnimationManager : MonoBehaviour
{
    /// <summary>
    /// Tracks the switch state here, not the animator's.
    /// </summary>
    public static bool ToggleFullscreen_Switch_is_on = false;
    public void ToggleFullscren_SwitchOn(Animator animator)
    {
        ToggleSwitchOn(animator, !ToggleFullscreen_Switch_is_on);
        ToggleFullscreen_Switch_is_on = !ToggleFullscreen_Switch_is_on;
    }

    public static bool ToggleAutostart_is_on = false;
    public void ToggleAutostart_SwitchOn(Animator animator)
    {
        ToggleSwitchOn(animator, !ToggleAutostart_is_on);
        ToggleAutostart_is_on = !ToggleAutostart_is_on;
    }

    /// <summary>
    /// Sets the animator's "on" parameter.
    /// </summary>
    public static void ToggleSwitchOn(Animator animator, bool set_on)
    {
        animator.SetBool("on", set_on);
    }

    public void PlayCreditsScreenScroll(Animator animator)
    {
        animator.speed = 1f;
        animator.Play("Scroll");
        StartCoroutine(StopCreditsScreenScroll(animator));
    }

    /// <summary>
    /// Runs until the first key press after the scroll starts.
    /// </summary>
    private IEnumerator StopCreditsScreenScroll(Animator animator)
    {
        // Raising speed to 100 makes the rest of the scroll play out almost at once rather than
        // stopping it.
        yield return new WaitUntil(() => UnityEngine.Input.anyKeyDown);
        animator.speed = 100;
    }
}
