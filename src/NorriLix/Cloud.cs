using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Linq;

namespace NorriLix
{
    public class Cloud
    {
#region User
		/// <summary>
		/// Optional fields default to empty strings, so every key is always present in the posted
		/// JSON.
		/// </summary>
		public static Task<AgentResponse> SubmitUser(string id, string network, string firstName, string lastName, string gender = "", string email = "", string token = "", string refreshToken = "", string recommendId = "")
		{
			Dictionary<string, object> playerdata = new Dictionary<string, object>();
			playerdata.Add("id", id);
			playerdata.Add("network", network);
			playerdata.Add("firstName", firstName);
			playerdata.Add("lastName", lastName);
			playerdata.Add("gender", gender);
			playerdata.Add("email", email);
			playerdata.Add("token", token);
			playerdata.Add("refreshToken", refreshToken);
			playerdata.Add("recommendId", recommendId);
			return Agent.Post("user/update", JsonConvert.SerializeObject(playerdata));

		}
#endregion

#region Score
		public static Task<AgentResponse> SubmitScore(string id, string network, string firstName, string lastName, int score)
		{
			Dictionary<string, object> playerdata = new Dictionary<string, object>();
			playerdata.Add("id", id);
			playerdata.Add("network", network);
			playerdata.Add("firstName", firstName);
			playerdata.Add("lastName", lastName);
			playerdata.Add("score", score);
			return Agent.Post("score/submit", JsonConvert.SerializeObject(playerdata));
		}		

		
		public static async Task<AgentResponse> GetTopPlayers(string network, int limit)
		{
			Dictionary<string, object> playerdata = new Dictionary<string, object>();
			// The id here is built from the network, an underscore and the device hash, so a
			// network "n" gives "n_" followed by the hash. GetTopFriends sends Info.userId
			// instead.
			playerdata.Add("userId", Social.Info.network + "_" + Information.System.GetDeviceHash());
			playerdata.Add("network", Social.Info.network);
			playerdata.Add("firstName", "");
			playerdata.Add("lastName", "");
			playerdata.Add("limit", limit);
			
			var response = await Agent.Post("score/get/players", JsonConvert.SerializeObject(playerdata));
			if (response!=null && response.succeeded) {
				// On success the raw payload is replaced with a parsed List<UserInfo>, which
				// Social casts back.
				response.payload = LitJson.JsonMapper.ToObject<List<UserInfo>>(response.payload.ToString());
			}
			return response;
		}

		public static async Task<AgentResponse> GetTopFriends(string network, int limit)
		{
			Debug.Log(Social.Info.userId);

			Dictionary<string, object> playerdata = new Dictionary<string, object>();
			playerdata.Add("userId", Social.Info.userId);
			playerdata.Add("network", Social.Info.network);
			playerdata.Add("firstName", "");
			playerdata.Add("lastName", "");
			playerdata.Add("limit", limit);
			// Only friend ids are sent. An empty friends list posts an empty array.
			playerdata.Add("friends", Social.Info.friends.Select(x => x.socialId).ToList());
			var jsonPlayerdata = JsonConvert.SerializeObject(playerdata);
			var response = await Agent.Post("score/get/friends", jsonPlayerdata);
			if (response!=null && response.succeeded) {
				response.payload = LitJson.JsonMapper.ToObject<List<UserInfo>>(response.payload.ToString());
			}
			return response;
		}


#endregion

		#region Store
        /// <summary>
        /// The gift calls send the key "provider" where the score calls send "network". Both take
        /// their value from Social.Info.network.
        /// </summary>
        public static async Task<bool> GetGift()
        {
			Dictionary<string, object> playerdata = new Dictionary<string, object>();
			playerdata.Add("userId", Social.Info.userId);
			playerdata.Add("provider", Social.Info.network);
			AgentResponse response = await Agent.Post("store/get/gifts", JsonConvert.SerializeObject(playerdata), false);
			if (response!=null && response.succeeded) {
				// Gifts are stored straight into Social.Info and replace the previous list. The
				// caller sees only true or false.
				Social.Info.gifts = LitJson.JsonMapper.ToObject<List<RequestInfo>>(response.payload.ToString());
				return true;
			} else
			{
				return false;
			}
        }
		public static async Task<AgentResponse> SendGift(string receiverId, string provider, string payload)
        {
			// The payload goes under the key "data" as a string, so a structured gift has to be
			// serialized by the caller.
			Dictionary<string, object> _data = new Dictionary<string, object>();
			_data.Add("userId", Social.Info.userId);
			_data.Add("provider", Social.Info.network);
			_data.Add("receiverId", receiverId);
			_data.Add("data", payload);
			
			return await Agent.Post("store/send/gift", JsonConvert.SerializeObject(_data));
        }

		/// <summary>
		/// A null response counts as failure, the same as one with succeeded false.
		/// </summary>
		public static async Task<bool> AcceptGift(string id) {
			Dictionary<string, object> _data = new Dictionary<string, object>();
			_data.Add("userId", Social.Info.userId);
			_data.Add("provider", Social.Info.network);
			_data.Add("requestId", id);
			AgentResponse response = await Agent.Post("store/accept/gift", JsonConvert.SerializeObject(_data));
			if (response!=null && response.succeeded) {
				return true;
			}
			else
			{
				return false;
			}
		}

		public static async Task<bool> IgnoreGift(string id) {
			Dictionary<string, object> _data = new Dictionary<string, object>();
			_data.Add("userId", Social.Info.userId);
			_data.Add("provider", Social.Info.network);
			_data.Add("requestId", id);
			AgentResponse response = await Agent.Post("store/ignore/gift", JsonConvert.SerializeObject(_data));
			if (response!=null && response.succeeded) {
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion
	}
}
