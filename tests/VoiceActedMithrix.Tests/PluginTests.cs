/*
 * Tests the plugin against the stubs as a host runs it. xUnit builds a new PluginTests for each
 * test, so the constructor makes a fresh plugin and a speaking character, and Dispose undoes what
 * the plugin loaded. This matters because the sound engine's banks and posted events, the options
 * menu and the spawned objects are static and outlive each test. Each test changes config values
 * or speaks a token, then checks loaded banks, posted events or log output.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RiskOfOptions;
using RoR2;
using RoR2.CharacterSpeech;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Voice = VoiceActedMithrix.VoiceActedMithrixPlugin.VoiceChoices;

namespace VoiceActedMithrix.Tests
{
    public class PluginTests : IDisposable
    {
        private readonly VoiceActedMithrixPlugin plugin;
        private readonly CharacterSpeechController mithrix;

        public PluginTests()
        {
            // The plugin sends nothing when this is false, as the no-host case checks; it is set
            // again here because the flag is static.
            NetworkServer.active = true;
            // Clears the static event log so the single-event checks see only this test's posts.
            AkSoundEngine.Posted.Clear();
            // The stub's AddComponent runs any Awake and OnEnable at once, so the bundle, menu and
            // first bank are already in place when a test starts.
            plugin = new GameObject("Plugin").AddComponent<VoiceActedMithrixPlugin>();
            var brother = new GameObject("Mithrix");
            mithrix = brother.AddComponent<CharacterSpeechController>();
            // A body is required: with currentCharacterBody null no line is sent.
            mithrix.currentCharacterBody = brother.AddComponent<CharacterBody>();
        }

        /// <summary>
        /// Turns off the hook, sets EnableAll false to drop any extra banks, then removes the voice
        /// bank, so the next test's exact bank checks see only its own plugin's bank.
        /// </summary>
        public void Dispose()
        {
            plugin.OnDisable();
            plugin.EnableAll.Value = false;
            plugin.RemoveOldBank();
        }

        /// <summary>
        /// Goes through SpeakNow and so through every registered hook, as a line spoken in the game
        /// would.
        /// </summary>
        private void Say(string token)
        {
            var speech = new CharacterSpeechController.SpeechInfo { token = token };
            mithrix.SpeakNow(ref speech);
        }

        [Fact]
        public void LoadOpensBundleFillsMenuAndLoadsChosenBank()
        {
            Assert.NotNull(VoiceActedMithrixPlugin.VamBundle);
            // The options list holds the options of every plugin built so far, so only the last
            // four are this plugin's.
            var menu = ModSettingsManager.Options.Skip(ModSettingsManager.Options.Count - 4).Select(option => option.Entry);
            Assert.Equal(new ConfigEntryBase[] { plugin.VoicePick, plugin.RandomLines, plugin.EnableAll, plugin.SpecialWoolieDeath }, menu);
            Assert.StartsWith("A mod that adds voice acting", ModSettingsManager.Description);
            Assert.Equal("icon.png", ModSettingsManager.Icon.name);
            // With no setting changed, only UpdatedMithrix.bnk is loaded, the same bank that
            // choosing K_King selects.
            Assert.Equal(new[] { "UpdatedMithrix.bnk" }, AkSoundEngine.LoadedBanks);
        }

        [Fact]
        public void LogWritesThroughThePluginsSource()
        {
            var output = new StringWriter();
            // The stub log source writes to Console, so swapping the global writer captures the
            // plugin's log output.
            Console.SetOut(output);
            ExamplePlugin.Log.LogInfo("hello");
            // The stub formats "[level:source] text", and the source is the name in the plugin's
            // BepInPlugin attribute.
            Assert.Equal("[Info:VoiceActedMithrix] hello", output.ToString().Trim());
        }

        [Fact]
        public void MithrixRtpcFollowsTheVolumeAndIsZeroWhileMuted()
        {
            Assert.Equal(100f, plugin.MithrixRtpc.value);
            plugin.MithVolume.Value = 40f;
            Assert.Equal(40f, plugin.MithrixRtpc.value);
            // Muting overrides the volume: 60 set while muted still reads 0, and unmuting restores
            // 60 without the volume being set again.
            plugin.MithrixMuted.Value = true;
            plugin.MithVolume.Value = 60f;
            Assert.Equal(0f, plugin.MithrixRtpc.value);
            plugin.MithrixMuted.Value = false;
            Assert.Equal(60f, plugin.MithrixRtpc.value);
        }

        [Fact]
        public void PickingAVoiceSwapsItsBank()
        {
            // A new voice replaces its bank rather than adding one, so exactly one bank stays
            // loaded.
            plugin.VoicePick.Value = Voice.Woolie;
            Assert.Equal(new[] { "WoolieMithrix.bnk" }, AkSoundEngine.LoadedBanks);
            plugin.VoicePick.Value = Voice.K_King;
            Assert.Equal(new[] { "UpdatedMithrix.bnk" }, AkSoundEngine.LoadedBanks);
        }

        [Fact]
        public void WoolieSecretLineReplacesTheWoolieBankOnly()
        {
            // While K_King is chosen the secret line changes nothing; only with Woolie is
            // WoolieMithrix.bnk replaced by WoolieSecret.bnk.
            plugin.SpecialWoolieDeath.Value = true;
            Assert.Equal(new[] { "UpdatedMithrix.bnk" }, AkSoundEngine.LoadedBanks);
            plugin.VoicePick.Value = Voice.Woolie;
            Assert.Equal(new[] { "WoolieSecret.bnk" }, AkSoundEngine.LoadedBanks);
        }

        [Fact]
        public void EveryVoiceLoadsAllBanksInSubfoldersTooAndUnloadsThem()
        {
            // An empty bank in a new subfolder checks that subfolders are searched; the stub's Add
            // only reads the bytes, so an empty file loads.
            string extra = Path.Combine(plugin.BankFolder, "Extra", "Extra.bnk");
            Directory.CreateDirectory(Path.GetDirectoryName(extra));
            File.WriteAllBytes(extra, new byte[0]);
            try
            {
                plugin.EnableAll.Value = true;
                // Sorted so the check does not depend on the order files are found;
                // UpdatedMithrix.bnk is expected twice, as the engine stub keeps one entry per
                // load.
                Assert.Equal(new[] { "Extra.bnk", "UpdatedMithrix.bnk", "UpdatedMithrix.bnk", "WoolieMithrix.bnk", "WoolieSecret.bnk" }, AkSoundEngine.LoadedBanks.OrderBy(bank => bank));
                plugin.EnableAll.Value = false;
                Assert.Equal(new[] { "UpdatedMithrix.bnk" }, AkSoundEngine.LoadedBanks);
            }
            finally
            {
                // Deleted in finally so a failed check does not leave the extra bank in the folder
                // for later tests.
                Directory.Delete(Path.GetDirectoryName(extra), true);
            }
        }

        [Fact]
        public void RandomVoicesSwapTheBankBeforeEachLine()
        {
            plugin.RandomLines.Value = true;
            // Fifty lines leave little chance that the random pick returns the same voice every
            // time.
            for (int line = 0; line < 50; line++)
            {
                Say("BROTHER_SPAWN_PHASE1_1");
            }
            // Each event records the banks loaded when it was posted; Assert.Single checks that
            // each swap replaced a bank rather than adding one.
            Assert.Equal(new[] { "UpdatedMithrix.bnk", "WoolieMithrix.bnk" }, AkSoundEngine.Posted.Select(posted => Assert.Single(posted.Banks)).Distinct().OrderBy(bank => bank));
        }

        [Fact]
        public void HostSendsMithrixLineAndClientPlaysItOnTheSpeaker()
        {
            Say("BROTHER_SPAWN_PHASE1_1");
            // The stub's Send reads the host's message back at once, so the client's event is
            // already recorded; its target must be the speaker's own GameObject after travelling
            // as a spawn index.
            var posted = Assert.Single(AkSoundEngine.Posted);
            Assert.Equal("BROTHER_SPAWN_PHASE1_1", posted.Event);
            Assert.Same(mithrix.gameObject, posted.Target);
        }

        [Fact]
        public void OtherLinesNoBodyNotHostAndDisabledPluginSendNothing()
        {
            // Four calls that must each send nothing: another token, no host, no body and a
            // disabled plugin; each condition is restored before the next so only one is off at a
            // time.
            Say("LUNARGOLEM_SPAWN_1");
            NetworkServer.active = false;
            Say("BROTHER_SPAWN_PHASE1_1");
            NetworkServer.active = true;
            var body = mithrix.currentCharacterBody;
            mithrix.currentCharacterBody = null;
            Say("BROTHER_SPAWN_PHASE1_1");
            mithrix.currentCharacterBody = body;
            plugin.OnDisable();
            Say("BROTHER_SPAWN_PHASE1_1");
            Assert.Empty(AkSoundEngine.Posted);
        }

        [Fact]
        public void ClientLogsErrorAndPlaysNothingWhenTheSpeakerIsGone()
        {
            var error = new StringWriter();
            Console.SetError(error);
            var speaker = new GameObject("Mithrix");
            // Destroyed before sending, the speaker is still written as its spawn index, but the
            // stub's reader returns null for it, the case the client must report.
            UnityEngine.Object.Destroy(speaker);
            new VoiceActedMithrixNetworkMessage { tokenName = "BROTHER_DEATH_1", target = speaker }.Send(NetworkDestination.Clients);
            Assert.Empty(AkSoundEngine.Posted);
            // Only standard error is captured, which is where the stub's Debug.LogError writes.
            Assert.Contains("Could not locate target", error.ToString());
        }
    }
}
