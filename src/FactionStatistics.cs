/*
 * Counts a faction's gathered minerals, built structures, built units and lost units by
 * subscribing to faction and constructor events in Init. Minerals sum gross income before tax, and
 * any Unit removal counts as lost, whatever its cause.
 */
using UnityEngine;

public class FactionStatistics : MonoBehaviour
{
	public int minerals = 0;
	public int structures = 0;
	public int units = 0;
	public int lost = 0;

	public void Init (Faction faction)
	{
		faction.constructor.onStructureConstructed += OnStructureConstructed;
		faction.constructor.onUnitConstructed += OnUnitConstructed;
		faction.onIncome += OnFactionIncome;
		faction.onElementRemoved += OnElementRemoved;
	}

	private void OnElementRemoved (Faction faction, Target target)
	{
		if (target as Unit != null)
			lost++;
	}

	private void OnFactionIncome (Faction faction, int income)
	{
		minerals += income;
	}

	private void OnUnitConstructed (UnitConstructor constructor, Unit unit)
	{
		units++;
	}

	private void OnStructureConstructed (UnitConstructor constructor, Structure structure)
	{
		structures++;
	}
}
