/*
 * Saved character state: CharacterProfile keeps one CharacterData per character, holding its
 * current stamina and the timestamp that stamina recovery counts from, with XML names for
 * serialization.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace NorriLix
{
    public class CharacterProfile : Profile
    {
        public List<CharacterData> characters = new List<CharacterData>();
        public int lastCharacterMoneyStep;
    }

    [System.Serializable]
    public class CharacterData
    {
        [XmlAttribute("ID")] public string id;
        [XmlElement("CurrentStamina")]
        public int currentStamina;
        [XmlElement("TimeStamp")] public int timestamp;
    }
}
