/*
 * Describes one queued unit build. Update advances its progress with frame time and raises
 * onCompleted once progress reaches 1. Cancel and SetDisable only raise events or set the flag,
 * and the listening controller does the queue bookkeeping.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitOrder
{
	public event Action<UnitOrder> onUpdated;
	public event Action<UnitOrder> onCompleted;
	public event Action<UnitOrder> onCanceled;
	public event Action<UnitOrder> onDisabled;

	public Target.Type type;
	public int platformIndex;
	public int weaponIndex;

	public int price;
	public int supply;

	public float time;
	/// <summary>
	/// Null while no factory has taken the order. The controller's lookups return only such
	/// unassigned orders.
	/// </summary>
	public Factory factory { get; private set; }
	public float progress { get; private set; }
	public bool disabled { get; private set; }

    public UnitOrder (Target.Type type, int platformIndex, int weaponIndex, int price, int supply, float time)
    {
        this.type = type;
        this.platformIndex = platformIndex;
        this.weaponIndex = weaponIndex;
        this.price = price;
        this.supply = supply;
        this.time = time;
    }

	public void SetFactory (Factory value)
	{
		factory = value;
	}

	public void Update (float deltaTime)
	{
		// With time 4 and deltaTime 1, progress goes 0.25, 0.5, 0.75, 1 and completes on the
		// fourth call. A time of 0 gives infinity, clamped to 1, so the order completes on the
		// first update with positive deltaTime.
		progress = Mathf.Clamp01 (progress + deltaTime / time);

		if (progress == 1)
			Completed ();
		else if (onUpdated != null)
			onUpdated (this);
	}

	public void Completed ()
	{
		if (onCompleted != null)
			onCompleted (this);
	}

	public void Cancel ()
	{
		if (onCanceled != null)
			onCanceled (this);
	}

	public void SetDisable(bool value)
	{
		disabled = value;
		
		if (onDisabled != null)
			onDisabled (this);
	}
}
