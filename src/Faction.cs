/*
 * Tracks one side's resources, supply, owned elements and enemy targets, and raises events
 * whenever these change. Init creates the lists and wires the constructor, upgrades, order and
 * statistics components, so it must run before any other call. AddEnemy subscribes to another
 * faction's element events, which keeps `targets` in step with every enemy's elements. Supply
 * limits and order reservations meet in `availableSupply`, and resource changes all pass through
 * SetResources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Faction : MonoBehaviour
{
	/// <summary>
	/// Upper bound applied by SetResources; resources are kept within 0..9999.
	/// </summary>
	private const int MAX_RESOURCES_VALUE = 9999;

	/// <summary>
	/// Carries the gross income value, before incomeTax is deducted.
	/// </summary>
	public event Action<Faction, int> onIncome;
	public event Action<Faction, int> onResourcesUpdated;
	public event Action<Faction> onSupplyUpdated;
	public event Action<Faction, Target> onElementAdded;
	public event Action<Faction, Target> onElementRemoved;
	public event Action<Faction, Target> onEnemyAdded;
	public event Action<Faction, Target> onEnemyRemoved;

	public UnitConstructor constructor;
	public UnitOrdersController orderController;
	public UpgradesController upgradesController;
	public FactionStatistics statistics;

	public int colorSchemeId = 0;
	public Color color = Color.white;
	public Color miniMapColor = Color.white;
	public bool player = false;
	public bool ally = false;
	public int resources = 0;
	public float incomeTax = 0.0f;

	public List<Faction> enemies { get; private set; }
	public List<Target> elements { get; private set; }
	public List<Target> targets { get; private set; }

	public int supply { get; private set; }
	/// <summary>
	/// Counts queued but unfinished orders as well, so supply is reserved at order time rather than
	/// when the unit appears.
	/// </summary>
	public int totalSupply { get { return supply + orderController.reservedSupply; } }

	private int supplyResources = 0;
	/// <summary>
	/// With maxSupply 25 and baseSupply 5, supplyResources 8 gives 13, while supplyResources 30 is
	/// capped at 25.
	/// </summary>
	public int supplyLimit { get { return Mathf.Min(maxSupply, baseSupply + supplyResources); } }
	public int availableSupply { get { return supplyLimit - totalSupply; } }
	public int maxSupply = 25;
	public int baseSupply = 5;

	/// <summary>
	/// Static, so ids from AddElement never repeat across factions in the same run.
	/// </summary>
	public static int targetIndex { get; private set; }

	/// <summary>
	/// Copies the name back because Unity's Instantiate appends "(Clone)", and structure lookups
	/// here compare by name.
	/// </summary>
	public Faction Instantiate ()
	{
		Faction faction = Instantiate(this);
		faction.name = name;

		return faction;
	}

	public void Log ()
	{
		Debug.Log(string.Format ("{0} R:{1}; S:{2}; W:{3}; A:{4}", name, resources, totalSupply, upgradesController.weaponsUpgrade.level, upgradesController.armorsUpgrade.level));
	}

	/// <summary>
	/// The lists must exist before the sub-components are initialised, because their Init methods
	/// subscribe to this faction's events.
	/// </summary>
	public void Init (ControlPoint controlPoint)
	{
		enemies = new List<Faction> ();
		elements = new List<Target> ();
		targets = new List<Target> ();

		controlPoint.SetFaction (this);

		constructor.Init (this);
		upgradesController.Init (this);
		orderController.Init (this);
		statistics.Init (this);
	}

	/// <summary>
	/// One-directional: only this faction starts targeting the other one, and later enemy elements
	/// arrive through the subscribed events.
	/// </summary>
	public void AddEnemy (Faction faction)
	{
		enemies.Add (faction);

		faction.onElementAdded += OnEnemyElementAdded;
		faction.onElementRemoved += OnEnemyElementRemoved;

		// Stays null while the other faction's Init has not run yet; its later AddElement calls
		// still reach `targets` through the events.
		if (faction.elements != null)
			targets.AddRange (faction.elements);
	}

	private void OnEnemyElementRemoved (Faction faction, Target target)
	{
		targets.Remove (target);

		if (onEnemyRemoved != null)
			onEnemyRemoved (this, target);
	}

	private void OnEnemyElementAdded (Faction faction, Target target)
	{
		targets.Add (target);

		if (onEnemyAdded != null)
			onEnemyAdded (this, target);
	}

	public void OnSupplyUpdated ()
	{
		if (onSupplyUpdated != null)
			onSupplyUpdated (this);
	}

	public void AddSupplyResources (int value)
	{
		supplyResources += value;
		OnSupplyUpdated ();
	}

	public void RemoveSupplyResources (int value)
	{
		// Floors at zero, so removing more than was added cannot push supplyLimit below
		// baseSupply.
		supplyResources = Mathf.Max (0, supplyResources - value);
		OnSupplyUpdated ();
	}

	/// <summary>
	/// Subscribing to onDestroyed means a destroyed element removes itself through RemoveElement.
	/// Only Unit elements count towards supply.
	/// </summary>
	public void AddElement (Target element)
	{
		element.onDestroyed += OnTargetDestroyed;

		element.id = targetIndex++;

		var unit = element as Unit;

		if (unit != null)
		{
			supply += unit.supply;
			OnSupplyUpdated ();
		}

		elements.Add (element);

		if (onElementAdded != null)
			onElementAdded (this, element);
	}

	/// <summary>
	/// Reached directly or through OnTargetDestroyed. It subtracts unit supply and notifies
	/// enemies, which drop the element from their `targets`.
	/// </summary>
	public void RemoveElement (Target element)
	{
		element.onDestroyed -= OnTargetDestroyed;

		var unit = element as Unit;
		
		if (unit != null)
		{
			supply -= unit.supply;
			
			if (onSupplyUpdated != null)
				onSupplyUpdated (this);
		}

		elements.Remove (element);

		if (onElementRemoved != null)
			onElementRemoved (this, element);
	}

	private void OnTargetDestroyed (Target target)
	{
		RemoveElement (target);
	}

	public void Income (int value)
	{
		// With incomeTax 0.15 and value 100, RoundToInt(15) = 15, so 85 is added while onIncome
		// still reports 100.
		SetResources (resources + (value - Mathf.RoundToInt (incomeTax * value)));

		if (onIncome != null)
			onIncome (this, value);
	}

	public void Refund (int value)
	{
		SetResources (resources + value);
	}

	/// <summary>
	/// Only checks; Payment performs the deduction.
	/// </summary>
	public bool TestPayment (int value)
	{
		return resources >= value;
	}

	public bool Payment (int value)
	{
		// Returns false and leaves resources unchanged when they fall short.
		if (resources >= value)
		{
			SetResources (resources - value);

			return true;
		}
		
		return false;
	}

	public void SetResources (int value)
	{
		// With resources at 9990, a refund of 20 stores 9999. Negative inputs store 0.
		resources = Mathf.Clamp (value, 0, MAX_RESOURCES_VALUE);
	
		if (onResourcesUpdated != null)
			onResourcesUpdated (this, resources); 
	}

	/// <summary>
	/// Matches by name and needs `ready`. Satisfied entries are removed from the passed list
	/// itself, which is then returned, so it holds only the unmet requirements.
	/// </summary>
	public List<Structure> GetRequiredStructrures (List<Structure> requiredStructrures)
	{
		for (int i = 0; i < requiredStructrures.Count; i++)
		{
			var requiredStructure = requiredStructrures[i];

			for (int j = 0; j < elements.Count; j++)
			{
				if (elements[j].name == requiredStructure.name)
				{
					var structureElement = elements[j] as Structure;

					if (structureElement != null && structureElement.ready)
					{
						requiredStructrures.Remove(requiredStructure);
						// Steps back after the removal so the entry that shifted into slot i is
						// checked next. For [A, B] with A met, i becomes -1, then 0, which is B.
						i--;

						break;
					}
				}
			}
		}

		return requiredStructrures;
	}

	/// <summary>
	/// Matches by name alone, so a structure still under construction also counts.
	/// </summary>
	public bool CheckStructure (Structure structure)
	{
		for (int i = 0; i < elements.Count; i++)
			if (elements[i].name == structure.name)
				return true;

		return false;
	}

	public bool CheckAvailability (List<Structure> requiredStructrures)
	{
		// Each list entry needs its own ready match, so an empty list gives true.
		var unmetCount = requiredStructrures.Count;
		
		for (int i = 0; i < requiredStructrures.Count; i++)
		{
			var requiredStructure = requiredStructrures[i];
			
			for (int j = 0; j < elements.Count; j++)
			{
				if (elements[j].name == requiredStructure.name)
				{
					var structureElement = elements[j] as Structure;

					if (structureElement != null && structureElement.ready)
					{
						unmetCount--;

						break;
					}
				}
			}
		}

		return unmetCount == 0;
	}

	/// <summary>
	/// Returns the target nearest by squared distance within range, or null when none is in range.
	/// </summary>
	public Target FindTarget (Vector3 point, float range)
	{
		Target closestTarget = null;

		// The comparison is strict, so a target exactly at `range` is never returned, and on ties
		// the earlier target in the list wins.
		var minSqrMagnitude = range * range;
		
		for (int i = 0; i < targets.Count; i++)
		{
			var target = targets[i];

			var sqrMagnitude = (point - target.position).sqrMagnitude;

			if (sqrMagnitude < minSqrMagnitude)
			{
				minSqrMagnitude = sqrMagnitude;

				closestTarget = target;
			}
		}

		return closestTarget;
	}
	
	public bool IsEnemy (Faction enemy)
	{
		return enemies.Contains (enemy);
	}

	public bool IsAlly (Faction faction)
	{
		// Any faction absent from `enemies` counts as an ally, including neutral ones.
		return (this == faction || !enemies.Contains(faction));
	}

	public bool IsEnemy (Target target)
	{
		// Own elements are checked first, so they are never enemies even if this faction were in
		// its own enemy list.
		if (target.faction == this)
			return false;

		return IsEnemy (target.faction);
	}
}
