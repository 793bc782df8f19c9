// Stand-in for the Wwise sound engine: keeps the loaded banks and records each posted event.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AkSoundEngine
{
    private static readonly Dictionary<uint, string> banks = new Dictionary<uint, string>();
    private static uint lastBankId;

    public static readonly List<(string Event, GameObject Target, string[] Banks)> Posted = new List<(string, GameObject, string[])>();

    public static IEnumerable<string> LoadedBanks => banks.Values;

    internal static uint LoadBank(string name)
    {
        banks[++lastBankId] = name;
        return lastBankId;
    }

    internal static void UnloadBank(uint id) => banks.Remove(id);

    /// <summary>
    /// Records the call and plays nothing, and returns no playing ID as Wwise does.
    /// </summary>
    public static void PostEvent(string eventName, GameObject gameObject)
    {
        Posted.Add((eventName, gameObject, LoadedBanks.ToArray()));
    }
}
