/*
 * Keeps one harvester working between this refinery and the mineral point the map assigns it. Once
 * ready, the refinery spawns a harvester after harvesterSpawnDelay, then loops it through events:
 * it is sent to a mining point, collects minerals and returns when mining completes, and pays the
 * faction when upload completes before starting again. A destroyed harvester is replaced after
 * harvesterRespawnDelay, and destroying the refinery explodes its harvester.
 */
using UnityEngine;

public class Refinery : Structure
{
	public float harvesterRespawnDelay = 10;
	public float harvesterSpawnDelay = 1;
	public float harvesterMiningTime = 5;
	public int harveseterIncome = 25;

	private Harvester harvester;
	private MineralPoint mineralPoint;
	private float timer;
	private Map mapReference;
	
	/// <summary>
	/// The map is looked up on first use and cached.
	/// </summary>
	private Map map
    {
		get
        {
			if (mapReference == null) {
				mapReference = Map.Find ();
			}
			return mapReference;
		}
    }

	public override void Init (Faction faction)
	{
		base.Init (faction);
		mineralPoint = map.GetMineralPoint (faction, position);
		timer = harvesterSpawnDelay;
	}

	void FixedUpdate ()
	{
		if (ready && harvester == null) {
			timer -= Time.deltaTime;
			if (timer <= 0) {
				Vector3 position = GetRefineryPoint ();
				// The new harvester faces the mineral point, or takes the refinery's rotation if
				// there is none.
				Quaternion rotation = mineralPoint != null ? Quaternion.LookRotation (mineralPoint.position - this.position, Vector3.up) : this.rotation;
				harvester = faction.constructor.ConstructHarvester (position, rotation);
				harvester.onDestroyed += OnHarvesterDestroyed;
				harvester.onMiningCompleted += OnMiningCompleted;
				harvester.onUploadCopmleted += OnUploadCopmleted;
				InitHarvesterWork ();
			}
		}
	}

	void OnUploadCopmleted (Harvester harvester)
	{
		faction.Income (harvester.resources);
		InitHarvesterWork ();
	}

	void OnMiningCompleted (Harvester harvester)
	{
		harvester.resources = mineralPoint.GetMinerals (harveseterIncome, harvester.miningPoint.id);
		harvester.Return (GetRefineryPoint (harvester.position));
	}

	void OnHarvesterDestroyed (Target target)
	{
		harvester.onDestroyed -= OnHarvesterDestroyed;
		harvester.onMiningCompleted -= OnMiningCompleted;
		harvester.onUploadCopmleted -= OnUploadCopmleted;
		harvester = null;
		timer = harvesterRespawnDelay;
	}

	protected override void OnDestroyed ()
	{
		if (harvester != null) {
			harvester.onDestroyed -= OnHarvesterDestroyed;
			harvester.onMiningCompleted -= OnMiningCompleted;
			harvester.onUploadCopmleted -= OnUploadCopmleted;
			harvester.Explose ();
			harvester = null;
		}
	}

	void InitHarvesterWork ()
	{
		// Without a mineral point the harvester is spawned but given no work.
		if (mineralPoint != null) {
			harvester.Release ();
			harvester.miningTime = harvesterMiningTime;
			harvester.Follow (mineralPoint.GetMiningPoint (harvester.position));
		}
	}

	Vector3 GetRefineryPoint ()
    {
		// The point lies one unit from the refinery toward the mineral point, or at the refinery
		// itself, and is then passed through Map.GetNavMeshPoint with the land mask.
		Vector3 location = mineralPoint != null ? position + (mineralPoint.position - position).normalized : position;
		return Map.GetNavMeshPoint (location, Map.LAND_MASK, 1);
    }

	public Vector3 GetRefineryPoint (Vector3 location)
    {
		Vector3 point = position + (location - position).normalized;
		return Map.GetNavMeshPoint (point, Map.LAND_MASK, 1);
	}
}
