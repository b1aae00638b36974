/*
 * Picks one clip at random from an array, returning null for a null or empty array.
 */
using UnityEngine;
using System;

public static class AudioHelper
{
    public static AudioClip Random(AudioClip[] clips)
    {
        if (clips == null || clips.Length == 0)
        {
            return null;
        }

        return clips.Length > 1 ? clips[UnityEngine.Random.Range(0, clips.Length)] : clips[0];
    }
}
