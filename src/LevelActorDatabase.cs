using UnityEngine;
using PlayerIOClient;

namespace NTPMP
{
	/// <summary>
	/// A saved actor of a base: the Resources path of its prefab and where it stands. It is written to
	/// and read from the server's base record under a prefix ("A0", "A1" ...).
	/// </summary>
	[System.Serializable]
	public class LevelActorDatabase
	{
		public string prefabPath;
		public Vector3 position;
		public float rotation;
		
		public LevelActorDatabase () { }
		
		public LevelActorDatabase (string path, Transform t)
		{
			prefabPath = path;
			position = t.position;
			rotation = t.eulerAngles.y;
		}
		
		public virtual void Save (DatabaseObject record, string prefix)
		{
			record.Set(prefix + "Prefab", prefabPath);
			record.Set(prefix + "X", position.x);
			record.Set(prefix + "Y", position.y);
			record.Set(prefix + "Z", position.z);
			record.Set(prefix + "Rot", rotation);
		}
		
		public virtual void Load (DatabaseObject record, string prefix)
		{
			prefabPath = record.GetString(prefix + "Prefab");
			position = new Vector3(record.GetFloat(prefix + "X"), record.GetFloat(prefix + "Y"), record.GetFloat(prefix + "Z"));
			rotation = record.GetFloat(prefix + "Rot");
		}
		
		public virtual GameObject Spawn (Transform parent)
		{
			GameObject go = (GameObject)Object.Instantiate(Resources.Load(prefabPath), position, Quaternion.Euler(0, rotation, 0));
			go.transform.parent = parent;
			return go;
		}
	}
}
