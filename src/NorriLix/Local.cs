using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NorriLix
{
	/// <summary>
	/// Profiles kept on the device through PlayerPrefs, one live object per profile type, and the
	/// configs read once from the JSON files under Resources.
	/// </summary>
	public static class Local
	{
		public static class ProfileKatsu
		{
			public static readonly List<Profile> Objects = new List<Profile>();
		}

		static Dictionary<Type, object> configs = new Dictionary<Type, object>();

		/// <summary>
		/// Builds the profiles from their defaults and fills them with what was saved on this device.
		/// </summary>
		public static void Init()
		{
			ProfileKatsu.Objects.Clear();
			ProfileKatsu.Objects.AddRange(Defaults());
			ProfileKatsu.Objects.ForEach(p => p.Init(PlayerPrefs.GetString(p.GetType().Name, string.Empty)));
		}

		public static T GetConfig<T>()
		{
			if (!configs.ContainsKey(typeof(T)))
			{
				configs[typeof(T)] = JsonUtility.FromJson(Resources.Load<TextAsset>(typeof(T).Name).text, typeof(T));
			}
			return (T)configs[typeof(T)];
		}

		/// <summary>
		/// The same live object every time, so changes made on it are the ones saved.
		/// </summary>
		public static T GetProfile<T>() where T : Profile
		{
			return ProfileKatsu.Objects.OfType<T>().First();
		}

		public static void SaveProfile()
		{
			ProfileKatsu.Objects.ForEach(p => PlayerPrefs.SetString(p.GetType().Name, p.GetJson()));
		}

		/// <summary>
		/// Sets each live profile back to its defaults in place; nothing saved is touched.
		/// </summary>
		public static void ResetProfile()
		{
			var defaults = Defaults();
			ProfileKatsu.Objects.ForEach(p => p.Init(defaults.First(d => d.GetType() == p.GetType()).GetJson()));
		}

		/// <summary>
		/// The first character of the config is the one a new player owns and runs with.
		/// </summary>
		static List<Profile> Defaults()
		{
			var first = GetConfig<CharacterConfig>().characters[0];
			return new List<Profile>
			{
				new PlayerProfile { characterIDCurrent = first.id },
				new CharacterProfile { characters = { new CharacterData { id = first.id, currentStamina = first.maxStamina } } },
				new DailyMissionProfile { playLimit = GetConfig<DailyMissionConfig>().maxPlayLimitPerDay }
			};
		}
	}
}
