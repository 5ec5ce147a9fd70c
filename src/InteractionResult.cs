/*
 * Runs a configured action when an Interactable finishes its animation. Execute picks the private
 * method whose name matches the Method enum value and calls it through MonoBehaviour.Invoke, so
 * each enum member other than None must match a method name here exactly. ExecuteAfterDelay
 * instead plays DelayForSound, waits DelayLength, stops that sound and then calls DelayMethod the
 * same way. InvokeMethodOnObject calls a public parameterless method on another component, found
 * once by reflection in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class InteractionResult : MonoBehaviour
{
    public enum Methods
    {
        None,
        ShipControllerToggleTurnLeft,
        ShipControllerToggleTurnRight,
        ShipControllerToggleForward,
        ShipControllerToggleBackward,
        ShipControllerToggleRollLeft,
        ShipControllerToggleRollRight,
        TweenMoveObjectToggle,
        TweenRotateObjectToggle,
        InvokeMethodOnObject,
        ExecuteAfterDelay
    }

    public ZObject ResultSound;
    public Transform ResultSoundOrigin;
    public Methods Method;

    public ZObject DelayForSound;
    public Transform DelaySoundOrigin;
    public float DelayLength;
    public Methods DelayMethod;

    public GameObject TweenTarget;
    public bool TweenTargetActive;
    public float TweenDuration;
    public Interactable.AnimationType TweenType;
    public Vector3 TweenFrom;
    public Vector3 TweenTo;

    public GameObject InvokeTarget;
    public string InvokeTypeName;
    public string InvokeMethodName;
    /// <summary>
    /// May be assigned from code before Awake; Awake only builds it from the three Invoke fields
    /// while it is still null.
    /// </summary>
    public Action InvokeAction;

    ///// INTERNAL FUNCTIONS /////
    public void Awake()
    {
        if (InvokeAction == null)
        {
            SetInvokeAction();
        }
    }

    public IEnumerator Execute()
    {
        if (Method != Methods.None)
        {
            if(Method == Methods.ExecuteAfterDelay)
            {
                yield return StartCoroutine(ExecuteAfterDelay());
            }
            else
            {
                if (ResultSound != null)
                {
                    ZObjectMethods.Play(ResultSound, ResultSoundOrigin);
                }

                // The enum name is the method name, so Methods.TweenMoveObjectToggle invokes
                // TweenMoveObjectToggle.
                Invoke(Method.ToString(), 0);
            }
        }
    }

    ///// RESULT FUNCTIONS /////
    private void ShipControllerToggleTurnLeft()
    {
        // Each ShipController toggle flips one flag on the ShipController singleton, so two
        // executions cancel out.
        ShipController.Instance.TurnLeft = !ShipController.Instance.TurnLeft;
    }

    private void ShipControllerToggleTurnRight()
    {
        ShipController.Instance.TurnRight = !ShipController.Instance.TurnRight;
    }

    private void ShipControllerToggleForward()
    {
        ShipController.Instance.MoveForward = !ShipController.Instance.MoveForward;
    }

    private void ShipControllerToggleBackward()
    {
        ShipController.Instance.MoveBackward = !ShipController.Instance.MoveBackward;
    }

    private void ShipControllerToggleRollLeft()
    {
        ShipController.Instance.RollLeft = !ShipController.Instance.RollLeft;
    }

    private void ShipControllerToggleRollRight()
    {
        ShipController.Instance.RollRight = !ShipController.Instance.RollRight;
    }

    private void TweenMoveObjectToggle()
    {
        // TweenTargetActive records which end the target is at: starting false, the first call
        // tweens to TweenTo and the second back to TweenFrom.
        LeanTween.moveLocal(TweenTarget, TweenTargetActive ? TweenFrom : TweenTo, TweenDuration);
        TweenTargetActive = !TweenTargetActive;
    }

    private void TweenRotateObjectToggle()
    {
        LeanTween.rotateLocal(TweenTarget, TweenTargetActive ? TweenFrom : TweenTo, TweenDuration);
        TweenTargetActive = !TweenTargetActive;
    }

    private void InvokeMethodOnObject()
    {
        // Does nothing if no Action was built or assigned.
        InvokeAction?.Invoke();
    }

    private void SetInvokeAction()
    {
        // All three settings are needed; GetComponent with a string looks the component up by its
        // type name.
        if (InvokeTarget != null && InvokeTypeName != "" && InvokeMethodName != "")
        {
            var component = InvokeTarget.GetComponent(InvokeTypeName);
            if(component != null)
            {
                // Only a public instance method is found; CreateDelegate to Action also requires
                // no parameters and a void return, and gives null for any other.
                var methodInfo = component.GetType().GetMethod(InvokeMethodName, BindingFlags.Instance | BindingFlags.Public);
                if (methodInfo != null)
                {
                    InvokeAction = (Action)Delegate.CreateDelegate(typeof(Action), component, methodInfo, false);
                    if (InvokeAction == null)
                    {
                        Debug.LogFormat("Could not convert the method '{0}' in the class '{1} into an Action", InvokeMethodName, InvokeTypeName);
                    }
                }
            }
        }
    }

    private IEnumerator ExecuteAfterDelay()
    {
        var soundHandle = ZObjectMethods.Play(DelayForSound, DelaySoundOrigin);

        yield return new WaitForSeconds(DelayLength);

        // The delay sound is stopped after DelayLength even if it has not finished.
        ZHandleMethods.Stop(soundHandle);

        if (ResultSound != null)
        {
            ZObjectMethods.Play(ResultSound, ResultSoundOrigin);
        }

        // DelayMethod is dispatched by name the same way as Method.
        Invoke(DelayMethod.ToString(), 0);
    }
}
