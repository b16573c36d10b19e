using System.Threading.Tasks;
using UnityEngine;

namespace NorriLix
{
    /// <summary>
    /// The guest login: this device is the account, and nothing can be shared from it.
    /// </summary>
    public class PrivateSocial : ISocial
    {
        public async Task<bool> Login(string username, string password)
        {
            Social.Info.network = "Device";
            Social.Info.userId = Information.System.GetDeviceHash();
            Social.Info.firstName = string.Empty;
            Social.Info.lastName = string.Empty;
            Social.Info.email = string.Empty;
            Social.Info.loggedIn = true;

            // The user record is written before the login answers, so it can be read next.
            var response = await Social.SubmitUser();
            return response != null && response.succeeded;
        }

        public Task<bool> Logout()
        {
            Social.Info.loggedIn = false;
            return Task.FromResult(true);
        }

        public Task<bool> Invite()
        {
            return Task.FromResult(false);
        }

        public Task<bool> PostRecommend()
        {
            return Task.FromResult(false);
        }

        public Task<bool> PostAchievement(string id)
        {
            return Task.FromResult(false);
        }

        public Task<bool> PostScore(int score)
        {
            return Task.FromResult(false);
        }

        public void GetProfilePicture(string userId, Texture2D picture)
        {
        }
    }
}
