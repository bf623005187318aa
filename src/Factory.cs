/*
 * Runs unit production for a built factory. While it holds no order, it asks its faction's order
 * controller for one of its construction type, throttled by GetTick; it then advances that order
 * every physics step. Finishing, canceling or disabling the order unsubscribes its events and
 * frees the factory.
 */
using UnityEngine;

public class Factory : Structure
{
	private const int DELAY = 5;

	public Target.Type constructionType;
	public Transform spawnPoint;

	public UnitOrder unitOrder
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
			if (unitOrder == null) {
				if (GetTick (DELAY)) {
					unitOrder = faction.orderController.GetOrder (constructionType);
					if (unitOrder != null) {
						unitOrder.SetFactory (this);
						unitOrder.onCompleted += OnOrderFinished;
						unitOrder.onCanceled += OnOrderFinished;
						unitOrder.onDisabled += OnOrderDisabled;
					}
				}
			} else {
				unitOrder.Update (Time.deltaTime);
			}
		}
	}

	void OnOrderDisabled (UnitOrder order)
	{
		if (order.disabled) {
			unitOrder.onCompleted -= OnOrderFinished;
			unitOrder.onCanceled -= OnOrderFinished;
			unitOrder.onDisabled -= OnOrderDisabled;
			unitOrder.SetFactory (null);
			unitOrder = null;
		}		
	}


	void OnOrderFinished (UnitOrder unitOrder)
	{
		// Only an order whose progress reached exactly 1 spawns a unit at spawnPoint; a canceled
		// order clears the slot without one.
		if (unitOrder.progress == 1)
			faction.constructor.ConstructUnit (spawnPoint.position, spawnPoint.rotation, unitOrder.platformIndex, unitOrder.weaponIndex);
		unitOrder.onCompleted -= OnOrderFinished;
		unitOrder.onCanceled -= OnOrderFinished;
		unitOrder.onDisabled -= OnOrderDisabled;
		this.unitOrder = null;
	}

	protected override void OnDestroyed ()
	{
		if (unitOrder != null) {
			unitOrder.onCompleted -= OnOrderFinished;
			unitOrder.onCanceled -= OnOrderFinished;
			unitOrder.onDisabled -= OnOrderDisabled;
			unitOrder.SetFactory (null);
			unitOrder = null;
		}
	}
}
