// The host's part, as the game and BepInEx play it: loads the plugin, hosts a run and lets Mithrix speak.
using System;
using System.Linq;
using RiskOfOptions;
using RoR2;
using RoR2.CharacterSpeech;
using UnityEngine;
using UnityEngine.Networking;
using VoiceActedMithrix;

// Runs the plugin as host outside the game: it builds the plugin and a speaking character with a
// body, then takes each argument as either a key=value setting or a speech token, printing banks,
// new events, menu entries and the RTPC after load and after each argument.
NetworkServer.active = true;
var plugin = new GameObject("VoiceActedMithrix").AddComponent<VoiceActedMithrixPlugin>();
var brother = new GameObject("Mithrix");
var mithrix = brother.AddComponent<CharacterSpeechController>();
mithrix.currentCharacterBody = brother.AddComponent<CharacterBody>();
Print("load");
foreach (var arg in args)
{
    int equals = arg.IndexOf('=');
    // Split at the first '='; "=x" has no key, so it is spoken as a token, like text with no '='.
    if (equals > 0)
    {
        plugin.Config[arg.Substring(0, equals)].SetSerializedValue(arg.Substring(equals + 1));
    }
    else
    {
        var speech = new CharacterSpeechController.SpeechInfo { token = arg };
        mithrix.SpeakNow(ref speech);
    }
    Print(arg);
}

void Print(string step)
{
    Console.WriteLine($"== {step}\nbanks: {string.Join(", ", AkSoundEngine.LoadedBanks)}");
    foreach (var posted in AkSoundEngine.Posted)
    {
        Console.WriteLine($"event: {posted.Event} on {posted.Target.name}");
    }
    AkSoundEngine.Posted.Clear();
    Console.WriteLine("menu: " + string.Join(", ", ModSettingsManager.Options.Select(option => option.Entry.Key + (option.Config.checkIfDisabled?.Invoke() == true ? " (disabled)" : ""))));
    Console.WriteLine($"Mithrix RTPC: {plugin.MithrixRtpc.value}");
}
