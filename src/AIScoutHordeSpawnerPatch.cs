/*
 * Plays an alert clip when spawnHordeNear runs, but only if a horde exists that can still spawn
 * more. The prefix runs first, makes sure the command has a horde, and records whether spawning
 * can continue in Harmony's per-call __state. The postfix reads that flag after the original
 * method and plays the sound at the target. Both halves return early when the configured volume is
 * 0.
 */
using HarmonyLib;
using UnityEngine;

[HarmonyPatch(typeof(AIScoutHordeSpawner))]
[HarmonyPatch("spawnHordeNear")]
public class AIScoutHordeSpawnerPatch
{
    private static bool ShouldSkip()
    {
        if (Init.GetSpawnHordeNearVolume() == 0)
        {
            Log.Out("[WelneNia] AIScoutHordeSpawnerPatch: Volume is 0, skipping sound playback.");
            return true;
        }
        return false;
    }

    public static void Prefix(AIScoutHordeSpawner __instance, World world, AIScoutHordeSpawner.ZombieCommand command, Vector3 target, ref bool __state)
    {
        // When skipped, __state keeps its default of false and the postfix skips too, so the
        // command's horde is not touched.
        if (ShouldSkip()) return;

        if (command.Horde == null)
        {
            AIDirectorChunkEventComponent component = world.GetAIDirector().GetComponent<AIDirectorChunkEventComponent>();
            command.Horde = component.CreateHorde(target);
        }

        // The flag is taken before the original method runs, so the postfix acts on the horde's
        // state as it was on entry, not after spawning.
        __state = command.Horde != null && command.Horde.canSpawnMore;
    }

    public static void Postfix(AIScoutHordeSpawner __instance, World world, AIScoutHordeSpawner.ZombieCommand command, Vector3 target, bool __state)
    {
        if (ShouldSkip()) return;

        Log.Out("[WelneNia] AIScoutHordeSpawnerPatch: Postfix called for spawnHordeNear.");

        if (__state)
        {
            AudioClip clip = Init.GetAudioClip(Init.GetSpawnHordeNearSound(), "halloween-impact-05-93808", "SpawnHordeNear");
            if (clip != null)
            {
                Log.Out($"[WelneNia] AIScoutHordeSpawnerPatch: Playing audio clip '{Init.GetSpawnHordeNearSound()}'.");
                Init.PlaySoundAtPosition(clip, target, Init.GetSpawnHordeNearVolume());
            }
            else
            {
                Log.Error($"[WelneNia] AIScoutHordeSpawnerPatch: AudioClip '{Init.GetSpawnHordeNearSound()}' not found in AssetBundle.");
            }
        }
        else
        {
            Log.Out("[WelneNia] AIScoutHordeSpawnerPatch: Cannot spawn more, Horde is null or cannot spawn more.");
        }
    }
}
