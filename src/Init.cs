/*
 * Mod entry point that applies every Harmony patch in this assembly, then loads config.json and
 * the AlertSounds.unity3d AssetBundle from the DLL's directory. The config and bundle live in
 * static fields shared by all patches, which read them through the getters whenever a hooked game
 * method runs. Missing settings get defaults (volume 0.5 and a built-in clip name per event), and
 * GetAudioClip may rewrite a sound name in memory when the named clip is absent.
 */
using System.IO;
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using Newtonsoft.Json;

public class Init : IModApi
{
    /// <summary>
    /// Stays null if loading fails; GetAudioClip then returns null for every request.
    /// </summary>
    private static AssetBundle alertSoundsBundle;
    /// <summary>
    /// Null until LoadConfig runs; the getters dereference it without a check.
    /// </summary>
    private static Config config;

    public void InitMod(Mod _modInstance)
    {
        Log.Out("[WelneNia] InitMod: Initializing mod...");

        var harmony = new Harmony(GetType().ToString());
        // Patching happens before config and bundle are loaded, and the patches' getters
        // dereference config, so it must be set before any patched game method fires.
        harmony.PatchAll(Assembly.GetExecutingAssembly());

        LoadConfig();
        LoadAssetBundle();
    }

    private static void LoadAssetBundle()
    {
        string assetBundlePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "AlertSounds.unity3d");
        Log.Out("[WelneNia] LoadAssetBundle: Attempting to load AssetBundle from path: " + assetBundlePath);

        // LoadFromFile returns null on failure instead of throwing, hence the null check.
        alertSoundsBundle = AssetBundle.LoadFromFile(assetBundlePath);

        if (alertSoundsBundle == null)
        {
            Log.Error("[WelneNia] LoadAssetBundle: Failed to load AssetBundle!");
            return;
        }

        Log.Out("[WelneNia] LoadAssetBundle: Successfully loaded AssetBundle.");
    }

    private static void LoadConfig()
    {
        string configPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "config.json");
        if (File.Exists(configPath))
        {
            try
            {
                // DeserializeObject returns null for an empty or literal-null document; throwing
                // here sends that case down the same default-config path as malformed JSON.
                config = JsonConvert.DeserializeObject<Config>(File.ReadAllText(configPath));
                if (config == null)
                {
                    throw new JsonException("Deserialized config is null");
                }

                // Set default values if not present
                if (config.SpawnScoutsVolume == null)
                {
                    // Volumes are float? so a missing key deserializes to null and gets 0.5, while
                    // an explicit 0 in the file is kept and later disables that sound.
                    Log.Warning("[WelneNia] LoadConfig: SpawnScoutsVolume not set. Using default value 0.5.");
                    config.SpawnScoutsVolume = 0.5f;
                }

                if (config.SpawnHordeNearVolume == null)
                {
                    Log.Warning("[WelneNia] LoadConfig: SpawnHordeNearVolume not set. Using default value 0.5.");
                    config.SpawnHordeNearVolume = 0.5f;
                }

                if (config.WanderingHordeVolume == null)
                {
                    Log.Warning("[WelneNia] LoadConfig: WanderingHordeVolume not set. Using default value 0.5.");
                    config.WanderingHordeVolume = 0.5f;
                }

                // An empty string counts as unset, so "" also falls back to the default clip name.
                if (string.IsNullOrEmpty(config.SpawnScoutsSound))
                {
                    Log.Warning("[WelneNia] LoadConfig: SpawnScoutsSound not set. Using default value 'siren-12418'.");
                    config.SpawnScoutsSound = "siren-12418";
                }

                if (string.IsNullOrEmpty(config.SpawnHordeNearSound))
                {
                    Log.Warning("[WelneNia] LoadConfig: SpawnHordeNearSound not set. Using default value 'halloween-impact-05-93808'.");
                    config.SpawnHordeNearSound = "halloween-impact-05-93808";
                }

                if (string.IsNullOrEmpty(config.WanderingHordeSound))
                {
                    Log.Warning("[WelneNia] LoadConfig: WanderingHordeSound not set. Using default value 'biodynamic-impact-braam-tonal-dark-184276'.");
                    config.WanderingHordeSound = "biodynamic-impact-braam-tonal-dark-184276";
                }

                Log.Out("[WelneNia] LoadConfig: Configuration loaded successfully.");
            }
            catch (JsonException ex)
            {
                // A malformed file stays as it is on disk: defaults are used for this session only
                // and SaveConfig is not called.
                Log.Warning("[WelneNia] LoadConfig: Error loading config file: " + ex.Message + ". Using default values.");
                LoadDefaultConfig();
            }
        }
        else
        {
            Log.Warning("[WelneNia] LoadConfig: Config file not found. Using default values.");
            LoadDefaultConfig();
            // Only a missing file is written out, producing config.json with all six default
            // values as indented JSON.
            SaveConfig(); // Create the config file with default values
        }

        PrintConfig(); // Print config for verification
    }

    private static void LoadDefaultConfig()
    {
        // These defaults match the fallbacks in LoadConfig and the default names each patch passes
        // to GetAudioClip.
        config = new Config
        {
            SpawnScoutsVolume = 0.5f,
            SpawnHordeNearVolume = 0.5f,
            WanderingHordeVolume = 0.5f,
            SpawnScoutsSound = "siren-12418",
            SpawnHordeNearSound = "halloween-impact-05-93808",
            WanderingHordeSound = "biodynamic-impact-braam-tonal-dark-184276"
        };
    }

    private static void SaveConfig()
    {
        string configPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "config.json");
        string json = JsonConvert.SerializeObject(config, Formatting.Indented);
        File.WriteAllText(configPath, json);
        Log.Out("[WelneNia] SaveConfig: Configuration saved successfully.");
    }

    private static void PrintConfig()
    {
        Log.Out("[WelneNia] Config Values:\n" +
            $"SpawnScoutsVolume: {config.SpawnScoutsVolume}\n" +
            $"SpawnHordeNearVolume: {config.SpawnHordeNearVolume}\n" +
            $"WanderingHordeVolume: {config.WanderingHordeVolume}\n" +
            $"SpawnScoutsSound: {config.SpawnScoutsSound}\n" +
            $"SpawnHordeNearSound: {config.SpawnHordeNearSound}\n" +
            $"WanderingHordeSound: {config.WanderingHordeSound}");
    }

    /// <summary>
    /// Called only from GetAudioClip after a fallback; the change lives in memory only, so
    /// config.json keeps the original name for the next session.
    /// </summary>
    private static void UpdateSoundName(string soundType, string clipName)
    {
        // Update the config instance in memory based on the sound type
        switch (soundType)
        {
            case "SpawnScouts":
                config.SpawnScoutsSound = clipName;
                break;
            case "SpawnHordeNear":
                config.SpawnHordeNearSound = clipName;
                break;
            case "WanderingHorde":
                config.WanderingHordeSound = clipName;
                break;
            // An unrecognized soundType leaves config unchanged, so the same missing name is
            // looked up again and the fallback repeats on each call.
            default:
                Log.Error($"[WelneNia] UpdateSoundName: Unknown sound type '{soundType}'.");
                return;
        }

        Log.Warning($"[WelneNia] UpdateSoundName: Sound name for '{soundType}' updated to '{clipName}'.");
    }

    public static AudioClip GetAudioClip(string clipName, string defaultClipName, string soundType)
    {
        Log.Out($"[WelneNia] GetAudioClip: Attempting to load AudioClip '{clipName}' from AssetBundle.");

        if (alertSoundsBundle != null)
        {
            AudioClip clip = alertSoundsBundle.LoadAsset<AudioClip>(clipName);
            if (clip == null)
            {
                Log.Warning($"[WelneNia] GetAudioClip: AudioClip '{clipName}' not found in AssetBundle. Using default '{defaultClipName}' instead.");
                clip = alertSoundsBundle.LoadAsset<AudioClip>(defaultClipName);
                // Rewriting the configured name makes later calls, which pass the getter's value,
                // request the default directly. Example: if SpawnScoutsSound names a clip absent
                // from the bundle, the siren default loads, and every later call asks for that
                // default first. If the default is missing too, clip stays null but the name is
                // still rewritten.
                UpdateSoundName(soundType, defaultClipName);  // Update the config name based on sound type
            }
            else
            {
                Log.Out($"[WelneNia] GetAudioClip: Successfully loaded AudioClip '{clipName}'.");
            }
            return clip;
        }
        Log.Error("[WelneNia] GetAudioClip: AssetBundle is not loaded.");
        return null;
    }

    public static void PlaySoundAtPosition(AudioClip clip, Vector3 position, float volume)
    {
        // Each call makes its own GameObject, so overlapping alerts play independently.
        GameObject tempGameObject = new GameObject("TempAudio") { transform = { position = position } };
        AudioSource audioSource = tempGameObject.AddComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();
        // Destroying after clip.length seconds removes the object once playback ends; clip must be
        // non-null, which each caller checks first.
        UnityEngine.Object.Destroy(tempGameObject, clip.length);
    }

    /// <summary>
    /// Once LoadConfig has completed, no volume is null, so the ?? 0.5f fallback does not change
    /// the result.
    /// </summary>
    public static float GetSpawnScoutsVolume() => config.SpawnScoutsVolume ?? 0.5f;
    public static float GetSpawnHordeNearVolume() => config.SpawnHordeNearVolume ?? 0.5f;
    public static float GetWanderingHordeVolume() => config.WanderingHordeVolume ?? 0.5f;
    public static string GetSpawnScoutsSound() => config.SpawnScoutsSound;
    public static string GetSpawnHordeNearSound() => config.SpawnHordeNearSound;
    public static string GetWanderingHordeSound() => config.WanderingHordeSound;

    /// <summary>
    /// Property names serve as the JSON keys in config.json.
    /// </summary>
    private class Config
    {
        public float? SpawnScoutsVolume { get; set; }
        public float? SpawnHordeNearVolume { get; set; }
        public float? WanderingHordeVolume { get; set; }
        public string SpawnScoutsSound { get; set; }
        public string SpawnHordeNearSound { get; set; }
        public string WanderingHordeSound { get; set; }
    }
}
