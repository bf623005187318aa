/*
 * Adds capacity to the faction's supply when construction completes, and takes it back on
 * destruction only if construction had finished (ready).
 */
using UnityEngine;

public class Supply : Structure {
	public int capacity = 10;


	protected override void OnConstructionCompleted () {
		base.OnConstructionCompleted();
		faction.AddSupplyResources(capacity);
	}

	protected override void OnDestroyed () {
		if (ready)
			faction.RemoveSupplyResources(capacity);
	}
}
