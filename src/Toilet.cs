/*
 * Flush toggle: activation plays the sound and a short-lived particle effect and drives blend
 * shape 0 up to full over animationTime. It then holds half a second, stops the sound, drives the
 * shape back down and accepts activation again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Toilet : Entity
{

    public float animationTime = 1;
    public GameObject FlushPar;
    public ZObject FlushSound;
    public SkinnedMeshRenderer Skin;

    bool locked;

    public override bool Activate(bool use = true)
    {
        if (locked)
        {
            return false;
        }

        locked = true;
        StartCoroutine(FlushCo());
        return true;
    }

    IEnumerator FlushCo()
    {
        var Handle = ZObjectMethods.Play(FlushSound, transform.position, 1, 1);

        float timer = 0;

        if (FlushPar != null)
        {
            Destroy(Instantiate(FlushPar, transform.position + Vector3.up*2, Quaternion.Euler(90,0,0)), 5);
        }

        while (timer < animationTime)
        {
            timer += Time.deltaTime;
            // The timer advances before the weight is set, so the last frame can pass 100
            // slightly; for example, a timer of 1.01 with animationTime 1 gives 101.
            Skin.SetBlendShapeWeight(0, 100 * timer / animationTime);
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        ZHandleMethods.Stop(Handle);

        while (timer > 0)
        {
            timer -= Time.deltaTime;
            Skin.SetBlendShapeWeight(0, 100 * timer / animationTime);
            yield return null;
        }
        locked = false;
    }

}
