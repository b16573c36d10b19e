using System.Collections.Generic;

namespace NorriLix
{
    /// <summary>
    /// Share posts by id (empty fields fall back to the "default" entry), the invite text and the
    /// seconds between two gifts to the same friend.
    /// </summary>
    [System.Serializable]
    public class SocialConfig
    {
        public List<SocialObject> objects = new List<SocialObject>();
        public string inviteMessage;
        public int giftDelay;
    }

    [System.Serializable]
    public class SocialObject
    {
        public string id;
        public string description;
        public string link;
        public string name;
        public string picture;
        public string caption;
    }
}
