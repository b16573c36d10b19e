/*
 * Converts between Unix timestamps and local DateTime values and keeps one shared clock offset
 * between this device and the server. SetTimeDifference sets the offset, GetDateTimeByLocal adds
 * it and DateTimeToUnixTimestampToTimeServer takes it away. Until SetTimeDifference runs the
 * offset is 0, so those two conversions change nothing. The class also maps a profile image id to
 * an avatar sprite and reports whether any network is reachable.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Footpath
{
    public class Utils : MonoBehaviour
    {
        /// <summary>
        /// Seconds by which the local clock is ahead of the server, or negative when it is behind.
        /// </summary>
        public static double timeDiffServer = 0;
        public static System.DateTime GetDateTimeByLocal(double timestamp)
        {
            return GetDateTimeByLocal(UnixTimeStampToDateTime(timestamp));
        }

        public static System.DateTime GetDateTimeByLocal(System.DateTime dateTime)
        {
            return dateTime.AddSeconds(timeDiffServer);
        }

        public static void SetTimeDifference(double serverTimestamp)
        {
            // Example: if the device reads 30 s later than the server timestamp, the offset
            // becomes 30.
            Utils.timeDiffServer = System.DateTime.Now.Subtract(UnixTimeStampToDateTime(serverTimestamp)).TotalSeconds;
            Debug.Log("Time Diff : " + Utils.timeDiffServer + "s");
        }

        public static System.DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dateTime = dateTime.AddSeconds(unixTimeStamp).ToLocalTime();
            return dateTime;
        }

        public static double DateTimeToUnixTimestamp(System.DateTime dateTime)
        {
            System.DateTime dateLocalToUTC = System.TimeZoneInfo.ConvertTimeToUtc(dateTime);
            System.TimeSpan timeSpan = dateLocalToUTC - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            return timeSpan.TotalSeconds;
        }

        public static double DateTimeToUnixTimestampToTimeServer(System.DateTime dateTime)
        {
            // Inverse of GetDateTimeByLocal: with an offset of 30, a local time maps to its Unix
            // seconds minus 30.
            return DateTimeToUnixTimestamp(dateTime) + (0 - timeDiffServer);
        }

        public static Sprite GetAvatarSpriteByUserInfoData(string profileImg)
        {
            // Ids starting with 'F' use the loaded Facebook picture, and ids starting with 'P'
            // name a bundled avatar, so 'P1' looks up 'Avatar_1'.
            if (profileImg.StartsWith("F"))
            {
                return UserData.Instance.FacebookSpr;
            }
            else if (profileImg.StartsWith("P"))
            {
                return SpriteListManager.Instance.GetSprite("Avatar_" + profileImg.Substring(1));
            }
            else
            {
                Debug.LogError("Not found avatar sprite : " + profileImg);
                return SpriteListManager.Instance.GetSprite("Avatar_01");
            }
        }

        public static bool CheckInternetConnection()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
