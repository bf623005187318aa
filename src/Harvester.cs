/*
 * Runs a mining unit's work cycle as a small state machine. Follow drives it to a mining point,
 * arrival switches to Mining, and progress climbs to 1 before onMiningCompleted fires. Return
 * drives it to a drop point, arrival switches to Upload, and progress drains to 0 before
 * onUploadCopmleted fires. The checks run in FixedUpdate only on ticks GetTick(DELAY) lets
 * through, and Update turns the body toward the mining point. The HarvesterView in view plays the
 * matching laser, load and unload animations.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Harvester : Target
{
	private const int DELAY = 5;
	/// <summary>
	/// Radius used both to detect arrival at destination and to notice that a mining harvester has
	/// left its mining point.
	/// </summary>
	private const float STOPPING_DISTANCE = 0.1f;
	private const float AIM_SMOOTH_RATIO = 10.0f;

	public event Action<Harvester, State> onStateUpdated;
	public event Action<Harvester> onUploadCopmleted;
	public event Action<Harvester> onMiningCompleted;

	public enum State
	{
		None,
		Follow,
		Mining,
		Return,
		Upload
	}

	public State state
	{
		get;
		private set;
	}

	public float progress
	{
		get;
		private set;
	}

	public Movement movement;
	public HarvesterView view;

	public Vector3 center;

	public float miningTime;
	public float uploadTime;

	public int resources;

	public MineralPoint.MiningPoint miningPoint
	{
		get;
		private set;
	}

	public TargetFogController fogController;

	/// <summary>
	/// Shifts the base pivot by the center offset, so the reference point can sit off the object's
	/// origin.
	/// </summary>
	public override Vector3 pivot
	{
		get
		{
			return base.pivot + center;
		}
	}

	/// <summary>
	/// Goal of the current Follow or Return move; the arrival checks and the blue gizmo line both
	/// read it.
	/// </summary>
	Vector3 destination;

	void Start()
	{
		movement.SetType(this.type, false);
		this.RandomizeTick(DELAY * 4);
	}

	void FixedUpdate()
	{
		if (this.GetTick(DELAY))
		{
			// Elapsed time is scaled by DELAY to match the tick spacing given to GetTick. Example:
			// deltaTime 0.02 gives delta 0.1, so with miningTime 2 each tick adds 0.05 progress
			// and mining takes 20 ticks.
			var delta = Time.deltaTime * DELAY;
			switch (state)
			{
			    case State.Follow:
			        if (destination.IsRangeLow(this.position, STOPPING_DISTANCE))
			        {
			            movement.Stop(false);
			            view.Mining(true);
			            SetState(State.Mining);
			        }
			        break;
			    case State.Mining:
			        // The exact comparison works because Clamp01 returns exactly 1 once the sum
			        // passes 1.
			        if (progress == 1f)
			        {
			            view.Mining(false);
			            view.Load();
			            // Progress is left at 1 here, ready for Upload to drain it.
			            SetState(State.None);
			            if (onMiningCompleted != null)
			            {
			                onMiningCompleted(this);
			            }
			        }
			        else
			        {
			            // If the harvester was pushed off its point, Follow moves it back and sets
			            // state to Follow; progress is kept, so mining resumes where it stopped.
			            if (this.miningPoint.location.IsRangeHigh(this.position, STOPPING_DISTANCE))
			            {
			                this.Follow(this.miningPoint);
			            }
			            else
			            {
			                this.progress = Mathf.Clamp01(this.progress + delta / this.miningTime);
			            }
			        }

			        break;
			    case State.Return:

			        if (destination.IsRangeLow(this.position, STOPPING_DISTANCE))
			        {
			            movement.Stop(false);
			            SetState(State.Upload);
			        }
			        break;
			    case State.Upload:
			        // Upload drains whatever progress remains, so entering it at 0 completes on
			        // the next tick.
			        if (progress == 0f)
			        {
			            view.Upload();
			            SetState(State.None);

			            if (onUploadCopmleted != null)
			            {
			                onUploadCopmleted(this);
			            }
			        }
			        else
			        { 
			            progress = Mathf.Clamp01(progress - delta / uploadTime);
			        }
			        break;
			}
		}
	}

	void Update()
	{
		// The target is flattened to the harvester's height so only yaw changes; each frame closes
		// AIM_SMOOTH_RATIO times deltaTime of the remaining angle, about 20% at 0.02 s.
		if (state == State.Mining)
		{
			var point = miningPoint.point;
			point.y = this.position.y;
			rotation = Quaternion.Slerp(rotation, Quaternion.LookRotation(point - this.position, Vector3.up), AIM_SMOOTH_RATIO * Time.deltaTime);
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(this.position, destination);
	}

    public override void Init(Faction faction)
    {
        base.Init(faction);
        // Assigned directly, so onStateUpdated is not raised during Init.
        state = State.None;
        view.Init(faction.colorSchemeId);
        fogController.Init(faction.ally);
    }

	public void Stop()
	{
		SetState(State.None);
	}

	/// <summary>
	/// Also called from FixedUpdate while Mining; progress is not reset, so a point reached with
	/// progress already 1 completes on the next Mining tick.
	/// </summary>
	public void Follow(MineralPoint.MiningPoint value)
	{
		this.miningPoint = value;
		destination = miningPoint.location;
		SetState(State.Follow);
		movement.MoveTo(destination);
	}

	public void Return(Vector3 point)
	{
		destination = point;
		SetState(State.Return);
		movement.MoveTo(point);
	}

	public void Release()
	{
		// State is left unchanged.
		progress = 0f;
		resources = 0;
	}

	/// <summary>
	/// Raises onStateUpdated even when the new value equals the old one.
	/// </summary>
	void SetState(State value)
	{
		this.state = value;
		if (onStateUpdated != null)
		{
			this.onStateUpdated(this, value);
		}
	}

	public override void SetVisible(bool value)
	{
		base.SetVisible(value);
		view.SetVisible(value);
	}

	public override void Explose()
	{
		// The view effect is spawned before Destroy runs.
		view.Explose();

		this.Destroy();
	}

	public override void Destroy()
	{
		base.Destroy();
		this.Remove();
	}
}
