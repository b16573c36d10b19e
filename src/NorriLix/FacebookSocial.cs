/*
 * Implements ISocial on the Facebook SDK: login, feed posts built from SocialConfig entries, app
 * invites, and loading the user's profile, friends and pictures into Social.Info. Each
 * Task-returning operation starts an SDK call whose callback writes the shared nullable success
 * field. CreateAwaitingTask clears that field and polls it once a second until a callback sets it.
 * Login continues through GetMyProfile and SetMyProfile, which fills Social.Info and awaits
 * Social.SubmitUser and SubmitScore before reporting. All operations share one success field, so
 * each awaiting task reports whichever callback sets it next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace NorriLix
{
    public class FacebookSocial : ISocial
    {
        /// <summary>
        /// Null means a result is still awaited; callbacks set true or false to release
        /// CreateAwaitingTask.
        /// </summary>
        private bool? success;

        public FacebookSocial()
        {
            // FB.Init completes asynchronously; InitCallback activates the app only once the SDK
            // reports it is initialized.
            FB.Init(InitCallback);
        }

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
        }

        public Task<bool> Login(string username, string password)
        {
            Social.Info.network = "Facebook";

            // An existing session skips the login dialog and goes straight to fetching the
            // profile.
            if (FB.IsLoggedIn)
            {
                this.GetMyProfile();
            }
            else
            {
                var permissions = new List<string>();
                permissions.Add("public_profile");
                permissions.Add("email");
                permissions.Add("user_friends");

                FB.LogInWithReadPermissions(permissions, result =>
                {                    
                    if (FB.IsLoggedIn)
                    {
                        this.GetMyProfile();
                    }
                    else
                    {
                        // A failed login reports false at once; on success the result is left to
                        // SetMyProfile.
                        this.success = false;
                    }
                });
            }

            return CreateAwaitingTask();
        }

        public Task<bool> Logout()
        {
            FB.LogOut();
            // Only the loggedIn flag is cleared; the other Social.Info fields keep their values.
            Social.Info.loggedIn = false;
            return Task.FromResult(true);
        }

        public Task<bool> PostRecommend()
        {
            var posted = this.Post("recommend", 0, result =>
            {                
                this.HandleShareResult(result);
            });

            // Post returns false when no config entry matches, so no dialog opens and nothing is
            // awaited.
            return posted ? CreateAwaitingTask() : Task.FromResult(false);
        }

        public Task<bool> PostScore(int score)
        {
            var posted = this.Post("score", score, result =>
            {                
                this.HandleShareResult(result);
            });

            return posted ? CreateAwaitingTask() : Task.FromResult(false);
        }

        /// <summary>
        /// The achievement id doubles as the config entry id, and no score is substituted.
        /// </summary>
        public Task<bool> PostAchievement(string id)
        {
            var posted = this.Post(id, 0, result =>
            {                
                this.HandleShareResult(result);
            });

            return posted ? CreateAwaitingTask() : Task.FromResult(false);
        }

        private bool Post(string id, int score, FacebookDelegate<IShareResult> callback)
        {
            var item = this.GetShareObject(id);
            // Supplies every field left empty in the matching entry; it is dereferenced without a
            // null check once an entry is found.
            var defaultItem = this.GetShareObject("default");

            if (item == null)
            {
                return false;
            }

            // For example, an entry with an empty link takes the default entry's link while
            // keeping its own name.
            var description = string.IsNullOrEmpty(item.description) ? defaultItem.description : item.description;
            var link = string.IsNullOrEmpty(item.link) ? defaultItem.link : item.link;
            var name = string.IsNullOrEmpty(item.name) ? defaultItem.name : item.name;
            var picture = string.IsNullOrEmpty(item.picture) ? defaultItem.picture : item.picture;
            var caption = string.IsNullOrEmpty(item.caption) ? defaultItem.caption : item.caption;

            description = description.Replace("[score]", score + string.Empty);

            // Link and picture must be absolute URIs, since new Uri throws on relative or empty
            // strings.
            FB.FeedShare(
                string.Empty,
                new Uri(link),
                name,
                caption,
                description,
                new Uri(picture),
                string.Empty,
                callback
            );           
            return true;
        }

        private async Task<bool> CreateAwaitingTask()
        {            
            this.success = null;
            while (!this.success.HasValue)
            {
                // Polling once a second means a result is seen up to a second late; the task never
                // completes if no callback sets success.
                await Task.Delay(1000);
            }
            return this.success.Value;
        }

        private void HandleShareResult(IShareResult result)
        {
            // A raw result containing "cancelled" also counts as failure, besides the Cancelled
            // flag and an error message.
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.RawResult.Contains("cancelled"))
            {
                this.success = false;
            }
            else
            {                
                this.success = true;
            }
        }

        private SocialObject GetShareObject(string id)
        {
            // SingleOrDefault gives null when no entry has this id and throws when more than one
            // does.
            return Local.GetConfig<SocialConfig>().objects.SingleOrDefault(o => o.id == id);
        }

        private void GetMyProfile()
        {            
            // The login flag and token are stored before the profile request returns, so they are
            // set even if that request fails.
            Social.Info.loggedIn = true;
            Social.Info.userId = AccessToken.CurrentAccessToken.UserId;
            Social.Info.accessToken = AccessToken.CurrentAccessToken.TokenString;
            var fields = ".fields(first_name,last_name)";
            // The nested fields expression makes the friends edge return each friend's first and
            // last name.
            FB.API("/me?fields=first_name,last_name,email,friends" + fields, HttpMethod.GET, this.SetMyProfile);
        }

        /// <summary>
        /// Handles the profile response; success is set only after both submissions below have
        /// returned.
        /// </summary>
        private async void SetMyProfile(IResult result)
        {
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                this.success = false;
                return;
            }

            JObject jsonObject = JsonConvert.DeserializeObject<JObject>(result.RawResult);
            Social.Info.firstName = (string)jsonObject["first_name"];
            Social.Info.lastName = (string)jsonObject["last_name"];

            // Email is copied only when the response contains it; otherwise the previous value
            // remains.
            if (jsonObject["email"] != null)
            {
                Social.Info.email = (string)jsonObject["email"];
            }

            // Get friends
            Social.Info.friends.Clear();
            // The friends list was cleared just above, so a repeated login replaces the list
            // instead of appending to it.
            if (jsonObject["friends"] != null)
            {
                var friends = (JObject)jsonObject["friends"];
                
                foreach (var friend in friends["data"])
                {
                    // The empty 0x0 texture is a placeholder that GetProfilePicture fills in place
                    // later, so the friend can be added before the image arrives.
                    var newFriend = new UserInfo
                    {
                        socialId = (string)friend["id"],
                        firstName = (string)friend["first_name"],
                        lastName = (string)friend["last_name"],
                        picture = new Texture2D(0, 0)
                    };

                    this.GetProfilePicture(newFriend.socialId, newFriend.picture);

                    Social.Info.friends.Add(newFriend);
                }
            }

            // Get my picture
            Social.Info.picture = new Texture2D(0, 0);
            this.GetProfilePicture(Social.Info.userId, Social.Info.picture);

            // Both submissions must succeed for login to report true; the score is submitted as 0.
            var user = await Social.SubmitUser();
            var score = await Social.SubmitScore(0);
            this.success = user.succeeded && score.succeeded;
        }

        public void GetProfilePicture(string userId, Texture2D picture)
        {
            // redirect=false makes the Graph API answer with JSON holding the image url rather
            // than the image itself, requested at 100x100.
            FB.API(
                    userId + "/picture?height=100&width=100&redirect=false", 
                    HttpMethod.GET,
                    async (result) =>
                    {
                        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
                        {
                            // Failures are only logged, leaving the texture as its empty
                            // placeholder.
                            Debug.LogError(result.Error);
                            return;
                        }
                        JObject response = JsonConvert.DeserializeObject<JObject>(result.RawResult);
                        JObject data = (JObject)response["data"];

                        if (data["url"] != null)
                        {
                            using var www = UnityWebRequestTexture.GetTexture((string)data["url"]);
                            www.SendWebRequest();
                            // The download is polled once a second; the using declaration disposes
                            // the request after the image is loaded.
                            while (!www.isDone)
                            {  
                                await Task.Delay(1000);
                            }
                            // LoadImage replaces the texture's contents and resizes it, which is
                            // why a 0x0 texture works as the starting placeholder.
                            picture.LoadImage(www.downloadHandler.data);
                        }                        
                    });
        }

        public Task<bool> Invite()
        {
            FB.AppRequest(
                message: Local.GetConfig<SocialConfig>().inviteMessage,
                callback: result =>
                {
                    if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
                    {
                        this.success = false;
                        return;
                    }

                    JObject response = JsonConvert.DeserializeObject<JObject>(result.RawResult);
                    // The invite counts as sent only when the response carries a request field.
                    if (response["request"] != null)
                    {
                        Debug.Log(response["request"]);
                        this.success = true;
                    }
                    else
                    {
                        this.success = false;
                    }
                }
            );

            return CreateAwaitingTask();
        }
    }
}
