using UnityEngine;

namespace NorriLix
{
    /// <summary>
    /// A player as a social network and the cloud know them.
    /// </summary>
    public class UserInfo
    {
        public string socialId;
        public string cloudId;
        public string firstName;
        public string lastName;
        public int score;
        public Texture2D picture;
    }

    /// <summary>
    /// A gift waiting for this player, from one sender.
    /// </summary>
    public class RequestInfo
    {
        public string requestId;
        public string senderId;
        public string payload;
        public string firstName;
        public string lastName;
        public Texture2D picture;
    }

    public enum RewardStatus
    {
        PENDIND, YES, NO
    }
}
