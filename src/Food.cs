/*
 * Food item that, when activated, glides toward a point just in front of the camera over
 * animationTime, then spawns its effect, plays its sound and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Food : Entity
{
    /*
     * Simple Food Item: Can be picked up and activated. 
     */

    public float animationTime = 1;
    public GameObject ConsumeEffect;
    public ZObject ConsumeSound;

    bool locked;

    /// <summary>
    /// The lock is never cleared because the object is destroyed at the end, so a second activation
    /// returns false.
    /// </summary>
    public override bool Activate(bool use = true)
    {
        if (locked)
        {
            return false;
        }

        locked = true;
        StartCoroutine(EatAnimCo());
        return true;
    }

    IEnumerator EatAnimCo()
    {
        float timer = 0;
        Vector3 origin = this.transform.position;

        while (timer < animationTime)
        {
            // The target is recomputed every frame, so the food follows the moving camera.
            var target = PlayerMovement.Instance.cam.position + PlayerMovement.Instance.cam.forward * 0.6f;
            this.transform.position = Vector3.Lerp(origin, target, timer / animationTime);
            timer += Time.deltaTime;
            yield return null;
        }

        if(ConsumeEffect != null)
        {
            Destroy(Instantiate(ConsumeEffect, this.transform.position, Quaternion.identity),5);
        }

        ZObjectMethods.Play(ConsumeSound, this.transform.position, 1, 1);

        Destroy(gameObject);

    }

}
