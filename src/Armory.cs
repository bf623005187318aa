using UnityEngine;

public class Armory : Structure
{
	private const int DELAY = 5;

	public UpgradesController.Upgrade upgrade
	{
		get;
		private set;
	}

	void Start ()
	{
		RandomizeTick (20);
	}

	void FixedUpdate ()
	{
		if (ready) {
			if (upgrade == null) {
				if (GetTick (DELAY)) {
					upgrade = faction.upgradesController.GetActiveUprade ();
					if (upgrade != null) {
						upgrade.SetArmory (this);
						upgrade.onUpgradeCompleted += OnUpgradeFinished;
						upgrade.onUpgradeCanceled += OnUpgradeFinished;
					}
				}
			} else {
				upgrade.Update (Time.deltaTime);
			}
		}
	}

	protected override void OnConstructionCompleted ()
	{
		base.OnConstructionCompleted ();
		faction.upgradesController.AddArmory (this);
	}

	// The upgrade is released, so a later Start of it can be taken by any armory.
	void OnUpgradeFinished (UpgradesController.Upgrade upgrade)
	{
		upgrade.onUpgradeCompleted -= OnUpgradeFinished;
		upgrade.onUpgradeCanceled -= OnUpgradeFinished;
		upgrade.SetArmory (null);
		this.upgrade = null;
	}

	// An upgrade in progress keeps its progress and waits for another armory.
	protected override void OnDestroyed ()
	{
		if (upgrade != null) {
			upgrade.onUpgradeCompleted -= OnUpgradeFinished;
			upgrade.onUpgradeCanceled -= OnUpgradeFinished;
			upgrade.SetArmory (null);
			upgrade = null;
		}
	}
}
