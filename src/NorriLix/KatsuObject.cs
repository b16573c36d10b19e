/*
 * A base for objects that can be filled from JSON and turned back into JSON.
 */
using UnityEngine;

using System.Linq;

using System;
using System.Reflection;
using System.Security.Cryptography;

namespace NorriLix
{
	public class KatsuObject
	{
		public KatsuObject()
		{
		}

		public void Init(string json)
		{
			if (String.IsNullOrEmpty(json)) return;
			// JSON is parsed into a new object of the runtime subclass, not of KatsuObject.
			object profile =  JsonUtility.FromJson(json, this.GetType());
			// Every field reflection returns is then copied into this instance, so the object is
			// filled in place. When json is null or empty, the fields are left as they were.
			this.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).ToList().ForEach(f => f.SetValue(this, f.GetValue(profile)));
		}

		public string GetJson()
		{
			return JsonUtility.ToJson(this);
		}

		public string GetHash() {
			// The hash is that of the JSON text, so objects with equal serialized fields give the
			// same string.
			return JsonUtility.ToJson(this).GetHashCode().ToString();
		}
	}
}
