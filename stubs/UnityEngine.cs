// Stand-in for the Unity engine's members that the mod calls (the engine can't be had here). The
// sound device prints a line for each clip played and each object destroyed; no audio is made.
// An asset bundle is a zip archive of WAV clips.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
    }

    public class Object
    {
        public string name { get; set; }

        public static void Destroy(Object obj, float t) => Console.WriteLine(FormattableString.Invariant($"[Sound] Destroy '{obj.name}' after {t}s"));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
    }

    public class GameObject : Object
    {
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new() => new T { gameObject = this };
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Component
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; }

        public void Play() => Console.WriteLine(FormattableString.Invariant($"[Sound] Play '{clip.name}' at {gameObject.transform.position} volume {volume}"));
    }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

        /// <summary>
        /// Returns null for a missing or unreadable file, as the engine does.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            try
            {
                var bundle = new AssetBundle();
                using (ZipArchive archive = ZipFile.OpenRead(path))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string clipName = Path.GetFileNameWithoutExtension(entry.FullName);
                        using (var reader = new BinaryReader(entry.Open()))
                        {
                            bundle.clips[clipName] = new AudioClip { name = clipName, length = ReadWavLength(reader) };
                        }
                    }
                }
                return bundle;
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException)
            {
                return null;
            }
        }

        public T LoadAsset<T>(string name) where T : Object => clips.TryGetValue(name, out AudioClip clip) ? clip as T : null;

        // Length in seconds: the size of the "data" chunk over the byte rate of the "fmt " chunk.
        private static float ReadWavLength(BinaryReader reader)
        {
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
            {
                throw new InvalidDataException("Not a WAV clip");
            }
            reader.ReadBytes(8); // RIFF size, "WAVE"
            uint byteRate = 0;
            while (true)
            {
                string chunkId = Encoding.ASCII.GetString(reader.ReadBytes(4));
                uint chunkSize = reader.ReadUInt32();
                if (chunkId == "data")
                {
                    return byteRate == 0 ? throw new InvalidDataException("WAV clip without format") : (float)chunkSize / byteRate;
                }
                byte[] chunk = reader.ReadBytes((int)(chunkSize + chunkSize % 2));
                if (chunkId == "fmt ")
                {
                    byteRate = BitConverter.ToUInt32(chunk, 8);
                }
            }
        }
    }
}
