/*
 * Static front end over one ICloud agent for the profile, user, score, leaderboard and gift calls.
 * Init must run before any other member, because every call is forwarded to the stored agent.
 * SubmitUser and SubmitScore flatten their arguments into a string dictionary with fixed keys. The
 * other methods pass their arguments straight through. Social reads its identity fields from its
 * own Info, calls these methods, and for the leaderboard calls keeps the response payload.
 */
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
		/// <summary>
		/// Shared by every static member; replaced on each Init call.
		/// </summary>
		static ICloud agent;

		public static string UserId => agent.UserId;

		public static void Init(ICloud agent)
		{
			Cloud.agent = agent;
		}

		public static Task<bool> SaveProfile()
		{
			return agent.SaveProfile();
		}

		public static Task<bool> LoadProfile()
		{
			return agent.LoadProfile();
		}

#region User
		/// <summary>
		/// Optional arguments default to "", so all nine keys are always present in the dictionary.
		/// The keys are distinct literals, so Add never throws for a duplicate.
		/// </summary>
		public static Task<AgentResponse> SubmitUser(string id, string network, string firstName, string lastName, string gender = "", string email = "", string token = "", string refreshToken = "", string recommendId = "")
		{
			Dictionary<string, string> playerdata = new Dictionary<string, string>();
			playerdata.Add("uid", id);
			playerdata.Add("network", network);
			playerdata.Add("first_name", firstName);
			playerdata.Add("last_name", lastName);
			playerdata.Add("gender", gender);
			playerdata.Add("email", email);
			playerdata.Add("token", token);
			playerdata.Add("refreshToken", refreshToken);
			playerdata.Add("recommendId", recommendId);
			return agent.SubmitUser(playerdata);

		}
#endregion

#region Score
		public static Task<AgentResponse> SubmitScore(string id, string network, string firstName, string lastName, int score)
		{
			Dictionary<string, string> playerdata = new Dictionary<string, string>();
			playerdata.Add("uid", id);
			playerdata.Add("network", network);
			playerdata.Add("first_name", firstName);
			playerdata.Add("last_name", lastName);
			// The score travels as text; for example, 1500 becomes "1500".
			playerdata.Add("score", score.ToString());
			return agent.SubmitScore(playerdata);
		}		

		
		public static Task<AgentResponse> GetTopPlayers(string network, int limit)
		{
			// On success the payload is a List<UserInfo>, which Social casts back.
			return agent.GetTopPlayers(network, limit);
		}

		public static Task<AgentResponse> GetTopFriends(string network, int limit)
		{
			// This reads Social.Info, so Social.Init must have run before this call.
			Debug.Log(Social.Info.userId);
			// Only the friends in Social.Info are looked up; with none the list is empty.
			return agent.GetTopFriends(network, limit);
		}


#endregion

		#region Store
        public static Task<bool> GetGift()
        {
			return agent.GetGift();
        }
		public static Task<AgentResponse> SendGift(string receiverId, string provider, string payload)
        {
			// The payload is stored as a string, so a structured gift has to be serialized by the
			// caller.
			return agent.SendGift(receiverId, provider, payload);
        }

		/// <summary>
		/// Accepting and ignoring share one agent call and differ only in the flag: true here,
		/// false in IgnoreGift.
		/// </summary>
		public static Task<bool> AcceptGift(string id) {
			return agent.UpdateGift(true, id);
		}

		public static Task<bool> IgnoreGift(string id) {
			return agent.UpdateGift(false, id);
		}
		#endregion
	}
}
