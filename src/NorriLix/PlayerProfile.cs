/*
 * Holds the player's saved progress and settings as plain public fields of a Profile subclass.
 */
using System.Xml.Serialization;

namespace NorriLix
{
    public class PlayerProfile : Profile
    {
        public string Name;
        public double money;
        public double bestDistance;
        public double totalDistance;
        public string characterIDCurrent;
        public bool removeAd;
        public bool tutorial;
    }
}
