/*
 * Toggles On and animates, optionally auto-returning via InstaToggle; returns false while busy.
 */
using UnityEngine;

public class InteractableButton : Interactable
{

    public override bool Activate(bool use)
    {
        if(InUse)
        {
            return false;
        }

        On = !On;
        StartCoroutine(Animate(instaToggle: InstaToggle));

        return true;
    }

}
