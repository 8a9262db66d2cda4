/*
 * Captures a base object's progress into plain fields, writes them to a server record and reads
 * them back under a per-object key prefix, and reapplies them to a freshly spawned copy. Each of
 * the three components is optional: when the object lacks one, its fields keep their defaults but
 * are still saved and loaded.
 */
using UnityEngine;
using System;
using PlayerIOClient;

namespace NTPMP
{
	/// <summary>
	/// A saved building or obstacle of a base: an actor's record plus, where the object has them, its
	/// upgrade state (UpgradeStatCollection), its production times (ProductionCollection) and its
	/// construction (BuildingProduction). Spawning it gives the new object that state back and marks
	/// it loaded, so it catches up on the time spent away.
	/// </summary>
	[Serializable]
	public class LevelObjDatabase : LevelActorDatabase
	{
		public int level;
		public bool upgrading;
		public DateTime upgradeTime;
		public DateTime productionTime;
		public int boost;
		public DateTime boostTime;
		public bool underConstruction;
		public DateTime buildStart;
		
		public LevelObjDatabase () { }
		
		public LevelObjDatabase (string path, GameObject go) : base(path, go.transform)
		{
			UpgradeStatCollection stats = go.GetComponent<UpgradeStatCollection>();
			if(stats != null)
			{
				level = stats.currentIndex;
				upgrading = stats.IsUpgrading() == 1;
				upgradeTime = stats.GrabLatestTime();
			}
			ProductionCollection production = go.GetComponent<ProductionCollection>();
			if(production != null)
			{
				productionTime = production.GrabLatestTime();
				boost = production.GetBoosting();
				boostTime = production.GrabLatestBoostTime();
			}
			BuildingProduction construction = go.GetComponent<BuildingProduction>();
			if(construction != null)
			{
				underConstruction = construction.IsBuilding() == 1;
				// Stored as a start time rather than as seconds built: with localTimer at 90,
				// buildStart is 90 seconds before now in UTC.
				buildStart = DateTime.UtcNow.AddSeconds(-construction.localTimer);
			}
		}
		
		public override void Save (DatabaseObject record, string prefix)
		{
			base.Save(record, prefix);
			record.Set(prefix + "Level", level);
			record.Set(prefix + "Upgrading", upgrading);
			record.Set(prefix + "UpgradeTime", upgradeTime);
			record.Set(prefix + "ProductionTime", productionTime);
			record.Set(prefix + "Boost", boost);
			record.Set(prefix + "BoostTime", boostTime);
			record.Set(prefix + "Building", underConstruction);
			// Every key written here must match one read in Load, since both build names from the
			// same prefix, such as A3Level.
			record.Set(prefix + "BuildStart", buildStart);
		}
		
		public override void Load (DatabaseObject record, string prefix)
		{
			base.Load(record, prefix);
			level = record.GetInt(prefix + "Level");
			upgrading = record.GetBool(prefix + "Upgrading");
			upgradeTime = record.GetDateTime(prefix + "UpgradeTime");
			productionTime = record.GetDateTime(prefix + "ProductionTime");
			boost = record.GetInt(prefix + "Boost");
			boostTime = record.GetDateTime(prefix + "BoostTime");
			underConstruction = record.GetBool(prefix + "Building");
			buildStart = record.GetDateTime(prefix + "BuildStart");
		}
		
		public override GameObject Spawn (Transform parent)
		{
			GameObject go = base.Spawn(parent);
			UpgradeStatCollection stats = go.GetComponent<UpgradeStatCollection>();
			if(stats != null)
			{
				stats.currentIndex = level;
				// The bool goes back as the same 1-or-0 code that IsUpgrading returned when the
				// record was made.
				stats.StartUpgrading(upgrading ? 1 : 0);
				stats.SetLastKnownTime(upgradeTime);
				stats.IsLoaded(true);
			}
			ProductionCollection production = go.GetComponent<ProductionCollection>();
			if(production != null)
			{
				production.SetLastKnownTime(productionTime);
				production.IsBoosting(boost);
				production.SetBoostTime(boostTime);
				production.IsLoaded(true);
			}
			BuildingProduction construction = go.GetComponent<BuildingProduction>();
			if(construction != null)
			{
				construction.underConstruction = underConstruction;
				// The wall-clock gap since buildStart becomes localTimer, so time away counts as
				// built. Saved at 90 seconds and reloaded 10 minutes later gives 690, which passes
				// a TimeToBuild of 10 minutes (600 seconds), so the building finishes on its first
				// Update.
				if(underConstruction)
					construction.localTimer = (float)(DateTime.UtcNow - buildStart).TotalSeconds;
			}
			return go;
		}
	}
}
