/*
 * xUnit tests that load the mod through Init.InitMod and check what it does when the stubbed game
 * events fire. Each test writes an optional config.json beside the mod assembly, then triggers
 * scouts, a scout horde or a wandering horde. It reads back the lines that Log and the sound stubs
 * print to the captured console, plus the values from Init's static getters. The constructor gives
 * each test a clean start and Dispose undoes the patches and the file, so no test sees another's
 * settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HarmonyLib;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Init's state is static and InitMod patches on every call, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AlertSoundsTests : IDisposable
{
    /// <summary>
    /// The folder of the assembly that holds Init; the tests look for both config.json and
    /// Resources/AlertSounds.unity3d here.
    /// </summary>
    private static readonly string ModDirectory = Path.GetDirectoryName(typeof(Init).Assembly.Location);
    private static readonly string ConfigPath = Path.Combine(ModDirectory, "config.json");

    private readonly TextWriter originalOut = Console.Out;
    private readonly StringWriter output = new StringWriter();
    private readonly AIDirectorChunkEventComponent chunkEvents = new AIDirectorChunkEventComponent();
    private readonly AIDirector director;
    private readonly World world;

    public AlertSoundsTests()
    {
        director = new AIDirector(chunkEvents);
        world = new World(director);
        // Removing any leftover config makes a bare LoadMod() take the no-config path; File.Delete
        // does nothing when the file is absent.
        File.Delete(ConfigPath);
        // Log and the sound stubs both write through Console, so everything they print ends up in
        // output for the assertions.
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(originalOut);
        // Removes every patch registered under Init's type name, so one test's patches are gone
        // before the next test calls InitMod.
        new Harmony(typeof(Init).ToString()).UnpatchAll(typeof(Init).ToString());
        File.Delete(ConfigPath);
    }

    /// <summary>
    /// With null no config file exists and the mod writes its defaults; any string, even malformed
    /// JSON, is written exactly as given first.
    /// </summary>
    private void LoadMod(string configJson = null)
    {
        if (configJson != null)
        {
            File.WriteAllText(ConfigPath, configJson);
        }
        new Init().InitMod(new Mod());
    }

    private void SpawnWanderingHorde(Vector3 startPos) =>
        new AIWanderingHordeSpawner(director, default, null, new List<AIDirectorPlayerState>(), 0, startPos, new Vector3(1, 1, 1), new Vector3(2, 2, 2));

    [Fact]
    public void Loading_WithoutConfig_WritesTheDefaultsAndLoadsTheBundle()
    {
        LoadMod();

        // Newtonsoft accepts single-quoted JSON here; DeepEquals compares structure and values, so
        // key order and whitespace in the written file don't matter.
        var expected = JObject.Parse(@"{ 'SpawnScoutsVolume': 0.5, 'SpawnHordeNearVolume': 0.5, 'WanderingHordeVolume': 0.5,
            'SpawnScoutsSound': 'siren-12418', 'SpawnHordeNearSound': 'halloween-impact-05-93808',
            'WanderingHordeSound': 'biodynamic-impact-braam-tonal-dark-184276' }");
        Assert.True(JToken.DeepEquals(expected, JObject.Parse(File.ReadAllText(ConfigPath))));
        Assert.Contains("LoadAssetBundle: Successfully loaded AssetBundle.", output.ToString());
    }

    [Fact]
    public void ScoutAlert_PlaysTheSirenAtTheTargetAtTheConfiguredVolume()
    {
        LoadMod(@"{ ""SpawnScoutsVolume"": 0.25 }");

        chunkEvents.SpawnScouts(new Vector3(10, 0, 20));

        // The stub formats with the invariant culture, so 0.25 prints with a dot whatever the
        // machine's locale.
        Assert.Contains("[Sound] Play 'siren-12418' at (10, 0, 20) volume 0.25", output.ToString());
    }

    [Fact]
    public void ScoutHordeAlert_PlaysOnlyWhileTheHordeCanSpawnMore()
    {
        LoadMod();
        var spawner = new AIScoutHordeSpawner();
        var command = new AIScoutHordeSpawner.ZombieCommand();

        // On the first call the command has no horde, so the stub creates one with canSpawnMore
        // true, then sets it false after its log line.
        spawner.spawnHordeNear(world, command, new Vector3(5, 0, 5));

        Assert.NotNull(command.Horde);
        Assert.Contains("[Sound] Play 'halloween-impact-05-93808' at (5, 0, 5) volume 0.5", output.ToString());

        // Empties the captured text so the next assertion sees only what the second call prints.
        output.GetStringBuilder().Clear();
        // The same command now holds a horde with canSpawnMore false, so no sound is expected.
        spawner.spawnHordeNear(world, command, new Vector3(5, 0, 5));

        Assert.DoesNotContain("[Sound] Play", output.ToString());
    }

    [Fact]
    public void WanderingHordeAlert_PlaysAtTheStartPosition()
    {
        LoadMod();

        SpawnWanderingHorde(new Vector3(100, 0, -40));

        Assert.Contains("[Sound] Play 'biodynamic-impact-braam-tonal-dark-184276' at (100, 0, -40) volume 0.5", output.ToString());
    }

    [Fact]
    public void ClipMissingFromTheBundle_FallsBackToTheDefaultForTheSession()
    {
        string configJson = @"{ ""WanderingHordeSound"": ""no-such-clip"" }";
        LoadMod(configJson);

        SpawnWanderingHorde(new Vector3(3, 0, 3));

        Assert.Contains("[Sound] Play 'biodynamic-impact-braam-tonal-dark-184276' at (3, 0, 3)", output.ToString());
        // The getter reports the default after the bad name, yet the file check below shows the
        // config on disk stays untouched.
        Assert.Equal("biodynamic-impact-braam-tonal-dark-184276", Init.GetWanderingHordeSound());
        Assert.Equal(configJson, File.ReadAllText(ConfigPath));
    }

    [Theory]
    [InlineData(@"{ ""SpawnScoutsVolume"": 0.25 }", 0.25f)] // a key missing: its default
    [InlineData(@"{ ""SpawnScoutsVolume"": 0.25, ", 0.5f)] // malformed: all defaults
    public void Config_FillsDefaultsAndKeepsTheFile(string configJson, float scoutsVolume)
    {
        LoadMod(configJson);

        Assert.Equal(scoutsVolume, Init.GetSpawnScoutsVolume());
        Assert.Equal(0.5f, Init.GetSpawnHordeNearVolume());
        Assert.Equal(0.5f, Init.GetWanderingHordeVolume());
        Assert.Equal("siren-12418", Init.GetSpawnScoutsSound());
        Assert.Equal("halloween-impact-05-93808", Init.GetSpawnHordeNearSound());
        Assert.Equal("biodynamic-impact-braam-tonal-dark-184276", Init.GetWanderingHordeSound());
        // The file text equals the input in both cases, so an incomplete or unparsable config is
        // filled with defaults in memory and never rewritten.
        Assert.Equal(configJson, File.ReadAllText(ConfigPath));
    }

    [Fact]
    public void VolumeOfZero_SilencesEachAlert()
    {
        LoadMod(@"{ ""SpawnScoutsVolume"": 0, ""SpawnHordeNearVolume"": 0, ""WanderingHordeVolume"": 0 }");

        chunkEvents.SpawnScouts(new Vector3(1, 0, 1));
        // A fresh command gets a horde that can spawn more, so any silence here comes from the
        // zero volume alone.
        new AIScoutHordeSpawner().spawnHordeNear(world, new AIScoutHordeSpawner.ZombieCommand(), new Vector3(2, 0, 2));
        SpawnWanderingHorde(new Vector3(3, 0, 3));

        // A zero volume leads to no Play at all, not a Play at volume 0.
        Assert.DoesNotContain("[Sound] Play", output.ToString());
    }

    [Fact]
    public void MissingBundle_LogsTheErrorAndPlaysNothing()
    {
        string bundlePath = Path.Combine(ModDirectory, "Resources", "AlertSounds.unity3d");
        // The bundle is moved aside for this test; finally moves it back even if loading or
        // spawning throws, so later tests still find it.
        File.Move(bundlePath, bundlePath + ".aside");
        try
        {
            LoadMod();
            chunkEvents.SpawnScouts(new Vector3(1, 0, 1));
        }
        finally
        {
            File.Move(bundlePath + ".aside", bundlePath);
        }

        // Checked after the bundle is restored, so a failing assertion cannot leave it moved
        // aside.
        Assert.Contains("LoadAssetBundle: Failed to load AssetBundle!", output.ToString());
        Assert.DoesNotContain("[Sound] Play", output.ToString());
    }
}
