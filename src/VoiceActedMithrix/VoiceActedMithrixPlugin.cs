/*
 * Adds voiced lines to the Mithrix fight by loading Wwise soundbanks and playing an event named
 * after each speech token. Awake loads the asset bundle, binds config entries and registers them
 * with Risk of Options, applies the volume, loads the selected bank and optionally every bank,
 * then wires setting changes to reload or adjust them. While enabled, a hook on SpeakNow lets the
 * server spot lines whose token contains "BROTHER" and broadcast a network message. Each receiving
 * client posts that token as a Wwise event on the speaking body, so token names must match event
 * names in a loaded bank.
 */
using BepInEx;
using BepInEx.Configuration;
using ExamplePlugin;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RiskOfOptions;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using RoR2.CharacterSpeech;
using RoR2.WwiseUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Sprites;

namespace VoiceActedMithrix
{
    [BepInDependency("com.bepis.r2api.sound", BepInDependency.DependencyFlags.HardDependency), BepInDependency("com.bepis.r2api.networking", BepInDependency.DependencyFlags.HardDependency), BepInDependency("com.bepis.r2api.language", BepInDependency.DependencyFlags.HardDependency), BepInDependency("com.rune580.riskofoptions", BepInDependency.DependencyFlags.HardDependency), BepInPlugin("com.Lannoria.VoiceActedMithrix", "VoiceActedMithrix", "1.0.0")]
    public class VoiceActedMithrixPlugin : BaseUnityPlugin
    {
        public ConfigEntry<VoiceChoices> VoicePick;
        public ConfigEntry<bool> MithrixMuted;

        public ConfigEntry<bool> RandomLines;

        public ConfigEntry<bool> EnableAll;
        public ConfigEntry<float> MithVolume;
        public ConfigEntry<bool> EnableSecret;
        public ConfigEntry<bool> SpecialWoolieDeath;

        public static AssetBundle VamBundle;
        /// <summary>
        /// Ids of banks added by LoadUnloadAllBanks, kept so that turning EnableAll off can remove
        /// exactly those banks.
        /// </summary>
        private List<uint> AllBankLoadIds = new List<uint>();

        public RtpcSetter MithrixRtpc;

        public string BankFolder;

        public string SelectedVoice;
        /// <summary>
        /// Static and paired with LoadedBankId: true while the single selected bank is registered,
        /// so RemoveOldBank knows whether there is anything to remove.
        /// </summary>
        public static bool BankLoaded = false;

        public uint LoadedBankId { get; set; }
        public Array EnumValues;

        /// <summary>
        /// Maps a voice option to its bank file name inside the Banks folder; any value the switch
        /// does not handle falls back to the K_King bank.
        /// </summary>
        public static String FetchSelecedVoice(VoiceChoices voice)
        {
            switch (voice)
            {
                case VoiceChoices.K_King:
                    return "UpdatedMithrix.bnk";
                case VoiceChoices.Woolie:
                    return "WoolieMithrix.bnk";
            }
            return "UpdatedMithrix.bnk";
        }

        public void Awake()
        {
            Log.Init(Logger);
            // The bundle is expected beside the plugin dll: ".../VoiceActedMithrix.dll" becomes
            // ".../vam.bundle". If the dll has another file name, Replace leaves the path
            // unchanged.
            VamBundle = AssetBundle.LoadFromFile(Assembly.GetExecutingAssembly().Location.Replace("VoiceActedMithrix.dll", "vam.bundle"));
            // Order matters: the bundle must already be loaded for the mod icon, the config
            // entries must exist before they are read, and LoadSelectedBanks sets BankFolder,
            // which LoadUnloadAllBanks then scans.
            GenerateConfigs();
            MuteUnmuteMithrix();
            LoadSelectedBanks();
            LoadUnloadAllBanks();
            // Cached for the random voice pick in the speech hook.
            EnumValues = Enum.GetValues(typeof(VoiceChoices));
            VoicePick.SettingChanged += VoicePick_SettingChanged;
            EnableAll.SettingChanged += EnableAll_SettingChanged;
            SpecialWoolieDeath.SettingChanged += SecretWoolie;
            MithrixMuted.SettingChanged += MithrixVolume_SettingChanged;
            MithVolume.SettingChanged += MithrixVolume_SettingChanged;
            NetworkingAPI.RegisterMessageType<VoiceActedMithrixNetworkMessage>();
        }

        /// <summary>
        /// Toggling the Woolie line swaps WoolieMithrix.bnk for WoolieSecret.bnk or back, so the
        /// current bank is removed and the choice reapplied.
        /// </summary>
        private void SecretWoolie(object sender, EventArgs e)
        {
            RemoveOldBank();
            LoadSelectedBanks();
        }

        private void GenerateConfigs()
        {
            VoicePick = Config.Bind("Voice Settings", "Voice", VoiceChoices.K_King, "Pick the version of the voice you want. Currently only 2 options, but there will be more eventually");
            RandomLines = Config.Bind("Misc/Fun", "Enable Random Voices", false, "Makes it so mithrix uses a random voice for every voice line");
            EnableAll = Config.Bind("Misc/Fun", "Enable Every Voice", false, "Probably cursed. Enables every soundbank to play at the same time");
            SpecialWoolieDeath = Config.Bind("Misc/Fun", "Woolie Bm", false, "Enables a special bm line for woolie mithrix. Does nothing if woolie isn't selected");
            MithrixMuted = Config.Bind("Voice Settings", "Mute Mithrix", false, "Mutes mithrix's voice lines");
            MithVolume = Config.Bind("Voice Settings", "Mithrix Volume", 100f, "Volume of mithrix's voice lines");
            
            // checkIfDisabled greys out an option in the menu: the voice choice while random
            // voices are on, random voices while every voice is enabled, and the Woolie line while
            // random voices are on.
            ModSettingsManager.AddOption(new ChoiceOption(VoicePick, new ChoiceConfig()
            {
                checkIfDisabled = () => RandomLines.Value
            }));
            ModSettingsManager.AddOption(new CheckBoxOption(RandomLines, new CheckBoxConfig()
            {
                checkIfDisabled = () => EnableAll.Value
            }));
            ModSettingsManager.AddOption(new CheckBoxOption(EnableAll));
            ModSettingsManager.AddOption(new CheckBoxOption(SpecialWoolieDeath, new CheckBoxConfig()
            {
                checkIfDisabled = () => RandomLines.Value
            }));

            ModSettingsManager.SetModDescription("A mod that adds voice acting to the mithrix fight, aiming to make it much more dramatic and fun. Code written/Wwise work by Lannoria#8770, with the voice talents of various people (Full credits on thunderstore page).");
            ModSettingsManager.SetModIcon(VamBundle.LoadAsset<Sprite>("icon.png"));



        }

        private void MithrixVolume_SettingChanged(object sender, EventArgs e)
        {
            MuteUnmuteMithrix();
        }

        private void EnableAll_SettingChanged(object sender, EventArgs e)
        {
            LoadUnloadAllBanks();
        }

        private void VoicePick_SettingChanged(object sender, EventArgs e)
        {
            // RemoveOldBank clears BankLoaded, so the check below passes and the newly chosen bank
            // is loaded in place of the old one.
            RemoveOldBank();
            if (!VoiceActedMithrixPlugin.BankLoaded)
            {
                LoadSelectedBanks();
            }
        }
        public void RemoveOldBank()
        {
            if (VoiceActedMithrixPlugin.BankLoaded)
            {
                R2API.SoundAPI.SoundBanks.Remove(LoadedBankId);
                VoiceActedMithrixPlugin.BankLoaded = false; 
            }
           

        }
        /// <summary>
        /// Drives the Wwise RTPC: muted sets it to 0, otherwise it takes the configured volume,
        /// which defaults to 100.
        /// </summary>
        public void MuteUnmuteMithrix()
        {
            if (!MithrixMuted.Value)
            {
                MithrixRtpc.value = MithVolume.Value;
            }
            if (MithrixMuted.Value)
            {
                MithrixRtpc.value = 0;
            }
        }
        public void LoadSelectedBanks()
        {
            BankFolder = Path.Combine(Path.GetDirectoryName(this.Info.Location), "Banks");
            SelectedVoice = Path.Combine(BankFolder, FetchSelecedVoice(VoicePick.Value));
            // The secret bank replaces the normal Woolie bank rather than adding to it, and only
            // when Woolie is the chosen voice. Example: Woolie with the line enabled loads
            // Banks/WoolieSecret.bnk, while K_King with it enabled still loads UpdatedMithrix.bnk.
            if (SpecialWoolieDeath.Value && VoicePick.Value == VoiceChoices.Woolie)
            {
                SelectedVoice = Path.Combine(BankFolder, "WoolieSecret.bnk");
            }
            LoadedBankId = R2API.SoundAPI.SoundBanks.Add(SelectedVoice);
            VoiceActedMithrixPlugin.BankLoaded = true;
        }
        public void LoadUnloadAllBanks()
        {
            if (EnableAll.Value)
            {
                // Searches subfolders too, so every .bnk under Banks is added, including the one
                // already loaded as the selected voice.
                var allBanks = Directory.GetFiles(BankFolder, "*.bnk", SearchOption.AllDirectories);
                foreach (var bank in allBanks)
                {
                    AllBankLoadIds.Add(R2API.SoundAPI.SoundBanks.Add(bank));
                }
            }
            if (!EnableAll.Value)
            {
                foreach (var id in AllBankLoadIds)
                {
                    R2API.SoundAPI.SoundBanks.Remove(id);
                }

                AllBankLoadIds.Clear();

            }
        }
        public void OnEnable()
        {
            // Hooked in OnEnable and unhooked in OnDisable so the handler is attached only while
            // the plugin is enabled.
            On.RoR2.CharacterSpeech.CharacterSpeechController.SpeakNow += this.CharacterSpeechController_SpeakNow;

        }

        private void NpcChatMessage_Deserialize(On.RoR2.Chat.NpcChatMessage.orig_Deserialize orig, RoR2.Chat.NpcChatMessage self, NetworkReader reader)
        {
            orig.Invoke(self, reader);

        }

        public void OnDisable()
        {
            On.RoR2.CharacterSpeech.CharacterSpeechController.SpeakNow -= this.CharacterSpeechController_SpeakNow;
        }

        public enum VoiceChoices
        {
            K_King, 
            Woolie,
        }
        private void CharacterSpeechController_SpeakNow(On.RoR2.CharacterSpeech.CharacterSpeechController.orig_SpeakNow orig, CharacterSpeechController self, ref CharacterSpeechController.SpeechInfo speechInfo)
        {
            // The game's own speech runs first; the voice is added on top of it.
            orig.Invoke(self, ref speechInfo);
            // Only the server detects lines and broadcasts them, so each client hears a line once
            // through the network message.
            if (NetworkServer.active && self.currentCharacterBody && speechInfo.token.Contains("BROTHER"))
            {
                if (RandomLines.Value)
                {
                    // Range with int bounds excludes the maximum, so with two voices this yields
                    // index 0 or 1. Setting VoicePick raises its SettingChanged handler when the
                    // value differs, which swaps the loaded bank before the line plays.
                    VoicePick.Value = (VoiceChoices)EnumValues.GetValue(UnityEngine.Random.Range(0, EnumValues.Length));
                }
                new VoiceActedMithrixNetworkMessage
                {
                    tokenName = speechInfo.token,
                    target = self.currentCharacterBody.gameObject
                }.Send(R2API.Networking.NetworkDestination.Clients);
            }

        }
    }
    /// <summary>
    /// Carries a speech token and the speaking body's game object from the server to clients.
    /// </summary>
    public class VoiceActedMithrixNetworkMessage : INetMessage, ISerializableObject
    {
        public string tokenName;
        public GameObject target;

        /// <summary>
        /// Reads fields in the same order Serialize writes them, target then token; changing one
        /// order without the other breaks the message.
        /// </summary>
        public void Deserialize(NetworkReader reader)
        {
            this.target = reader.ReadGameObject();
            this.tokenName = reader.ReadString();
        }

        /// <summary>
        /// Plays the token as a Wwise event on the target object; if the object cannot be resolved
        /// on this client, the line is skipped and an error is logged.
        /// </summary>
        public void OnReceived()
        {
            if (target)
            {
                AkSoundEngine.PostEvent(tokenName, target);
            }
            else
            {
                Debug.LogError("[BelmezaMithrixPlugin]: Could not locate target of NetworkMessage");
            }
        }

        public void Serialize(NetworkWriter writer)
        {
            writer.Write(target);
            writer.Write(tokenName);
        }
    }
}
