using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds units, harvesters and structures for one faction from prefab and platform tables, and
/// reports finished units and structures through events. A unit is a platform index plus a weapon
/// index within that platform. Its parameters and required structures come from summing and merging
/// both parts, and the faction then filters out requirements it already meets. Init must set the
/// faction before any construction.
/// </summary>
public class UnitConstructor : MonoBehaviour
{
	public struct UnitParams
	{
		public Target.Type type;
		public int weaponIndex;
		public int platformIndex;
		public int price;
		public int supply;
		public float constructTime;
		public float damage;
		public float health;
		public float speed;
		public UnitWeapon.Type weaponType;
		/// <summary>
		/// Holds only the requirements the faction has not yet met, as filtered by
		/// Faction.GetRequiredStructrures.
		/// </summary>
		public List<Structure> requiredStructure;
	}

	public event Action<UnitConstructor, Structure> onStructureConstructed;
	public event Action<UnitConstructor, Unit> onUnitConstructed;

	public Unit unitPrefab;
	public UnitPlatform[] platforms;

	public Harvester harvesterPrefab;

	public Structure[] structures;

	private Faction faction;

	public void Init (Faction faction)
	{
		this.faction = faction;
	}

	/// <summary>
	/// Stays null until SetUnavailableStructures is called, and null means every structure is
	/// allowed.
	/// </summary>
	public List<int> unavailableStructures { get; private set; }

	/// <summary>
	/// Always reads platform 0's weapons, so CheckWeaponAvailability treats weapon indices as
	/// belonging to that platform.
	/// </summary>
	public UnitWeapon[] weapons { get { return (platforms.Length > 0 ? platforms[0].weapons : null); } }

	public Unit ConstructUnit (Vector3 position, Quaternion rotation, int platformIndex, int weaponIndex)
	{
		var unit = unitPrefab.Instantiate<Unit>(position, rotation);
	
		// The weapon is taken from the chosen platform's own weapon list, so weaponIndex is
		// relative to that platform.
		var platform = platforms[platformIndex].Instantiate<UnitPlatform>(unit);
		var weapon = platform.weapons[weaponIndex].Instantiate<UnitWeapon>(unit);
		
		unit.Init(faction, platform, weapon);
		
		// Raised after unit.Init, so listeners receive a unit that is already set up.
		if (onUnitConstructed != null)
			onUnitConstructed(this, unit);

		return unit;
	}

	public Harvester ConstructHarvester (Vector3 position, Quaternion rotation)
	{
		var harvester = harvesterPrefab.Instantiate<Harvester>(position, rotation);

		harvester.Init(faction);

		return harvester;
	}

	/// <summary>
	/// A forced structure reports completion at once. Otherwise onStructureConstructed waits for
	/// the structure's own onConstructionCompleted.
	/// </summary>
	public Structure ConstructStructure (Platform platform, int structureIndex, bool forced = false)
	{
		var structure = structures[structureIndex].Instantiate<Structure>(platform.position, platform.rotation);
		
		structure.Construct (platform, faction, forced);

		if (forced)
		{
			if (onStructureConstructed != null)
				onStructureConstructed (this, structure);
		}
		else
		{
			structure.onConstructionCompleted += OnStructureConstructionCompleted;
		}

		return structure;
	}

	/// <summary>
	/// Joins platform and weapon requirements without duplicates. The faction then drops those
	/// already met, so an empty result means the unit can be built.
	/// </summary>
	public List<Structure> GetRequiredStructures (int platformIndex, int weaponIndex)
	{
		var requiredStructrures = new List<Structure>();
		
		var platform = platforms[platformIndex];
		var weapon = platform.weapons[weaponIndex];
		
		for (int i = 0; i < platform.requiredStructrures.Count; i++)
		{
			var requiredStructure = platform.requiredStructrures[i];
			
			if (!requiredStructrures.Contains(requiredStructure))
				requiredStructrures.Add (requiredStructure);
		}
		
		for (int i = 0; i < weapon.requiredStructrures.Count; i++)
		{
			var requiredStructure = weapon.requiredStructrures[i];
			
			if (!requiredStructrures.Contains(requiredStructure))
				requiredStructrures.Add (requiredStructure);
		}

		return faction.GetRequiredStructrures (requiredStructrures);
	}

	public UnitParams GetUnitParams (int platformIndex, int weaponIndex)
	{
		var platform = platforms[platformIndex];
		var weapon = platform.weapons[weaponIndex];

		// Cost, build time, speed and health are the sums of both parts. Supply is their sum
		// rounded to an int.
		return new UnitParams {
			type = platform.type,
			weaponIndex = weaponIndex,
			platformIndex = platformIndex,
			price = weapon.price + platform.price,
			constructTime = weapon.constructionTime + platform.constructionTime,
			supply = Mathf.RoundToInt(weapon.supply + platform.supply),
			requiredStructure = GetRequiredStructures(platformIndex, weaponIndex),
			damage = weapon.dps,
			weaponType = weapon.type,
			speed = platform.speed + weapon.speed,
			health = platform.health + weapon.health
		};
	}

	public int GetStructurePrice (int index)
	{
		return structures[index].price;
	}

	public Structure GetStructureByIndex (int index)
	{
		return structures[index];
	}

	/// <summary>
	/// Matches by name and returns -1 when nothing matches, which CheckStructureAvailability treats
	/// as available unless -1 was listed.
	/// </summary>
	public int GetStructureIndex (Structure structure)
	{
		for (int i = 0; i < structures.Length; i++)
			if (structures[i].name == structure.name)
				return i;
			
		return -1;
	}

	/// <summary>
	/// Adds to any earlier list, and repeated indices are kept.
	/// </summary>
	public void SetUnavailableStructures (params int[] list)
	{
		if (unavailableStructures == null)
			unavailableStructures = new List<int>();
		
		unavailableStructures.AddRange(list);
	}

	public bool CheckStructureAvailability (int structureIndex)
	{
		return (unavailableStructures == null || !unavailableStructures.Contains(structureIndex));
	}

	/// <summary>
	/// Unlike GetRequiredStructures, this looks only at the unavailable-structure list and not at
	/// what the faction has built.
	/// </summary>
	public bool CheckPlatformAvailability (int platformIndex)
	{  
		var platform = platforms[platformIndex];

		for (int i = 0; i < platform.requiredStructrures.Count; i++)
			if (!CheckStructureAvailability (GetStructureIndex (platform.requiredStructrures[i])))
				return false;
		
		return true;
	}
	
	public bool CheckWeaponAvailability (int weaponIndex)
	{  
		var weapon = weapons[weaponIndex];
		
		for (int i = 0; i < weapon.requiredStructrures.Count; i++)
			if (!CheckStructureAvailability (GetStructureIndex (weapon.requiredStructrures[i])))
				return false;
		
		return true;
	}

	private void OnStructureConstructionCompleted (Structure structure)
	{
		// Unsubscribes first so each structure raises onStructureConstructed at most once through
		// this path.
		structure.onConstructionCompleted -= OnStructureConstructionCompleted;

		if (onStructureConstructed != null)
			onStructureConstructed (this, structure);
	}
}
