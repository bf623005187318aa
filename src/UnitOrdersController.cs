/*
 * Keeps a faction's queue of unit orders and the supply reserved by it. Adding an order reserves
 * its supply, and completion or cancellation releases it and removes the order, with faction
 * supply events raised each time. Listening to the faction and constructor disables queued orders
 * when a required structure is lost and enables them again when requirements are met.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UnitOrdersController : MonoBehaviour
{
	public event Action<UnitOrdersController, UnitOrder> onOrderAdded;
	public event Action<UnitOrdersController, UnitOrder> onOrderCompleted;
	public event Action<UnitOrdersController, UnitOrder> onOrderDisabled;
	public event Action<UnitOrdersController, UnitOrder> onOrderCanceled;
	public event Action<UnitOrdersController> onOrdersListUpdated;

	private Faction faction;

	public int maxOrdersCount = 5;

	public List<UnitOrder> orders { get; private set; }

	/// <summary>
	/// The sum of supply over the queued orders, which Faction.totalSupply adds to built-unit
	/// supply.
	/// </summary>
	public int reservedSupply { get; private set; }

	/// <summary>
	/// AddNewOrder does not check this limit, so callers must.
	/// </summary>
	public bool isReadyForOrder { get { return orders.Count < maxOrdersCount; } }

	public void Init (Faction faction)
	{
		this.faction = faction;

		orders = new List<UnitOrder>();

		faction.onElementRemoved += OnElementRemoved;
		faction.constructor.onStructureConstructed += OnStructureConstructed;
	}

	/// <summary>
	/// Re-enabling does not raise onOrderDisabled; listeners see the change only through the
	/// order's own onDisabled.
	/// </summary>
	private void OnStructureConstructed (UnitConstructor constructor, Structure structure)
	{
		for (int i = 0; i < orders.Count; i++)
		{
			var order = orders[i];

			if (order.disabled && faction.CheckAvailability(faction.constructor.GetRequiredStructures(order.platformIndex, order.weaponIndex)))
				order.SetDisable(false);
		}
	}

	private void OnElementRemoved (Faction faction, Target element)
	{
		// Only Structure removals can invalidate requirements, so other elements are ignored.
		if (element as Structure != null)
		for (int i = 0; i < orders.Count; i++)
		{
			var order = orders[i];

			if (!order.disabled && !faction.CheckAvailability(faction.constructor.GetRequiredStructures(order.platformIndex, order.weaponIndex)))
			{	
				order.SetDisable(true);

				if (onOrderDisabled != null)
					onOrderDisabled(this, order);
			}
		}
	}

	public int GetOrdersCount (Target.Type type)
	{
		var count = 0;

		for (int i = 0; i < orders.Count; i++)
		{
			var order = orders[i];

			if (order.factory == null && order.type == type && !order.disabled)
				count++;
		}

		return count;
	}

	public UnitOrder GetOrder (Target.Type type)
	{
		for (int i = 0; i < orders.Count; i++)
		{
			var order = orders[i];
			
			if (order.factory == null && order.type == type && !order.disabled)
				return order;
		}

		return null;
	}

	public void AddNewOrder (UnitConstructor.UnitParams unitParams)
	{
		AddNewOrder(unitParams.type, unitParams.platformIndex, unitParams.weaponIndex, unitParams.price, unitParams.supply, unitParams.constructTime);
	}

	/// <summary>
	/// onOrderAdded and onOrdersListUpdated fire before reservedSupply grows, so those listeners
	/// still see the old reservation. The faction supply event comes after it.
	/// </summary>
	public void AddNewOrder (Target.Type type, int platformIndex, int weaponIndex, int price, int supply, float time)
	{
		var order = new UnitOrder (type, platformIndex, weaponIndex, price, supply, time);
		
		order.onCompleted += OnOrderCompleted;

		orders.Add (order);
		
		if (onOrderAdded != null)
			onOrderAdded (this, order);
		
		NotifyOnOrderListUpdated ();

		reservedSupply += supply;

		faction.OnSupplyUpdated ();
	}

	public void CancelOrder (int orderIndex)
	{
		CancelOrder (orders[orderIndex]);
	}

	public void CancelOrder (UnitOrder order)
	{
		reservedSupply -= order.supply;

		faction.OnSupplyUpdated ();

		// The order raises onCanceled while it is still in the list, before removal.
		order.Cancel ();

		orders.Remove (order);
		
		if (onOrderCanceled != null)
			onOrderCanceled (this, order);

		NotifyOnOrderListUpdated ();
	}

	private void NotifyOnOrderListUpdated ()
	{
		if (onOrdersListUpdated != null)
			onOrdersListUpdated (this);
	}

	private void OnOrderCompleted (UnitOrder order)
	{
		reservedSupply -= order.supply;

		faction.OnSupplyUpdated ();
		
		// Raised before removal, so listeners can still find the order in `orders`.
		if (onOrderCompleted != null)
			onOrderCompleted (this, order);

		orders.Remove (order);

		NotifyOnOrderListUpdated ();
	}
}
