// Stand-in for R2API's sound bank and networking modules; with no network, the local client reads each message back.
using System;
using System.Collections.Generic;
using System.IO;
using R2API.Networking.Interfaces;
using UnityEngine.Networking;

namespace R2API
{
    public static class SoundAPI
    {
        public static class SoundBanks
        {
            public static uint Add(string path)
            {
                File.ReadAllBytes(path); // a missing bank fails here, as in the game
                return AkSoundEngine.LoadBank(Path.GetFileName(path));
            }

            public static void Remove(uint id) => AkSoundEngine.UnloadBank(id);
        }
    }
}

namespace R2API.Networking
{
    public enum NetworkDestination
    {
        Clients,
    }

    public static class NetworkingAPI
    {
        internal static readonly HashSet<Type> MessageTypes = new HashSet<Type>();

        public static void RegisterMessageType<T>() where T : INetMessage, new()
        {
            MessageTypes.Add(typeof(T));
        }
    }
}

namespace R2API.Networking.Interfaces
{
    public interface ISerializableObject
    {
        void Serialize(NetworkWriter writer);
        void Deserialize(NetworkReader reader);
    }

    public interface INetMessage : ISerializableObject
    {
        void OnReceived();
    }

    public static class NetMessageExtensions
    {
        /// <summary>
        /// The destination is ignored; R2API sends the message over the network to the chosen peers
        /// instead.
        /// </summary>
        public static void Send(this INetMessage message, NetworkDestination destination)
        {
            if (!NetworkingAPI.MessageTypes.Contains(message.GetType()))
            {
                throw new InvalidOperationException($"{message.GetType()} is not a registered message type");
            }
            var writer = new NetworkWriter();
            message.Serialize(writer);
            var received = (INetMessage)Activator.CreateInstance(message.GetType());
            received.Deserialize(new NetworkReader(writer.ToArray()));
            received.OnReceived();
        }
    }
}
