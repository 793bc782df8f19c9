// Stand-in for the Unity engine: objects and components, asset bundles, logging and UNET networking.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private bool destroyed;

        public string name { get; set; }

        /// <summary>
        /// Marks the object at once; Unity destroys it only after the current frame's update.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
        }

        public static implicit operator bool(Object obj) => (object)obj != null && !obj.destroyed;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> Spawned = new List<GameObject>();

        public GameObject(string name)
        {
            this.name = name;
            Spawned.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            foreach (var message in new[] { "Awake", "OnEnable" })
            {
                typeof(T).GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Sprite : Object
    {
    }

    // A bundle file here lists the names of the assets it holds, one a line.
    public class AssetBundle : Object
    {
        private string[] assetNames;

        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle { assetNames = File.ReadAllLines(path) } : null;
        }

        public T LoadAsset<T>(string name) where T : Object, new()
        {
            return assetNames.Contains(name) ? new T { name = name } : null;
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard error only; Unity sends it to its own log.
        /// </summary>
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>
        /// Settable here so a host can be faked; in UNET this property is read-only.
        /// </summary>
        public static bool active { get; set; }
    }

    // A GameObject travels as its index among the spawned objects.
    public class NetworkWriter
    {
        private readonly BinaryWriter writer = new BinaryWriter(new MemoryStream());

        public void Write(string value) => writer.Write(value);
        public void Write(GameObject value) => writer.Write(GameObject.Spawned.IndexOf(value));
        public byte[] ToArray() => ((MemoryStream)writer.BaseStream).ToArray();
    }

    public class NetworkReader
    {
        private readonly BinaryReader reader;

        public NetworkReader(byte[] buffer)
        {
            reader = new BinaryReader(new MemoryStream(buffer));
        }

        public string ReadString() => reader.ReadString();

        public GameObject ReadGameObject()
        {
            int index = reader.ReadInt32();
            return index >= 0 && GameObject.Spawned[index] ? GameObject.Spawned[index] : null;
        }
    }
}
