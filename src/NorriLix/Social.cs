/*
 * Unity component with a static social-network layer: a SocialInfo record of the current user, and
 * an ISocial agent for login, invites and posts. Init must run before anything else. It creates a
 * fresh Info and stores the agent. Cloud-backed calls take userId, network, names and email from
 * Info and go through Cloud, so Info has to be filled first and Cloud must be initialized too. The
 * two leaderboard methods await Cloud and write the returned payload into Info's lists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorriLix {
	public class Social : MonoBehaviour {

        static ISocial agent;
        /// <summary>
        /// Only Init replaces this, and each call discards the earlier record.
        /// </summary>
        public static SocialInfo Info { get; private set;}

        public class SocialInfo {
            public bool loggedIn;
			public string userId;
			public string accessToken;
			public string network;
            
            public string firstName;
            public string lastName;
            public string email;
            /// <summary>
            /// The lists start empty, so they can be read before any fetch.
            /// </summary>
            public List<UserInfo> friends = new List<UserInfo>();
			public List<UserInfo> topFriends = new List<UserInfo>();
			public List<UserInfo> topPlayers = new List<UserInfo>();

			public List<RequestInfo> gifts = new List<RequestInfo>();
			
            public Texture2D picture;
		}

        public static void Init(ISocial agent) {
			Info = new SocialInfo();
            Social.agent = agent;
        }

        public static Task<bool> Login(string username = null, string password = null)
        {
            return agent.Login(username, password);
        }
        public static Task<bool> Logout()
        {
            return agent.Logout();
        }
        public static Task<bool> Invite()
        {
            return agent.Invite();
        }
        public static Task<bool>PostRecommend() {
            return agent.PostRecommend();
        }

        public static Task<bool>PostAchivement(string id) {
            return agent.PostAchievement(id);
        }
        
        public static Task<bool>PostScore(int score) {
            return agent.PostScore(score);
        }

		public static Task<AgentResponse> SubmitUser() {
			// Gender is sent as empty, and the token fields keep Cloud's empty defaults.
			return Cloud.SubmitUser(Info.userId, Info.network, Info.firstName, Info.lastName, "", Info.email);
		}

		public static Task<AgentResponse> SubmitScore(int score) {
			return Cloud.SubmitScore(Info.userId, Info.network, Info.firstName, Info.lastName, score);
		}

		public static Task<bool> GetGift() {
			return Cloud.GetGift();
		}

		public static Task<AgentResponse> SendGift(string receiverId, string payload) {
			// The provider is always the network stored in Info.
			return Cloud.SendGift(receiverId, Info.network, payload);
		}

		public static Task<bool> AcceptGift(string requestId) {
			return Cloud.AcceptGift(requestId);
		}

		public static Task<bool> IgnoreGift(string requestId) {
			return Cloud.IgnoreGift(requestId);
		}

		public static async Task<bool> GetTopPlayers(int limit) {
			var response = await Cloud.GetTopPlayers(Info.network, limit);
			// The payload is cast directly, so it must be a List<UserInfo> or null. The list is
			// replaced even when the call did not succeed.
			Info.topPlayers = (List<UserInfo>)response.payload;
			return response.succeeded;
		}

		public static async Task<bool> GetTopFriends(int limit) {
			var response = await Cloud.GetTopFriends(Info.network, limit);
			// The same cast and replacement rules apply here as for topPlayers.
			Info.topFriends = (List<UserInfo>)response.payload;
			return response.succeeded;
		}

        public static void GetProfilePicture(string userId, Texture2D picture) {
            // The texture object is handed to the agent as is.
            agent.GetProfilePicture(userId, picture);
        }
	}
}
