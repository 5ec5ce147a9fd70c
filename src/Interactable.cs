/*
 * Shared base for switches that toggle an On state, tween a target object to the matching pose and
 * then run the InteractionResult on the same GameObject. Subclasses flip On and start Animate.
 * InUse stays true for the whole run, so Activate can refuse overlapping uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(InteractionResult))]
public class Interactable : Entity
{ 
    public enum AnimationType { Move, Rotate}

    protected InteractionResult OnInteract;

    public bool InUse { get; protected set; } = false;
    public bool InstaToggle;
    public float InstaToggleDelay;
    public bool InstaToggleSkipExecute;
    /// <summary>
    /// Both waits are cached on first use, so changing AnimateDuration or InstaToggleDelay
    /// afterwards has no effect.
    /// </summary>
    private WaitForSeconds _toggleWait;

    public bool On { get; protected set; } = false;

    ///// ANIMATION PARAMETERS /////
    public ZObject SoundEffect;
    public GameObject AnimateTarget;
    public float AnimateDuration;
    public AnimationType AnimateType;

    public Vector3 AnimatePosFrom;
    public Vector3 AnimatePosTo;

    public Vector3 AnimateRotationFrom;
    public Vector3 AnimateRotationTo;
    private WaitForSeconds _animateWait;

    private void Awake()
    {
        OnInteract = GetComponent<InteractionResult>();
    }

    ///// ANIMATION /////
    protected IEnumerator Animate(bool instaToggle = false, bool skipExecute = false)
    {
        InUse = true;

        if (SoundEffect != null)
        {
            ZObjectMethods.Play(SoundEffect, transform);
        }

        switch(AnimateType)
        {
            case AnimationType.Move:
                // On being true tweens to the To pose; false tweens back to the From pose.
                LeanTween.moveLocal(AnimateTarget, On ? AnimatePosTo : AnimatePosFrom, AnimateDuration);
                break;
            case AnimationType.Rotate:
                LeanTween.rotateLocal(AnimateTarget, On ? AnimateRotationTo : AnimateRotationFrom, AnimateDuration);
                break;
        }

        if (_animateWait == null)
        {
            _animateWait = new WaitForSeconds(AnimateDuration);
        }
        yield return _animateWait;

        if (!skipExecute && OnInteract != null)
        {
            // The result runs to completion before any auto-return starts.
            yield return StartCoroutine(OnInteract.Execute());
        }

        if (instaToggle)
        {
            if (InstaToggleDelay > 0)
            {
                if (_toggleWait == null)
                {
                    _toggleWait = new WaitForSeconds(InstaToggleDelay);
                }
                yield return _toggleWait;
            }
            On = !On;
            // The return pass uses the default instaToggle of false, so it ends after one more run
            // and only then clears InUse; InstaToggleSkipExecute decides whether the result fires
            // again.
            StartCoroutine(Animate(skipExecute: InstaToggleSkipExecute));
        }
        else
        {
            InUse = false;
        }
    }

}
