using System.Collections.Generic;

namespace NorriLix
{
    /// <summary>
    /// The characters in card order; keyName is a Player.Character name.
    /// </summary>
    [System.Serializable]
    public class CharacterConfig
    {
        public List<Character> characters = new List<Character>();
    }

    [System.Serializable]
    public class Character
    {
        public string id;
        public string keyName;
        public int price;
        public int maxStamina;
        /// <summary>
        /// Seconds for one stamina point to come back.
        /// </summary>
        public int recoverTime;
    }
}
