/*
 * Scales this object between zero and one over popTime with LeanTween. Start plays the first pop
 * after startDelay, Pop replays it at once, and popHide shrinks the object and then deactivates
 * it.
 */
using UnityEngine;

/// <summary>
/// Scales a UI element in from nothing, after startDelay when it first shows.
/// </summary>
public class PopVisible : MonoBehaviour
{
    public float startDelay;
    private float popTime = 0.3f;

    void Start()
    {
        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, popTime).setDelay(startDelay).setEase(LeanTweenType.easeOutQuad);
    }

    public void Pop()
    {
        // Cancelling first stops a running popHide, whose completion would otherwise deactivate
        // the object in the middle of the pop.
        LeanTween.cancel(gameObject);
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, popTime).setEase(LeanTweenType.easeOutQuad);
    }

    public void popHide()
    {
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, Vector3.zero, popTime).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
