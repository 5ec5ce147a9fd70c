// Stand-in for the sound library (ZObject sounds, ZHandle voices). There is no audio device here, so
// Play prints one line (sound, where, volume, pitch) and returns a handle; Stop prints one line and
// ends that handle. A null sound or handle does nothing.
using System;
using UnityEngine;

public class ZObject : UnityEngine.Object
{
}

public class ZHandle
{
    internal ZObject sound;
    internal bool playing = true;
}

public static class ZObjectMethods
{
    public static ZHandle Play(ZObject sound, Transform origin, float volume = 1, float pitch = 1) =>
        Play(sound, origin == null ? "-" : origin.name + " " + origin.position, volume, pitch);

    public static ZHandle Play(ZObject sound, Vector3 position, float volume = 1, float pitch = 1) =>
        Play(sound, position.ToString(), volume, pitch);

    static ZHandle Play(ZObject sound, string where, float volume, float pitch)
    {
        if (sound == null) return null;
        Console.WriteLine($"Sound {sound.name} at {where}, volume {volume}, pitch {pitch}");
        return new ZHandle { sound = sound };
    }
}

public static class ZHandleMethods
{
    public static void Stop(ZHandle handle)
    {
        if (handle == null || !handle.playing) return;
        handle.playing = false;
        Console.WriteLine($"Sound {handle.sound.name} stopped");
    }
}
