/*
 * Settings for ads, grouped by platform and then network; the classes are serializable, so
 * JsonUtility can fill them from JSON text.
 */
namespace NorriLix
{
    [System.Serializable]
    public class AdConfig
    {
        public AndroidConfig android;

        [System.Serializable]
        public class AndroidConfig
        {
            public AdMobConfig adMob;
        }

        [System.Serializable]
        public class AdMobConfig
        {
            public string adUnit;
        }
    }
}
