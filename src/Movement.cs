/*
 * Moves a unit with a NavMeshAgent through four states and raises events for state changes,
 * arrival and getting stuck. MoveTo and Stop set the agent's target and the state. LateUpdate
 * turns the unit toward the agent's desired velocity, checks for arrival and stalls, and restores
 * avoidance priority after a timed override. For jumping units, Update takes over on off-mesh
 * links and moves the transform along an arc itself. Landing then completes the link and applies
 * any state that MoveTo or Stop requested during the jump.
 */
using System;
using UnityEngine;

public class Movement : AObject
{
    public enum State { Staying, Moving, Jumping, Landing}

    public event Action<Movement, State> onStateUpdated;
    public event Action<Movement> onStuck;
    public event Action<Movement> onDestinationReached;
    
    public NavMeshAgent navMeshAgent;

    [Space]
    public bool dynamicAvoidancePriotity = true;
    public int stayingAvoidancePriority = 10;
    public int movingAvoidancePriority = 10;

    [Space]
    public bool generateAvoidancePriotity = true;
    public int avoidancePriorityRange = 50;

    [Space]
    public bool stopOnStuck;
    public float stoppingDistance = 0.1f;
    public float rotationSpeed = 5f;
    private Vector3 smoothVelocity;

    [Space]
    public State state;
    public float jumpingSpeed;

    public Vector3 jumpingVector = Vector3.up;
    public AnimationCurve jumpingAnimationCurve;
    public float jumpProgress { get { return state == State.Jumping ? jumpTimer / jumpTime : 0f; } }

    public Vector3 destination { get; private set; }
    public bool isMoving { get; private set; }
    public int areaMask { get; private set; }
    
    private const float STUCK_DISTANCE = 0.1f;
    private const int STUCK_DELAY = 30;

    private Vector3 previousPosition;
    private Vector3 deltaPosition;
    private int stuckTicker;

    private bool jumping;
    private Vector3 startJumpPoint;
    private Vector3 endJumpPoint;
    private float jumpTime;
    private float jumpTimer;
    private float jumpHeight;
    /// <summary>
    /// The state to enter after Landing; MoveTo and Stop write it instead of changing the state
    /// while a jump is in progress.
    /// </summary>
    private State nextState;

    /// <summary>
    /// Seconds left on a SetAvoidancePriotity override; it counts down only in LateUpdate while the
    /// unit is Moving.
    /// </summary>
    private float priorityTimer;

    void Awake()
    {
        // The agent does not turn the unit; LateUpdate and the jump code set rotation themselves,
        // smoothed by rotationSpeed.
        navMeshAgent.updateRotation = false;

        if (generateAvoidancePriotity)
        {
            var movementManager = MovementManager.Find();
            if (movementManager != null)
            {
                movingAvoidancePriority = movementManager.GetAvoidancePriority(this);
            }
        }
    }

    void Update()
    {
        // Only units given jumping = true in SetType run the jump states.
        if (jumping)
        {
            switch (state)
            {
                case State.Moving:
                    if (navMeshAgent.isOnOffMeshLink)
                    {
                        startJumpPoint = position;
                        // The link's end is raised by baseOffset so the transform lands at the
                        // agent's usual height.
                        endJumpPoint = navMeshAgent.currentOffMeshLinkData.endPos + Vector3.up * navMeshAgent.baseOffset;
                        jumpHeight = endJumpPoint.y - startJumpPoint.y;
                        // Duration uses horizontal distance only: 4 units across at jumpingSpeed 2
                        // takes 2 seconds, whatever the height difference.
                        jumpTime = Vector3.Distance(position, new Vector3(endJumpPoint.x, position.y, endJumpPoint.z)) / jumpingSpeed;
                        jumpTimer = 0;
                        nextState = State.Moving;
                        SetState(State.Jumping);
                    }
                    break;
                case State.Jumping:
                    {
                        var deltaTime = Time.deltaTime;
                        jumpTimer += deltaTime;
                        if (jumpTimer >= jumpTime)
                        {
                            jumpTimer = jumpTime = 0f;
                            position = endJumpPoint;

                            SetState(State.Landing);
                        }
                        else
                        {
                            var point = Vector3.Lerp(startJumpPoint, endJumpPoint, jumpProgress);
                            var positionDelta = point - position;
                            positionDelta.y = 0f;

                            if (positionDelta != Vector3.zero)
                            {
                                rotation = Quaternion.LookRotation(Vector3.Slerp(forward, positionDelta, rotationSpeed * deltaTime), Vector3.up);
                            }

                            // The curve is read forward when climbing and in reverse when
                            // dropping, scaled by the height difference, and added along
                            // jumpingVector on top of the straight line between the two ends.
                            var yOffset = Mathf.Abs(jumpHeight) * jumpingAnimationCurve.Evaluate(jumpHeight > 0f ? jumpProgress : 1f - jumpProgress);
                            position = point + jumpingVector * yOffset;
                        }
                    }
                    break;
                // Landing lasts one frame: it hands the agent back to normal navigation and
                // applies the deferred state.
                case State.Landing:
                    {
                        navMeshAgent.CompleteOffMeshLink();
                        if(nextState == State.Staying)
                        {
                            destination = position;
                            navMeshAgent.Stop();

                            if (dynamicAvoidancePriotity)
                            {
                                navMeshAgent.avoidancePriority = stayingAvoidancePriority;
                            }
                        }

                        SetState(nextState);
                    }
                    break;
            }
        }
    }

    void LateUpdate()
    {
        if(state == State.Moving)
        {
            var deltaTime = Time.deltaTime;
            // While the unit is still Moving inside stoppingDistance, onDestinationReached fires
            // every frame until a listener stops or redirects the unit.
            if (Utils.IsRangeLow(position, destination, stoppingDistance))
            {
                onDestinationReached?.Invoke(this);
            }
            else
            {
                var desiredVelocity = Vector3.SmoothDamp(forward, navMeshAgent.desiredVelocity, ref smoothVelocity, deltaTime);
                if (desiredVelocity != Vector3.zero)
                {
                    rotation = Quaternion.LookRotation(Vector3.Slerp(forward, desiredVelocity, rotationSpeed * deltaTime), Vector3.up);   
                }

                if (stopOnStuck)
                {
                    // Summing the per-frame deltas gives the net displacement over a 30-frame
                    // window. Its squared length is compared with 0.1, so moving less than about
                    // 0.32 units counts as stuck.
                    deltaPosition += position - previousPosition;
                    stuckTicker++;
                    if (stuckTicker >= STUCK_DELAY)
                    {
                        if (deltaPosition.sqrMagnitude < STUCK_DISTANCE)
                        {
                            OnStuck();
                        }

                        deltaPosition = Vector3.zero;
                        stuckTicker = 0;
                    }
                }

                if(priorityTimer > 0)
                {
                    priorityTimer -= deltaTime;
                    if(priorityTimer <= 0)
                    {
                        navMeshAgent.avoidancePriority = movingAvoidancePriority;
                    }
                }
            }
        }

        // Measured every frame in any state, including during jumps.
        isMoving = previousPosition != position;
        previousPosition = position;
    }

    void OnStuck()
    {
        onStuck?.Invoke(this);
    }

    /// <summary>
    /// Overrides the agent's priority for time seconds, 90 by default. Stop cancels the countdown.
    /// </summary>
    public void SetAvoidancePriotity(int value, float time = 90)
    {
        priorityTimer = time;
        navMeshAgent.avoidancePriority = value;
    }

    public void MoveTo(Vector3 point)
    {
        if (dynamicAvoidancePriotity)
        {
            navMeshAgent.avoidancePriority = movingAvoidancePriority;
        }

        navMeshAgent.SetDestination(point);
        navMeshAgent.Resume();

        destination = navMeshAgent.destination;

        // During a jump the new destination is set now, but the Moving state waits for Landing.
        if (state != State.Jumping)
        {
            SetState(State.Moving);
        }
        else
        {
            nextState = State.Moving;
        }
    }

    /// <summary>
    /// Without forced, a stop during a jump is deferred until Landing; with forced, the unit stops
    /// immediately even mid-jump.
    /// </summary>
    public void Stop(bool forced = false)
    {
        if (forced || state != State.Jumping)
        {
            priorityTimer = 0f;
            SetState(State.Staying);
            destination = position;

            navMeshAgent.Stop();

            if (dynamicAvoidancePriotity)
            {
                navMeshAgent.avoidancePriority = stayingAvoidancePriority;
            }
        }
        else
        {
            nextState = State.Staying;
        }
    }

    public void SetSpeed(float value)
    {
        navMeshAgent.speed = value;
    }

    /// <summary>
    /// Types other than Ground and Air keep the current mask. Jumping units also get JUMP_MASK
    /// added, and the result is cached in areaMask.
    /// </summary>
    public void SetType(Target.Type value, bool jumping = false)
    {
        switch(value)
        {
            case Target.Type.Ground:
                {
                    navMeshAgent.areaMask = Map.LAND_MASK;
                }
                break;
            case Target.Type.Air:
                {
                    navMeshAgent.areaMask = Map.AIR_MASK;
                }
                break;
        }

        this.jumping = jumping;

        if (jumping)
        {
            navMeshAgent.areaMask += Map.JUMP_MASK;
        }

        areaMask = navMeshAgent.areaMask;
    }

    /// <summary>
    /// Listeners hear only real changes; setting the current state again does nothing.
    /// </summary>
    void SetState(State value)
    {
        if (state != value)
        {
            state = value;
            onStateUpdated?.Invoke(this, state);
        }
    }

#region EDITOR

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(position, destination);
    }

#endregion
}
