/*
 * Plays a configured alert clip at the target position each time the game's SpawnScouts method
 * finishes, through a Harmony postfix. A configured volume of exactly 0 turns the sound off;
 * otherwise the clip comes from Init.GetAudioClip, which may fall back to the built-in default
 * name.
 */
using HarmonyLib;
using UnityEngine;

[HarmonyPatch(typeof(AIDirectorChunkEventComponent))]
[HarmonyPatch("SpawnScouts")]
public class AIDirectorChunkEventComponentPatch
{
    /// <summary>
    /// Harmony binds targetPos by name to the patched method's parameter of the same name.
    /// </summary>
    public static void Postfix(Vector3 targetPos)
    {
        if (Init.GetSpawnScoutsVolume() == 0)
        {
            Log.Out("[WelneNia] AIDirectorChunkEventComponentPatch: Volume is 0, skipping sound playback.");
            return;
        }

        Log.Out("[WelneNia] AIDirectorChunkEventComponentPatch: Postfix called for SpawnScouts.");
        AudioClip clip = Init.GetAudioClip(Init.GetSpawnScoutsSound(), "siren-12418", "SpawnScouts");
        if (clip != null)
        {
            Log.Out($"[WelneNia] AIDirectorChunkEventComponentPatch: Playing audio clip '{Init.GetSpawnScoutsSound()}'.");
            Init.PlaySoundAtPosition(clip, targetPos, Init.GetSpawnScoutsVolume());
        }
        else
        {
            Log.Error($"[WelneNia] AIDirectorChunkEventComponentPatch: AudioClip '{Init.GetSpawnScoutsSound()}' not found in AssetBundle.");
        }
    }
}
