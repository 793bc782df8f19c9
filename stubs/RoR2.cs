// Stand-in for the game's own types that the plugin touches.
using UnityEngine;

namespace RoR2
{
    public class CharacterBody : MonoBehaviour
    {
    }

    public static class Chat
    {
        public class NpcChatMessage
        {
        }
    }
}

namespace RoR2.CharacterSpeech
{
    public class CharacterSpeechController : MonoBehaviour
    {
        public struct SpeechInfo
        {
            public string token;
        }

        public CharacterBody currentCharacterBody { get; set; }

        public void SpeakNow(ref SpeechInfo speechInfo)
        {
            On.RoR2.CharacterSpeech.CharacterSpeechController.Run(this, ref speechInfo);
        }
    }
}

namespace RoR2.WwiseUtils
{
    public struct RtpcSetter
    {
        /// <summary>
        /// Only a stored number here; the game's setter also passes its value to Wwise.
        /// </summary>
        public float value;
    }
}
