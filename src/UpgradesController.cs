/*
 * Runs a faction's weapon and armor upgrades, each a levelled track with a price and duration per
 * level. StartUpgrade resets progress, subscribes to the upgrade and adds it to the active list.
 * Completion or cancellation unsubscribes, removes it and raises the matching events. Armories are
 * tracked separately and drop out of the list when destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradesController : MonoBehaviour
{
	public event Action<UpgradesController> onUpdated;
	public event Action<UpgradesController, Upgrade> onWeaponUpgraded;
	public event Action<UpgradesController, Upgrade> onArmorUpgraded;

	public List<Armory> armories { get; private set; }
	public List<Upgrade> activeUpgrades { get; private set; }

	public Upgrade weaponsUpgrade;
	public Upgrade armorsUpgrade;

	public void Init (Faction faction)
	{
		armories = new List<Armory>();
		activeUpgrades = new List<Upgrade>();

		weaponsUpgrade.Init();
		armorsUpgrade.Init();
	}
	
	/// <summary>
	/// Returns the first active upgrade not yet tied to an armory, or null.
	/// </summary>
	public Upgrade GetActiveUprade ()
	{
		for (int i = 0; i < activeUpgrades.Count; i++)
		{
			var upgrade = activeUpgrades[i];

			if (upgrade.armory == null)
				return upgrade;
		}

		return null;
	}

	private const int UPGRADES_COUNT = 2;

	public int GetUpgradesCount ()
	{
		return UPGRADES_COUNT;
	}

	/// <summary>
	/// Index 0 is weapons and index 1 is armor, matching UPGRADES_COUNT; any other index gives
	/// null.
	/// </summary>
	public Upgrade GetUpgradeByIndex (int index)
	{
		switch (index)
		{
			case 0: return weaponsUpgrade;
			case 1: return armorsUpgrade;
		}
		
		return null;
	}

	public void StartUpgrade (Upgrade upgrade)
	{
		if (!upgrade.completed)
		{
			upgrade.Start ();

			upgrade.onUpgradeCompleted += OnUpgradeCompleted;
			upgrade.onUpgradeCanceled += OnUpgradeCanceled;

			activeUpgrades.Add (upgrade);

			NotifyOnUpdated();
		}
	}

	private void OnUpgradeUpdated (Upgrade upgrade)
	{

	}

	private void OnUpgradeCanceled (Upgrade upgrade)
	{
		upgrade.onUpgradeCompleted -= OnUpgradeCompleted;
		upgrade.onUpgradeCanceled -= OnUpgradeCanceled;
		
		activeUpgrades.Remove (upgrade);
		
		NotifyOnUpdated();
	}

	private void OnUpgradeCompleted (Upgrade upgrade)
	{
		upgrade.onUpgradeCompleted -= OnUpgradeCompleted;
		upgrade.onUpgradeCanceled -= OnUpgradeCanceled;

		activeUpgrades.Remove (upgrade);

		// Chosen by reference, so only the two fields of this controller raise the typed events.
		if (upgrade == weaponsUpgrade)
		{
			if (onWeaponUpgraded != null)
				onWeaponUpgraded (this, upgrade);
		}
		else
		if (upgrade == armorsUpgrade && onArmorUpgraded != null)
		{
			onArmorUpgraded (this, upgrade);
		}
		
		NotifyOnUpdated();
	}

	public void AddArmory (Armory armory)
	{
		armory.onDestroyed += OnArmoryDestroyed;

		armories.Add (armory);

		NotifyOnUpdated ();
	}

	private void OnArmoryDestroyed (Target target)
	{
		target.onDestroyed -= OnArmoryDestroyed;

		// The cast holds because this handler is subscribed only in AddArmory.
		armories.Remove((Armory) target);

		NotifyOnUpdated ();
	}

	private void NotifyOnUpdated ()
	{
		if (onUpdated != null)
			onUpdated (this);
	}
	
	/// <summary>
	/// `level` indexes `levels` for the next level to buy. Progress 1 means idle and below 1 means
	/// running, so price and time are only valid while `completed` is false.
	/// </summary>
	[Serializable]
	public class Upgrade
	{
		public event Action<Upgrade> onUpgradeUpdated;
		public event Action<Upgrade> onUpgradeCompleted;
		public event Action<Upgrade> onUpgradeCanceled;

		[Serializable]
		public class Level
		{
			public int price;
			public float time;
		}

		public string name;
		public Armory armory;
		public int level;
		public List<Level> levels;
		public float progress;

		public int price
		{
			get { return levels[level].price; }
		}

		public float time
		{
			get { return levels[level].time; }
		}

		public bool completed
		{
			get { return level >= levels.Count; }
		}

		public bool inProgress
		{
			get { return progress < 1.0f; }
		}

		public void Init ()
		{
			// Starts idle, so inProgress is false until Start.
			progress = 1.0f;
		}

		public void Start ()
		{
			if (!completed)
				progress = 0.0f;
		}

		public void Update (float deltaTime)
		{
			if (progress < 1.0f)
			{
				// With time 10 and deltaTime 2.5 the level is gained on the fourth update, where
				// progress reaches 1.
				progress += deltaTime / time;
				
				if (progress >= 1.0f)
				{
					level++;
					
					if (onUpgradeCompleted != null)
						onUpgradeCompleted (this);
				}
				else
				if (onUpgradeUpdated != null)
					onUpgradeUpdated (this);
			}
			else
			if (onUpgradeCompleted != null)
				onUpgradeCompleted (this);
		}

		public void SetArmory (Armory value)
		{
			armory = value;
		}

		public void Cancel ()
		{
			// Sets progress back to idle without changing the level, so the paid level is not
			// gained.
			progress = 1.0f;

			if (onUpgradeCanceled != null)
				onUpgradeCanceled (this);
		}
	}
}
