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
		
		public virtual void Save (DatabaseObject o, string p)
		{
			o.Set(p + "Prefab", prefabPath);
			o.Set(p + "X", position.x);
			o.Set(p + "Y", position.y);
			o.Set(p + "Z", position.z);
			o.Set(p + "Rot", rotation);
		}
		
		public virtual void Load (DatabaseObject o, string p)
		{
			prefabPath = o.GetString(p + "Prefab");
			position = new Vector3(o.GetFloat(p + "X"), o.GetFloat(p + "Y"), o.GetFloat(p + "Z"));
			rotation = o.GetFloat(p + "Rot");
		}
		
		public virtual GameObject Spawn (Transform parent)
		{
			GameObject go = (GameObject)Object.Instantiate(Resources.Load(prefabPath), position, Quaternion.Euler(0, rotation, 0));
			go.transform.parent = parent;
			return go;
		}
	}
}
