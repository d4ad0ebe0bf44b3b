/*
 * Plays the wandering-horde alert clip at the horde's start position as soon as an
 * AIWanderingHordeSpawner is built through the eight-argument constructor listed in the attribute.
 * The sound fires once per spawner construction, not once per zombie, and a configured volume of 0
 * disables it.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

[HarmonyPatch(typeof(AIWanderingHordeSpawner))]
[HarmonyPatch(MethodType.Constructor)]
[HarmonyPatch(new System.Type[] { typeof(AIDirector), typeof(AIWanderingHordeSpawner.SpawnType), typeof(AIWanderingHordeSpawner.HordeArrivedDelegate), typeof(List<AIDirectorPlayerState>), typeof(ulong), typeof(Vector3), typeof(Vector3), typeof(Vector3) })]
public class AIWanderingHordeSpawnerPatch
{
    // _startPos is bound by name to the constructor's parameter of the same name.
    public static void Postfix(AIWanderingHordeSpawner __instance, Vector3 _startPos)
    {
        if (Init.GetWanderingHordeVolume() == 0)
        {
            Log.Out("[WelneNia] AIWanderingHordeSpawnerPatch: Volume is 0, skipping sound playback.");
            return;
        }

        Log.Out("[WelneNia] AIWanderingHordeSpawnerPatch: Postfix called for constructor.");
        AudioClip clip = Init.GetAudioClip(Init.GetWanderingHordeSound(), "biodynamic-impact-braam-tonal-dark-184276", "WanderingHorde");
        if (clip != null)
        {
            Log.Out($"[WelneNia] AIWanderingHordeSpawnerPatch: Playing audio clip '{Init.GetWanderingHordeSound()}'.");
            Init.PlaySoundAtPosition(clip, _startPos, Init.GetWanderingHordeVolume());
        }
        else
        {
            Log.Error($"[WelneNia] AIWanderingHordeSpawnerPatch: AudioClip '{Init.GetWanderingHordeSound()}' not found in AssetBundle.");
        }
    }
}
