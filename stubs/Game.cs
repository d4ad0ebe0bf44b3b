// Stand-in for the game's own types that the mod calls (the game can't be had here): a plain
// console log, and a world whose AI director spawns scouts and hordes by printing a line each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public interface IModApi
{
    void InitMod(Mod _modInstance);
}

public class Mod
{
}

public static class Log
{
    public static void Out(string _text) => Console.WriteLine("INF " + _text);
    public static void Warning(string _text) => Console.WriteLine("WRN " + _text);
    public static void Error(string _text) => Console.WriteLine("ERR " + _text);
}

public class World
{
    private readonly AIDirector aiDirector;

    public World(AIDirector _aiDirector) => aiDirector = _aiDirector;

    public AIDirector GetAIDirector() => aiDirector;
}

public class AIDirector
{
    private readonly object[] components;

    public AIDirector(params object[] _components) => components = _components;

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class AIDirectorPlayerState
{
}

public class Horde
{
    public bool canSpawnMore;
}

public class AIDirectorChunkEventComponent
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SpawnScouts(Vector3 targetPos) => Log.Out("Game: scouts spawned toward " + targetPos);

    public Horde CreateHorde(Vector3 _pos) => new Horde { canSpawnMore = true };
}

public class AIScoutHordeSpawner
{
    public class ZombieCommand
    {
        public Horde Horde;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void spawnHordeNear(World world, ZombieCommand command, Vector3 target)
    {
        if (command.Horde == null)
        {
            command.Horde = world.GetAIDirector().GetComponent<AIDirectorChunkEventComponent>().CreateHorde(target);
        }

        if (command.Horde.canSpawnMore)
        {
            Log.Out("Game: scout horde spawned near " + target);
            command.Horde.canSpawnMore = false;
        }
    }
}

public class AIWanderingHordeSpawner
{
    public enum SpawnType
    {
    }

    public delegate void HordeArrivedDelegate();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public AIWanderingHordeSpawner(AIDirector _director, SpawnType _type, HordeArrivedDelegate _onArrived, List<AIDirectorPlayerState> _players, ulong _endTime, Vector3 _startPos, Vector3 _pitStopPos, Vector3 _endPos)
    {
        Log.Out("Game: wandering horde sets out from " + _startPos);
    }
}
