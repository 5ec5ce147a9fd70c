// Stand-in for the LeanTween tweening library: moveLocal and rotateLocal move a target's local
// position or local euler angles linearly, frame by frame, from where they are to the goal.
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    static Runner runner;

    public static void moveLocal(GameObject target, Vector3 to, float time) => Add(target.transform, to, time, false);
    public static void rotateLocal(GameObject target, Vector3 to, float time) => Add(target.transform, to, time, true);

    static void Add(Transform target, Vector3 to, float time, bool rotate)
    {
        if (runner == null)
        {
            runner = new GameObject("LeanTween").AddComponent<Runner>();
        }
        var from = rotate ? target.localEulerAngles : target.localPosition;
        runner.tweens.Add((target, from, to, time, rotate, 0f));
    }

    class Runner : MonoBehaviour
    {
        internal readonly List<(Transform target, Vector3 from, Vector3 to, float time, bool rotate, float elapsed)> tweens =
            new List<(Transform, Vector3, Vector3, float, bool, float)>();

        void Update()
        {
            for (int i = tweens.Count - 1; i >= 0; i--)
            {
                var tween = tweens[i];
                tween.elapsed += Time.deltaTime;
                var value = Vector3.Lerp(tween.from, tween.to, tween.time > 0 ? tween.elapsed / tween.time : 1);
                if (tween.rotate) tween.target.localEulerAngles = value;
                else tween.target.localPosition = value;
                if (tween.elapsed >= tween.time) tweens.RemoveAt(i);
                else tweens[i] = tween;
            }
        }
    }
}
