// Does the game's part: loads the mod as the game does, then fires the AI director's events named
// in the arguments, each as "scouts|horde|wandering X Y Z".
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

new Init().InitMod(new Mod());

var chunkEvents = new AIDirectorChunkEventComponent();
var director = new AIDirector(chunkEvents);
var world = new World(director);
var scoutHordeSpawner = new AIScoutHordeSpawner();
var command = new AIScoutHordeSpawner.ZombieCommand(); // one scout for the whole run

for (int i = 0; i < args.Length; i += 4)
{
    if (i + 3 >= args.Length
        || !float.TryParse(args[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
        || !float.TryParse(args[i + 2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)
        || !float.TryParse(args[i + 3], NumberStyles.Float, CultureInfo.InvariantCulture, out float z))
    {
        return Usage();
    }

    var position = new Vector3(x, y, z);
    switch (args[i])
    {
        case "scouts":
            chunkEvents.SpawnScouts(position);
            break;
        case "horde":
            scoutHordeSpawner.spawnHordeNear(world, command, position);
            break;
        case "wandering":
            new AIWanderingHordeSpawner(director, default, null, new List<AIDirectorPlayerState>(), 0, position, position, position);
            break;
        default:
            return Usage();
    }
}
return 0;

static int Usage()
{
    Console.Error.WriteLine("usage: example [scouts|horde|wandering X Y Z]...");
    return 2;
}
