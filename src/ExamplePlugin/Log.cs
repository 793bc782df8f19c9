/*
 * Static wrapper that forwards debug, error, fatal, info, message and warning calls to one shared
 * BepInEx log source, so other classes can log without holding a logger. Init must run first,
 * because every method dereferences the stored source.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;
using On;
using RoR2.CharacterSpeech;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;
using R2API.Networking;
using R2API;
using RiskOfOptions;
using RiskOfOptions.Options;
using static VoiceActedMithrix.VoiceActedMithrixPlugin;
using RiskOfOptions.OptionConfigs;
using RoR2.WwiseUtils;

namespace ExamplePlugin
{
    internal static class Log
    {
        /// <summary>
        /// Set only by Init; the plugin's Awake passes its own Logger here before any other setup
        /// runs.
        /// </summary>
        internal static ManualLogSource _logSource;

        internal static void Init(ManualLogSource logSource)
        {
            _logSource = logSource;
        }

        internal static void LogDebug(object data) => _logSource.LogDebug(data);
        internal static void LogError(object data) => _logSource.LogError(data);
        internal static void LogFatal(object data) => _logSource.LogFatal(data);
        internal static void LogInfo(object data) => _logSource.LogInfo(data);
        internal static void LogMessage(object data) => _logSource.LogMessage(data);
        internal static void LogWarning(object data) => _logSource.LogWarning(data);
    }
}
