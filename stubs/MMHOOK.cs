// Stand-in for the game's generated On.* hooks: each hook wraps those added before it.
using UnityEngine.Networking;
using SpeechController = RoR2.CharacterSpeech.CharacterSpeechController;

namespace On.RoR2.CharacterSpeech
{
    public static class CharacterSpeechController
    {
        public delegate void orig_SpeakNow(SpeechController self, ref SpeechController.SpeechInfo speechInfo);
        public delegate void hook_SpeakNow(orig_SpeakNow orig, SpeechController self, ref SpeechController.SpeechInfo speechInfo);

        public static event hook_SpeakNow SpeakNow;

        internal static void Run(SpeechController self, ref SpeechController.SpeechInfo speechInfo)
        {
            // The game's own speech (its chat line) is not rebuilt here.
            orig_SpeakNow orig = (SpeechController s, ref SpeechController.SpeechInfo info) => { };
            foreach (hook_SpeakNow hook in SpeakNow?.GetInvocationList() ?? new hook_SpeakNow[0])
            {
                var inner = orig;
                orig = (SpeechController s, ref SpeechController.SpeechInfo info) => hook(inner, s, ref info);
            }
            orig(self, ref speechInfo);
        }
    }
}

namespace On.RoR2.Chat
{
    public static class NpcChatMessage
    {
        public delegate void orig_Deserialize(global::RoR2.Chat.NpcChatMessage self, NetworkReader reader);
    }
}
