/*
 * Each call answers through a Task; in PrivateSocial, Logout always answers true and the four
 * sharing calls answer false.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace NorriLix
{
    /// <summary>
    /// A sign-in network; Login fills Social.Info.
    /// </summary>
    public interface ISocial
    {
        Task<bool> Login(string username, string password);
        Task<bool> Logout();
        Task<bool> Invite();
        Task<bool> PostRecommend();
        Task<bool> PostAchievement(string id);
        Task<bool> PostScore(int score);
        void GetProfilePicture(string userId, Texture2D picture);
    }
}
