/*
 * Pulses an Image's alpha for as long as the object is enabled. Enabling starts from fully
 * transparent and fades in, and each finished fade starts the opposite one. Disabling stops both
 * fades and leaves the image opaque.
 */
using UnityEngine;
using UnityEngine.UI;

// fade in/out effect
public class FadeController : MonoBehaviour
{
    public float fadeOutTime = 1f;
    public float fadeInTime = 1f;

    Image image;
    public Coroutine CoLoopFade { get; private set; }
    Coroutine coFadeOut = null;
    public Coroutine coFadeIn;
    System.Collections.IEnumerator CoFadeIn()
    {
        Color tempColor = image.color;
        while (tempColor.a < 1f)
        {
            // Alpha rises by deltaTime/fadeInTime each frame, so fadeInTime is the number of
            // seconds for a full 0-to-1 fade. At 60 fps with 1 second, that is about 0.0167 per
            // frame, roughly 60 frames.
            tempColor.a += Time.deltaTime / fadeInTime;
            image.color = tempColor;
            if (tempColor.a >= 1f)
                tempColor.a = 1f;

            yield return null;
        }
        if (coFadeOut != null)
        {
            StopCoroutine(coFadeOut);
        }
        coFadeOut = StartCoroutine(CoFadeOut());
    }

    System.Collections.IEnumerator CoFadeOut()
    {
        Color tempColor = image.color;
        while (tempColor.a > 0f)
        {
            // Same stepping in reverse, with fadeOutTime as the seconds for a full 1-to-0 fade.
            tempColor.a -= Time.deltaTime / fadeOutTime;
            image.color = tempColor;
            if (tempColor.a <= 0f) // (OR)색이 없어질 때까지 
                tempColor.a = 0f;

            yield return null;
        }
        if (coFadeIn != null)
        {
            StopCoroutine(coFadeIn);
        }
        coFadeIn = StartCoroutine(CoFadeIn());
    }
    private void OnEnable()
    {
        if (image == null)
        {
            // The Image is fetched on the first enable; OnDisable relies on this having happened.
            image = gameObject.GetComponent<Image>();
        }
        Color endColor = image.color;
        endColor.a = 0f;
        image.color = endColor;
        // Any running fade is stopped first, so enabling again never leaves two fades changing the
        // alpha at once.
        if (coFadeOut != null)
        {
            StopCoroutine(coFadeOut);
        }
        if (coFadeIn != null)
        {
            StopCoroutine(coFadeIn);
        }
        coFadeIn = StartCoroutine(CoFadeIn());
    }

    private void OnDisable()
    {
        Color endColor = image.color;
        endColor.a = 1f;
        image.color = endColor;
        if (coFadeOut != null)
        {
            StopCoroutine(coFadeOut);
        }
        if (coFadeIn != null)
        {
            StopCoroutine(coFadeIn);
        }
    }
}
