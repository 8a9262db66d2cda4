// Stand-in for the Player.IO client: the game server's database (BigDB) as plain tables in memory, answering on a later frame as the network does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PlayerIOClient
{
	public static class PlayerIO
	{
		/// <summary>Whether the server can be reached. A request made while it cannot is lost: no answer, nothing stored.</summary>
		public static bool Reachable = true;

		// The server's tables: they outlive Host.Reset, as a remote server outlives a game restart.
		internal static readonly Dictionary<string, Dictionary<string, DatabaseObject>> tables = new Dictionary<string, Dictionary<string, DatabaseObject>>();

		public static Client Connect (string userId) { return new Client(); }

		/// <summary>For tests: empties the server's tables and makes it reachable again.</summary>
		public static void Clear () { tables.Clear(); Reachable = true; }

		// Sends a request: the server handles requests in order, one frame later.
		internal static void Send (Action request) { if (Reachable) Host.NextFrame(request); }

		internal static Dictionary<string, DatabaseObject> Table (string name)
		{
			Dictionary<string, DatabaseObject> t;
			if (!tables.TryGetValue(name, out t)) tables[name] = t = new Dictionary<string, DatabaseObject>();
			return t;
		}
	}

	public class Client
	{
		public readonly BigDB BigDB = new BigDB();
	}

	public class BigDB
	{
		/// <summary>Answers the stored object, or null when there is none.</summary>
		public void Load (string table, string key, Action<DatabaseObject> callback)
		{
			PlayerIO.Send(() => {
				DatabaseObject o;
				callback(PlayerIO.Table(table).TryGetValue(key, out o) ? o.Copy() : null);
			});
		}

		/// <summary>Answers the stored object, storing an empty one first when there is none.</summary>
		public void LoadOrCreate (string table, string key, Action<DatabaseObject> callback)
		{
			PlayerIO.Send(() => {
				if (!PlayerIO.Table(table).ContainsKey(key)) PlayerIO.Table(table)[key] = new DatabaseObject { table = table, Key = key };
				callback(PlayerIO.Table(table)[key].Copy());
			});
		}

		/// <summary>Answers the stored objects of the keys, in their order (null where there is none).</summary>
		public void LoadKeys (string table, string[] keys, Action<DatabaseObject[]> callback)
		{
			PlayerIO.Send(() => {
				DatabaseObject o;
				callback(keys.Select(k => PlayerIO.Table(table).TryGetValue(k, out o) ? o.Copy() : null).ToArray());
			});
		}

		/// <summary>Answers at most limit objects that have the int property index, highest value first.</summary>
		public void LoadRange (string table, string index, int limit, Action<DatabaseObject[]> callback)
		{
			PlayerIO.Send(() => {
				callback(PlayerIO.Table(table).Values.Where(o => o.Contains(index)).OrderByDescending(o => o.GetInt(index))
					.Take(limit).Select(o => o.Copy()).ToArray());
			});
		}

		/// <summary>Stores obj under key (a new generated key when null), replacing what was there, and answers the stored object.</summary>
		public void CreateObject (string table, string key, DatabaseObject obj, Action<DatabaseObject> callback)
		{
			DatabaseObject stored = obj.Copy();
			stored.table = table;
			stored.Key = key ?? Guid.NewGuid().ToString("N");
			PlayerIO.Send(() => {
				PlayerIO.Table(table)[stored.Key] = stored.Copy();
				if (callback != null) callback(stored.Copy());
			});
		}
	}

	public class DatabaseObject
	{
		internal string table;
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		readonly HashSet<string> changed = new HashSet<string>();	// set since it was loaded

		public string Key { get; internal set; }

		public void Set (string property, int value) { Put(property, value); }
		public void Set (string property, bool value) { Put(property, value); }
		public void Set (string property, string value) { Put(property, value); }
		public void Set (string property, float value) { Put(property, value); }
		public void Set (string property, DateTime value) { Put(property, value); }

		void Put (string property, object value) { properties[property] = value; changed.Add(property); }

		public bool Contains (string property) { return properties.ContainsKey(property); }

		// A property not set reads as its type's default.
		public int GetInt (string property) { return Contains(property) ? Convert.ToInt32(properties[property]) : 0; }
		public bool GetBool (string property) { return Contains(property) && (bool)properties[property]; }
		public string GetString (string property) { return Contains(property) ? (string)properties[property] : null; }
		public float GetFloat (string property) { return Contains(property) ? Convert.ToSingle(properties[property]) : 0f; }
		public DateTime GetDateTime (string property) { return Contains(property) ? (DateTime)properties[property] : default(DateTime); }

		/// <summary>Writes the properties set since loading back to the stored object (nothing for one never stored).</summary>
		public void Save ()
		{
			if (table == null) return;
			string t = table, key = Key;
			Dictionary<string, object> update = changed.ToDictionary(p => p, p => properties[p]);
			changed.Clear();
			PlayerIO.Send(() => {
				DatabaseObject stored;
				if (!PlayerIO.Table(t).TryGetValue(key, out stored)) PlayerIO.Table(t)[key] = stored = new DatabaseObject { table = t, Key = key };
				foreach (KeyValuePair<string, object> p in update) stored.properties[p.Key] = p.Value;
			});
		}

		internal DatabaseObject Copy ()
		{
			DatabaseObject o = new DatabaseObject { table = table, Key = Key };
			foreach (KeyValuePair<string, object> p in properties) o.properties[p.Key] = p.Value;
			return o;
		}
	}
}
