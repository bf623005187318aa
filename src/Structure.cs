/*
 * Holds the lifecycle of a building on a platform. Construct starts it either already built
 * (forced) or counting down constructionTime; Update then finishes construction and, while
 * Repairing, buys health from the faction one whole resource unit at a time. SetState raises
 * onStateUpdated on each change, and the platform's mode follows: Construction while building or
 * repairing, Default otherwise. A hit moves a built structure to Repairable, and Repair turns that
 * into Repairing after a one-second cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class Structure : Target
{
	public enum State
	{
		Default,
		Construction,
		Repairing,
		Repairable
	}

	private const int CONSTRUCTION_STAGE = 0;
	private const int DEFAULT_STAGE = 1;
	private const float REPAIR_COOLDOWN = 1;

	public event System.Action<Structure> onConstructionCompleted;
	public event System.Action<Structure, State> onStateUpdated;

	public StructureView viewPrefab;
	public StatusBar statusBarPrefab;
	public bool singleton;
	public float constructionTime;
	public int price;
	public string title;
	public float refundPriceRate;
	public float repairSpeed;
	public List<Structure> requiredStructrures;

	protected StructureView view;
	protected StatusBar statusBar;
	protected float construtionTimer;

	private float repairingBalance;
	private float repairCooldown;

	public Platform platform
    {
		get;
		protected set;
    }

	public State state
    {
		get;
		protected set;
	}

	public Vector3[] constructionVertices
	{
		get
		{
			return view.constructionVertices;
		}
	}

	public override Vector3 pivot
	{
		get
		{
			return base.pivot + Vector3.up * 0.5f;
		}
	}

	public int refundPrice
    {
        get
        {
			// Refund scales with health: heathRate 0.5, refundPriceRate 0.8 and price 100 give 40.
			return Mathf.RoundToInt (heathRate * refundPriceRate * price);
        }
    }

	public bool ready
    {
		get
        {
			return state != State.Construction;
        }
    }

	public float construtionProgress
	{
		get
        {
			// With constructionTime 10 and 4 left, progress is 1 - 0.4 = 0.6.
			return Mathf.Clamp01 (1 - construtionTimer / constructionTime);
        }
	}

	public void Construct (Platform platform, Faction faction, bool forced = false)
	{
		Init (faction);
		SetState (forced ? State.Default : State.Construction);
		construtionTimer = forced ? 0 : constructionTime;
		view = viewPrefab.Instantiate (goTransform);
		view.Init (this, faction.ally, faction.colorSchemeId, forced ? DEFAULT_STAGE : CONSTRUCTION_STAGE);
		// The view is created before SetMode, because entering Construction mode reads
		// constructionVertices from that view.
		platform.SetStructure (this);
		platform.SetMode (forced ? Platform.Mode.Default : Platform.Mode.Construction);

		if (faction.player && statusBarPrefab != null) {
			statusBar = statusBarPrefab.Instantiate (goTransform);
			statusBar.SetType (forced ? 1 : 0);
			statusBar.SetStatus (forced ? heathRate : 0);
		}

		if (forced) {
			OnConstructionCompleted ();
		}
	}

	public override void SetSelect (bool value)
	{
		if (statusBar != null) {
			statusBar.selected = value;
		}
	}

	public virtual void SetPlatform (Platform value)
	{
		platform = value;
	}

	void Update ()
	{
		switch (state) {
			case State.Construction:
				construtionTimer -= Time.deltaTime;
				if (construtionTimer <= 0) {
					OnConstructionCompleted ();
				} else {
					if (statusBar != null) {
						statusBar.SetStatus (construtionProgress);
					}
					if (onStateUpdated != null) {
						// While the timer runs, onStateUpdated fires every frame with the
						// unchanged Construction state.
						onStateUpdated (this, state);
					}
				}
				break;
			case State.Repairing:
				if (repairCooldown > 0) {
					repairCooldown -= Time.deltaTime;
				} else if (heathRate < 1) {
					// Cost accrues at price per full health. With repairSpeed 10, health 100,
					// price 200 and delta 0.1, the balance grows by 10*0.1/100*200 = 2. Whole
					// units are paid and passed to RestoreHealth as volume/price, so 2 units give
					// 0.01.
					repairingBalance += repairSpeed * Time.deltaTime / health * price;
					int volume = (int)repairingBalance;
					if (volume > 0) {
						if (faction.Payment (volume)) {
							repairingBalance -= volume;
							RestoreHealth ((float)volume / price);
							if (statusBar != null) {
								statusBar.SetStatus (heathRate);
							}
						} else {
							// If the faction cannot pay, repairing stops and waits for another
							// Repair call.
							SetState (State.Repairable);
							platform.SetMode (Platform.Mode.Default);
						}
					}
				} else {
					SetState (State.Default);
					platform.SetMode (Platform.Mode.Default);
					repairingBalance = 0;
				}
				break;
		}
	}

	public override void Hit (Damage damage)
	{
		base.Hit (damage);
        // Only a structure in Default becomes Repairable on a hit; during construction or repair
        // the state is kept.
        if (state == State.Default && heathRate < 1) {
			SetState (State.Repairable);
        }
		if (statusBar != null) {
			statusBar.SetStatus (heathRate);
		}
	}

	public void Repair ()
    {
        if (state == State.Repairable) {
			repairCooldown = REPAIR_COOLDOWN;
			SetState (State.Repairing);
			platform.SetMode (Platform.Mode.Construction);
		}
    }

	public override void Explose ()
	{
		view.Explode ();
		Destroy ();
	}

	public override void Destroy ()
	{
		// The clone goes back to the pool: a structure lost under construction must not report a later one.
		onConstructionCompleted = null;
		OnDestroyed ();
		platform.SetStructure (null);
		platform = null;
		if (statusBar != null) {
			statusBar.Remove ();
			statusBar = null;
		}
		view.Destroy ();
		base.Destroy ();
		Remove ();
	}

	protected virtual void OnDestroyed ()
	{
		
	}

	protected virtual void OnConstructionCompleted ()
	{
		// Damage taken during construction leaves the finished structure Repairable.
		SetState (heathRate < 1 ? State.Repairable : State.Default);
		platform.SetMode (Platform.Mode.Default);
		view.SetStage (DEFAULT_STAGE);
		if (statusBar != null) {
			statusBar.SetType (1);
			statusBar.SetStatus (heathRate);
		}
		if (onConstructionCompleted != null) {
			onConstructionCompleted (this);
		}
	}

	protected void SetState (State value)
	{
		state = value;
        if (onStateUpdated != null) {
			onStateUpdated (this, value);
		}
	}
}
