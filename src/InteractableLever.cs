/*
 * Each activation flips On and plays one Animate pass, with no auto-return.
 */
using UnityEngine;

public class InteractableLever : Interactable
{
    public override bool Activate(bool use)
    {
        if (InUse)
        {
            return false;
        }

        On = !On;
        StartCoroutine(Animate());

        return true;
    }

}
