/*
 * Moves and turns a capsule rigidbody one physics tick at a time. FixedUpdate runs in a fixed
 * order: it first raycasts for ground, then moves, then rotates, so movement and rotation both use
 * this tick's ground normal and grounded flag. The public Move, MoveToWaypoint, Jump, Rotate,
 * OrientToVelocity, RotateToTarget and TrackTarget calls only store targets, speeds and states,
 * and the tick then eases toward those targets under acceleration limits. Planar velocity is a 2D
 * vector whose x maps to world x and whose y maps to world z, and it is tilted onto the ground
 * plane before it is applied. Yaw turns the body and pitch turns an optional head transform, and a
 * waypoint list is consumed one point at a time until ArrivedAtWaypoint is raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class Motor : MonoBehaviour
{
    #region States

    /// <summary>
    /// In Normal, targetPlanarVelocity changes only through Move and Stop calls. In
    /// FollowWaypoints, UpdateMove recomputes it every tick from the current waypoint until the
    /// list is used up.
    /// </summary>
    private enum MoveState
    {
        Normal,
        FollowWaypoints
    }

    /// <summary>
    /// Normal either faces along planar velocity or keeps whatever velocity Rotate set.
    /// RotateToTarget ends at a fixed rotation and raises RotatedToTarget. TrackTarget re-aims at a
    /// Transform every tick.
    /// </summary>
    private enum RotateState
    {
        Normal,
        RotateToTarget,
        TrackTarget
    }

    #endregion States

    #region Constants

    /// <summary>
    /// Length of the ring buffer behind LastVelocity and AverageVelocity, in ticks; at a 0.02 s
    /// fixed step it spans 0.6 s.
    /// </summary>
    private const int lastVelocitiesLength = 30;
    /// <summary>
    /// Height above a waypoint where MapWaypointToGround starts its downward ray, so a point lying
    /// slightly below the surface still finds it.
    /// </summary>
    private const float waypointOffset = 1.5f;
    /// <summary>
    /// Remaining distance at which CalculateWaypointVelocity zeroes the speed toward a precise
    /// final waypoint.
    /// </summary>
    private const float preciseWaypointArrivalBuffer = 0.01f;
    /// <summary>
    /// Arrival radius for intermediate waypoints, and for the last one when precise arrival is off;
    /// it is also the gizmo sphere radius.
    /// </summary>
    private const float horizontalWaypointBuffer = 0.2f;
    private const float verticalWaypointBuffer = 2f; // Allow large vertical distance to also account for waypoints generated using NavMesh
    /// <summary>
    /// Tighter radius used only for the last waypoint when usePreciseWaypointArrival is set.
    /// </summary>
    private const float preciseHorizontalWaypointBuffer = 0.075f;
    private const float preciseVerticalWaypointBuffer = 2f;
    /// <summary>
    /// Combined yaw and pitch error, in degrees, under which CalculateRotateToTargetVelocity sets
    /// the target rotation directly instead of steering toward it.
    /// </summary>
    private const float rotateBuffer = 0.01f;
    /// <summary>
    /// Minimum planar speed for orientToVelocity to steer, so a near-zero velocity does not produce
    /// an unstable look direction.
    /// </summary>
    private const float velocityOrientationBuffer = 0.01f;
    /// <summary>
    /// Turns clamp overshoot into corrective angular speed: 10 degrees past the clamp angle gives
    /// 40 degrees per second back toward the origin.
    /// </summary>
    private const float clampStrength = 4f;

    #endregion Constants

    #region Events

    /// <summary>
    /// Raised at the end of a path, after the waypoints are cleared and the state is back to
    /// Normal; a handler may start a new path.
    /// </summary>
    public event Action ArrivedAtWaypoint;
    /// <summary>
    /// Raised once RotateToTarget has been reached, after the rotation is set exactly and the state
    /// is back to Normal.
    /// </summary>
    public event Action RotatedToTarget;
    /// <summary>
    /// Raised with the new target every time TrackTarget is called.
    /// </summary>
    public event Action<Transform> Tracking;
    /// <summary>
    /// Raised with the new value when UpdateGrounded detects a change, and with false from Jump
    /// when it leaves the ground.
    /// </summary>
    public event Action<bool> Grounded;

    #endregion Events

    #region Properties

    public Rigidbody Rigidbody { get { return rigidbody; } }
    public CapsuleCollider CapsuleCollider { get { return capsuleCollider; } }
    public Vector3 CurrentVelocity { get { return currentVelocity; } }
    public Vector3 TargetVelocity { get { return targetPlanarVelocity; } }
    /// <summary>
    /// Newest ring-buffer entry, which is the velocity from the previous tick, because
    /// UpdateLastVelocity stores it before UpdateMove computes the new one.
    /// </summary>
    public Vector3 LastVelocity {
        get { Vector3 lastVelocity = Vector3.zero; if (lastVelocities.Length > 0) { lastVelocity = lastVelocities[lastVelocityIndex]; } return lastVelocity; }
    }
    /// <summary>
    /// Divides by all 30 slots, including slots still zero, so for the first 30 ticks the result is
    /// lower than the true mean.
    /// </summary>
    public Vector3 AverageVelocity {
        get { Vector3 averageVelocity = Vector3.zero; if (lastVelocities.Length > 0) { for (int i = 0; i < lastVelocities.Length; i++) { averageVelocity += lastVelocities[i]; } averageVelocity /= lastVelocities.Length; } return averageVelocity; }
    }
    public Vector2 PlanarVelocity { get { return planarVelocity; } }
    /// <summary>
    /// Writing a positive value makes the next UpdateGrounded treat the body as airborne.
    /// </summary>
    public float VerticalVelocity { get { return verticalVelocity; } set { verticalVelocity = value; } }
    public float GravityModifier { get { return gravityModifier; } set { gravityModifier = value; } }
    public Vector2 RotateVelocity { get { return rotateVelocity; } set { rotateVelocity = value; } }
    public Vector2 TargetRotateVelocity { get { return targetRotateVelocity; } set { targetRotateVelocity = value; } }
    /// <summary>
    /// Moving means faster than 0.1 units per second; comparing squared values avoids a square
    /// root.
    /// </summary>
    public bool IsMoving { get { return currentVelocity.sqrMagnitude > 0.1f * 0.1f; } }
    public bool IsGrounded { get { return isGrounded; } }
    public Transform TrackingTarget { get { return trackingTarget; } }
    public Vector3[] Waypoints { get { return waypoints; } }

    #endregion Properties

    #region Fields

    private MoveState moveState = MoveState.Normal;
    private RotateState rotateState = RotateState.Normal;

    // Components
    private new Rigidbody rigidbody;
    /// <summary>
    /// May be null. When present it is used for paths and kept in step with the transform, but it
    /// does not move the transform itself.
    /// </summary>
    private NavMeshAgent navMeshAgent;
    private CapsuleCollider capsuleCollider;

    [Header("Head")]
    public Transform head;
    /// <summary>
    /// Head pitch limits in degrees on the head's local x. They apply after that angle is converted
    /// into the range of -180 to 180, so -90 to 90 allows looking straight up or down.
    /// </summary>
    public float minHeadTurnDegree = -90f;
    public float maxHeadTurnDegree = 90f;

    private Vector3 currentVelocity = Vector3.zero;
    private Vector2 planarVelocity = Vector2.zero;
    private Vector2 targetPlanarVelocity = Vector2.zero;
    /// <summary>
    /// Ring buffer of past velocities; lastVelocityIndex marks the newest entry.
    /// </summary>
    private Vector3[] lastVelocities;
    private int lastVelocityIndex = 0;

    // Movement
    [Header("Movement")]
    public float moveSpeed = 5f;
    /// <summary>
    /// When off, planar velocity takes the target value at once each tick.
    /// </summary>
    public bool useMoveAcceleration = true;
    /// <summary>
    /// Largest change in planar velocity per second. With 10 and a 0.02 s step, velocity changes by
    /// at most 0.2 per tick.
    /// </summary>
    public float moveAcceleration = 10f;
    public bool usePreciseWaypointArrival = true;
    public bool useWaypointArrivalDeceleration = true;
    /// <summary>
    /// Near the last waypoint, speed is capped at distance divided by this value: 2 units away with
    /// 0.5 allows 4 units per second.
    /// </summary>
    public float waypointArrivalDeceleration = 0.5f;

    // Movement - Waypoints
    private Vector3[] waypoints;
    /// <summary>
    /// Index into waypoints of the point currently being steered toward.
    /// </summary>
    private int waypointIndex;

    // Rotation
    [Header("Rotation")]
    public float rotateSpeed = 360f;
    public bool useRotateAcceleration = true;
    /// <summary>
    /// Degrees per second squared; with 720 and a 0.02 s step, the rotate velocity changes by at
    /// most 14.4 per tick.
    /// </summary>
    public float rotateAcceleration = 720f;
    /// <summary>
    /// While true and in the Normal state, the body yaws toward its planar velocity; Rotate sets it
    /// to false.
    /// </summary>
    public bool orientToVelocity = true;
    public bool useRotateArrivalDeceleration = true;
    /// <summary>
    /// Near a rotation target, turn speed is capped at the remaining angle divided by this value.
    /// </summary>
    public float rotateArrivalDeceleration = 0.5f;

    /// <summary>
    /// x is the body's yaw rate and y is the head's pitch rate, both in degrees per second.
    /// </summary>
    private Vector2 rotateVelocity = Vector2.zero;
    private Vector2 targetRotateVelocity = Vector2.zero;
    private Quaternion initialRotation;
    private Quaternion rotateTarget;
    /// <summary>
    /// Pitch-only target for the head, kept apart from the yaw-only rotateTarget for the body.
    /// </summary>
    private Quaternion headRotateTarget;
    private Timer rotateTimer;

    // Rotation - Tracking
    private Transform trackingTarget;
    /// <summary>
    /// When set, TrackTarget returns to Normal once the body and head face the target.
    /// </summary>
    private bool stopTrackingTargetOnSight;

    // Rotation - Orientation
    private Quaternion velocityOrientation = Quaternion.identity;

    // Rotation - Clamping
    private bool isClamping;
    /// <summary>
    /// Yaw and head pitch captured by ClampRotation; clampAngle is the largest combined deviation
    /// allowed from them before correction is applied.
    /// </summary>
    private Vector2 clampOrigin;
    private float clampAngle;

    // Ground
    [Header("Ground")]
    public float groundOffset = 0.1f;
    /// <summary>
    /// Length of the ground ray below the capsule bottom. groundOffset must stay below it, because
    /// Start lifts the collider by groundOffset.
    /// </summary>
    public float groundCheckRange = 0.2f;
    /// <summary>
    /// The ray starts this far above the capsule bottom, so it still starts above the surface when
    /// the body has sunk slightly.
    /// </summary>
    public float groundCheckBuffer = 0.2f;
    public LayerMask groundLayers = ~0;
    /// <summary>
    /// Hits on slopes at or above this angle, in degrees, do not count as ground.
    /// </summary>
    public float slopeLimit = 45f;
    private bool isGrounded = true;
    private float groundCheckDistance;
    private Vector3 groundCheckOffset;
    private Vector3 groundNormal;
    /// <summary>
    /// Rotates world up onto the ground normal; velocity is passed through it so that motion
    /// follows the slope.
    /// </summary>
    private Quaternion groundPlaneRotation;

    // Air
    [Header("Air")]
    public float gravity = 9.81f;
    /// <summary>
    /// Positive is upward. Gravity pulls it toward -terminalVelocity while airborne, and it is
    /// zeroed while grounded.
    /// </summary>
    private float verticalVelocity;
    public float terminalVelocity = 10f;
    /// <summary>
    /// Multiplier on gravity, exposed through GravityModifier.
    /// </summary>
    private float gravityModifier = 1f;

    #endregion Fields

    #region Mono Methods

    private void Awake()
    {
        //Get last velocities
        this.lastVelocities = new Vector3[lastVelocitiesLength];

        //Create timer
        this.rotateTimer = new Timer();

        //Get components
        this.rigidbody = GetComponent<Rigidbody>();
        this.navMeshAgent = GetComponent<NavMeshAgent>();
        // Awake only caches components; navMeshAgent stays null when no agent is attached.
        this.capsuleCollider = GetComponent<CapsuleCollider>();
    }

    private void Start()
    {
        if (rigidbody)
        {
            // Non-kinematic so it collides, with gravity and rotation left to this script.
            InitializeRigidbody();
        }

        if (navMeshAgent)
        {
            // The agent acts only as a path source and a velocity sink; UpdateMove pushes the
            // transform position into it.
            InitializeNavMeshAgent();
        }

        //Adjust ground values
        if (groundOffset >= groundCheckRange)
        {
            // With groundCheckRange 0.2, the clamp lowers groundOffset to at most 0.1.
            Debug.LogError("Ground Offset must be less than Ground Check Range! Adjusting value...");
            groundOffset = Mathf.Clamp(groundOffset, 0f, groundCheckRange - 0.1f);
        }

        // Must run before the collider is shrunk below. For example, with height 2, center
        // (0,1,0), buffer 0.2 and range 0.2, the ray starts 0.2 above the original bottom and
        // reaches 0.2 below it, a distance of 0.4.
        groundCheckOffset = Vector3.zero;
        groundCheckOffset += capsuleCollider.center;
        groundCheckOffset.y -= capsuleCollider.height * 0.5f;
        groundCheckOffset.y += groundCheckBuffer;
        groundCheckDistance = groundCheckRange + groundCheckBuffer;

        // Shortens the capsule and raises its center by half the offset, so the bottom rises by
        // groundOffset and the top stays put. Height 2 at center 1 becomes height 1.9 at center
        // 1.05, with the bottom at 0.1.
        capsuleCollider.height -= groundOffset;

        Vector3 center = capsuleCollider.center;
        center.y += groundOffset * 0.5f;
        capsuleCollider.center = center;
    }

    private void InitializeRigidbody()
    {
        // Gravity is applied through verticalVelocity in UpdateMove, and orientation through
        // UpdateRotation.
        rigidbody.isKinematic = false;
        rigidbody.freezeRotation = true;
        rigidbody.useGravity = false;
    }

    private void InitializeNavMeshAgent()
    {
        navMeshAgent.enabled = true;
        // The agent is not allowed to change position or rotation, so the rigidbody stays in
        // control of both.
        navMeshAgent.updatePosition = false;
        navMeshAgent.updateRotation = false;
    }

    private void FixedUpdate()
    {
        // Grounded runs first so UpdateMove uses this tick's ground rotation. Rotation runs last
        // so orientToVelocity sees the planar velocity just computed.
        UpdateGrounded();
        UpdateMove();
        UpdateRotation();
    }

    #endregion Mono Methods

    #region Update

    private void UpdateGrounded()
    {
        //Skip if moving upwards
        if (this.verticalVelocity > 0)
        {
            // While rising, the check is skipped, so a jump is not cancelled by the ground still
            // being under the ray on its first tick.
            isGrounded = false;
            return;
        }

        bool wasGrounded = isGrounded;
        isGrounded = false;

        // The ray starts just above the capsule bottom and only hits colliders on groundLayers.
        Vector3 rayOrigin = transform.position + groundCheckOffset;
        RaycastHit hit;
        if (Physics.Raycast(rayOrigin, -Vector3.up, out hit, groundCheckDistance, groundLayers))
        {
            float slopeAngle = Vector3.Angle(hit.normal, Vector3.up);

            // Steep hits are ignored, so the body falls or slides off them rather than standing.
            if (slopeAngle < slopeLimit)
            {
                isGrounded = true;
            }
        }

        if (wasGrounded != isGrounded)
        {
            if (isGrounded)
            {
                // On the tick of landing the transform is placed at the hit point, which removes
                // any remaining gap. hit is only read when isGrounded is true, which requires a
                // hit.
                transform.position = hit.point;
            }

            if (Grounded != null)
            {
                Grounded(isGrounded);
            }
        }

        if (isGrounded)
        {
            // The plane rotation is recomputed only when the normal actually changes.
            if (this.groundNormal != hit.normal)
            {
                this.groundNormal = hit.normal;
                this.groundPlaneRotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
            }
        }
        else
        {
            // While airborne the plane is flat, so falling velocity stays world-vertical.
            this.groundNormal = Vector3.up;
            this.groundPlaneRotation = Quaternion.identity;
        }
    }

    #region Move

    private void UpdateMove()
    {
        //Update NavMeshAgent position if moving, otherwise will throw out error: "Failed to Warp agent"
        if (navMeshAgent != null)
        {
            // Keeps the agent's simulated position on the transform each tick.
            navMeshAgent.nextPosition = transform.position;
        }

        //Update last velocity
        UpdateLastVelocity();

        //Switch method via move state
        switch (moveState)
        {
            case MoveState.Normal:
                break;

            case MoveState.FollowWaypoints:

                // Each pass of the loop below either advances to the next waypoint or breaks, so
                // several waypoints that are already in range can be passed in one tick.
                bool hasArrived = false;

                //Arrival at last waypoint
                while(true)
                {
                    //Calculate distance from current position to next waypoint
                    Vector3 difference = waypoints[waypointIndex] - transform.position;
                    // Horizontal and vertical distances are tested separately; the vertical
                    // allowance is loose in both modes.
                    float horizontalDifference = new Vector2(difference.x, difference.z).magnitude;
                    float verticalDifference = Mathf.Abs(difference.y);

                    //If arrived at waypoint
                    bool isLastWaypoint = usePreciseWaypointArrival && waypointIndex == waypoints.Length - 1;
                    // The tight precise radius applies only to the final waypoint, and only when
                    // usePreciseWaypointArrival is set.
                    if ((!isLastWaypoint && horizontalDifference <= horizontalWaypointBuffer && verticalDifference <= verticalWaypointBuffer)
                        || ( isLastWaypoint && horizontalDifference <= preciseHorizontalWaypointBuffer && verticalDifference <= preciseVerticalWaypointBuffer))
                    {
                        //Increment waypoint index
                        waypointIndex++;

                        //Check if final waypoint has been reached
                        if (waypointIndex >= waypoints.Length)
                        {
                            //Hold position
                            targetPlanarVelocity = Vector2.zero;
                            // Clearing waypoints keeps the gizmo from drawing a finished path. The
                            // StopRotating call that follows also resets any RotateToTarget or
                            // TrackTarget back to Normal.
                            waypoints = null;

                            //Reset rotation
                            StopRotating();

                            //Regain control
                            this.moveState = MoveState.Normal;

                            //Broadcast
                            if (ArrivedAtWaypoint != null)
                            {
                                ArrivedAtWaypoint();
                            }

                            //Do not continue
                            if (moveState == MoveState.Normal)
                            {
                                // If the ArrivedAtWaypoint handler started a new path, moveState
                                // is FollowWaypoints again with index 0, and the loop goes on
                                // along the new list in the same tick.
                                hasArrived = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                //Update target velocity
                if (!hasArrived)
                {
                    // Skipped after arrival so targetPlanarVelocity stays zero.
                    CalculateWaypointVelocity();
                }

                break;
        }

        //Accelerate towards moveVelocity
        if (useMoveAcceleration)
        {
            // With acceleration 10 and a 0.02 s step, going from 0 to 5 takes 25 ticks, about 0.5
            // s.
            planarVelocity = Vector2.MoveTowards(planarVelocity, targetPlanarVelocity, moveAcceleration * Time.deltaTime);
        }
        else
        {
            planarVelocity = targetPlanarVelocity;
        }

        //Apply vertical velocity using gravity
        if (!isGrounded)
        {
            // Falls toward -terminalVelocity at gravity times gravityModifier per second. The
            // clamp also caps upward speed, so Jump(15) with terminalVelocity 10 rises at 10 from
            // its first airborne tick.
            verticalVelocity = Mathf.MoveTowards(verticalVelocity, -terminalVelocity, gravity * gravityModifier * Time.deltaTime);
            verticalVelocity = Mathf.Clamp(verticalVelocity, -terminalVelocity, terminalVelocity);
        }
        else
        {
            // Grounded bodies keep no vertical speed; the ground plane rotation supplies any
            // climb.
            this.verticalVelocity = 0f;
        }

        //Update position
        currentVelocity = new Vector3(planarVelocity.x, verticalVelocity, planarVelocity.y);
        // The tilt keeps the speed and points it along the slope, so moving uphill also gains
        // height.
        currentVelocity = groundPlaneRotation * currentVelocity;
        Vector3 nextPosition = currentVelocity * Time.deltaTime;
        if (rigidbody)
        {
            // MovePosition moves the body through physics. Zeroing the velocity stops collision
            // impulses from carrying over into later ticks.
            rigidbody.MovePosition(rigidbody.position + nextPosition);
            rigidbody.velocity = Vector3.zero;
        }
        else
        {
            transform.position += nextPosition;
        }

        //Update NavMeshAgent velocity
        if (navMeshAgent)
        {
            // Tells the agent the velocity that was actually applied, including gravity and the
            // slope tilt.
            navMeshAgent.velocity = currentVelocity;
        }
    }

    private void UpdateLastVelocity()
    {
        if (lastVelocities.Length > 0)
        {
            // The index advances before the write, wrapping from 29 to 0, so lastVelocityIndex
            // always names the newest entry.
            lastVelocityIndex++;
            lastVelocityIndex = lastVelocityIndex % lastVelocities.Length;
            lastVelocities[lastVelocityIndex] = currentVelocity;
        }
    }

    #region Waypoints

    /// <summary>
    /// Works in ground-plane space. It takes the part of planarVelocity that points toward the
    /// waypoint, caps it near the end of the path, and puts it back, then aims targetPlanarVelocity
    /// straight at the waypoint so that MoveTowards in UpdateMove wears away any sideways drift.
    /// </summary>
    private void CalculateWaypointVelocity()
    {
        //Calculate line to waypoint
        Vector3 difference = waypoints[waypointIndex] - transform.position;
        bool isLastWaypoint = (usePreciseWaypointArrival && waypointIndex == waypoints.Length - 1);

        //Transform
        difference = Quaternion.Inverse(groundPlaneRotation) * difference;

        //Start calculations
        Vector2 directionToWaypoint = new Vector2(difference.x, difference.z);
        // The offset is brought back to ground-plane coordinates, the same space planarVelocity
        // lives in, so its x and z parts compare directly.
        Vector2 planarDirectionToWaypoint = directionToWaypoint.normalized;

        float distanceToWaypoint = directionToWaypoint.magnitude;
        // Signed speed of planarVelocity along the waypoint direction, in units per second; it is
        // negative when moving away from the waypoint.
        float distanceToWaypointStop = Vector2.Dot(planarVelocity, planarDirectionToWaypoint);

        //Remove tangent velocity
        Vector2 waypointRemovedStop = (planarDirectionToWaypoint * distanceToWaypointStop);
        // This component is removed here and added back after capping at 484.
        planarVelocity -= waypointRemovedStop;

        //Target velocity
        targetPlanarVelocity = planarDirectionToWaypoint * moveSpeed;
        // Equals moveSpeed unless the waypoint is exactly at the current position, where the
        // normalized direction is zero.
        float targetMoveSpeed = targetPlanarVelocity.magnitude;

        //Slow down on arrival at waypoint using waypointArrivalDeceleration
        if (waypointIndex == waypoints.Length - 1)
        {
            // Applies to the last waypoint whether or not precise arrival is on. At 1 unit with
            // 0.5 the cap is 2 units per second, and it shrinks as the distance shrinks.
            if (useWaypointArrivalDeceleration && waypointArrivalDeceleration > 0f)
            {
                float safeStopSpeed = distanceToWaypoint / waypointArrivalDeceleration;
                distanceToWaypointStop = Mathf.Min(distanceToWaypointStop, safeStopSpeed);
                targetMoveSpeed = Mathf.Min(targetMoveSpeed, safeStopSpeed);
            }

            //Precise waypoint arrival compensation
            if (isLastWaypoint)
            {
                //Slow down to target distance
                if (Time.deltaTime > 0f)
                {
                    // Keeps one tick's step from passing the last waypoint. At 0.05 units with dt
                    // 0.02 and speed 5 the step would be 0.1, so the speed drops to 2.5 and the
                    // step lands on the point.
                    if (distanceToWaypoint > preciseWaypointArrivalBuffer)
                    {
                        float distanceToWaypointStopMove = distanceToWaypointStop * Time.deltaTime;
                        if (distanceToWaypoint < distanceToWaypointStopMove)
                        {
                            distanceToWaypointStop = distanceToWaypoint / Time.deltaTime;
                        }

                        float distanceToWaypointMove = targetMoveSpeed * Time.deltaTime;
                        if (distanceToWaypoint < distanceToWaypointMove)
                        {
                            targetMoveSpeed = distanceToWaypoint / Time.deltaTime;
                        }
                    }
                    else
                    {
                        // Inside the buffer, all motion toward the point is removed.
                        distanceToWaypointStop = 0f;
                        targetMoveSpeed = 0f;
                    }
                }
            }
        }

        //Reapply tangent velocity
        waypointRemovedStop = planarDirectionToWaypoint * distanceToWaypointStop;
        // Puts back the capped component; if no cap applied, planarVelocity ends up unchanged.
        planarVelocity += waypointRemovedStop;

        //Apply target velocity
        targetPlanarVelocity = planarDirectionToWaypoint * targetMoveSpeed;
    }

    #endregion Waypoints

    #endregion Move

    #region Rotation

    /// <summary>
    /// Chooses targetRotateVelocity by state, eases rotateVelocity toward it, adds any clamp
    /// correction, yaws the body, pitches the head within its limits, and finally removes any body
    /// pitch or roll.
    /// </summary>
    private void UpdateRotation()
    {
        //Switch method via rotate state
        switch (rotateState)
        {
            // When orientToVelocity is false, this state leaves in place the target velocity that
            // Rotate set.
            case RotateState.Normal:

                //If orientate to input
                if (orientToVelocity)
                {
                    //If moving, orientate object to direction velocity
                    if (planarVelocity.magnitude > velocityOrientationBuffer)
                    {
                        //Calculate target direction
                        Vector3 targetDirection = velocityOrientation * new Vector3(planarVelocity.x, 0f, planarVelocity.y);
                        // velocityOrientation offsets the facing from the direction of travel; a
                        // 90 degree yaw makes the body face sideways to its motion.
                        Quaternion targetRotation = Quaternion.LookRotation(targetDirection, Vector3.up);

                        //Visualize
                        Debug.DrawLine(transform.position, transform.position + targetDirection * 3f);

                        //Update target rotation
                        Vector3 eulerRotation = targetRotation.eulerAngles;
                        // The body follows yaw only.
                        rotateTarget = Quaternion.Euler(0f, eulerRotation.y, 0f);
                        if (head != null)
                        {
                            // The head target is set to the head's own rotation, so the pitch
                            // error is zero and only yaw is steered.
                            headRotateTarget = head.rotation;
                        }

                        //Calculate target rotation velocity
                        CalculateRotateToTargetVelocity();
                    }

                    //If not moving, stop rotating
                    else
                    {
                        // The target drops to zero and the actual turn rate then winds down under
                        // rotateAcceleration.
                        targetRotateVelocity = Vector2.zero;
                    }
                }

                break;

            // Finished when the yaw error, and the pitch error if there is a head, are within 0.1
            // degree; DeltaAngle treats 359 against 1 as 2 degrees.
            case RotateState.RotateToTarget:

                //If rotated to target
                if (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, rotateTarget.eulerAngles.y)) <= 0.1f
                    && (head == null || Mathf.Abs(Mathf.DeltaAngle(head.eulerAngles.x, headRotateTarget.eulerAngles.x)) <= 0.1f))
                {
                    //Break acceleration
                    transform.rotation = rotateTarget;
                    // Sets the rotation exactly, stops the velocities and returns to Normal before
                    // raising the event, so a handler can begin a new rotation.
                    if (head != null)
                    {
                        head.rotation = headRotateTarget;
                    }
                    rotateVelocity = Vector2.zero;
                    targetRotateVelocity = Vector2.zero;

                    //Regain control
                    this.rotateState = RotateState.Normal;

                    //Broadcast
                    if (this.RotatedToTarget != null)
                    {
                        this.RotatedToTarget();
                    }
                }

                //If continuing
                else
                {
                    //Update target rotation velocity
                    CalculateRotateToTargetVelocity();
                }

                break;

            case RotateState.TrackTarget:

                //Update target rotation
                Quaternion trackRotation = Quaternion.LookRotation(trackingTarget.position - transform.position);
                // Aims from the body position and splits the result into body yaw and head pitch,
                // like RotateToTarget.
                Vector3 targetEuler = trackRotation.eulerAngles;
                rotateTarget = Quaternion.Euler(0f, targetEuler.y, 0f);
                if (head != null)
                {
                    headRotateTarget = Quaternion.Euler(targetEuler.x, 0f, 0f);
                }

                //If facing target
                if (transform.rotation == rotateTarget && (head == null || head.rotation == rotateTarget * headRotateTarget))
                {
                    //Stop if requested
                    if (stopTrackingTargetOnSight)
                    {
                        // Only stops when stopTrackingTargetOnSight is set; otherwise the state
                        // remains TrackTarget and keeps re-aiming.
                        rotateVelocity = Vector2.zero;
                        targetRotateVelocity = Vector2.zero;

                        //Regain control
                        this.rotateState = RotateState.Normal;
                    }
                }
                else
                {
                    //Update target rotation velocity
                    CalculateRotateToTargetVelocity();
                }

                break;
        }

        //Accelerate towards target rotate velocity
        if (useRotateAcceleration)
        {
            // Angular acceleration works on yaw and pitch together as one 2D vector.
            rotateVelocity = Vector2.MoveTowards(rotateVelocity, targetRotateVelocity, rotateAcceleration * Time.deltaTime);
        }
        else
        {
            rotateVelocity = targetRotateVelocity;
        }

        //Calculate clamp velocity
        Vector2 clampVelocity = Vector2.zero;
        // ClampRotation reads head.eulerAngles, so clamping needs an assigned head. With
        // clampAngle 30 and a displacement of (40, 0), the correction is (-40, 0) degrees per
        // second.
        if (isClamping)
        {
            Vector2 currentRotation = new Vector2(transform.eulerAngles.y, head.eulerAngles.x);
            Vector2 displacement = new Vector2(Mathf.DeltaAngle(clampOrigin.x, currentRotation.x),
                                               Mathf.DeltaAngle(clampOrigin.y, currentRotation.y));
            float displacementAngle = displacement.magnitude;
            if (displacementAngle > clampAngle)
            {
                clampVelocity = -displacement.normalized * (displacementAngle - clampAngle) * clampStrength;
            }
        }

        //Rotate object by velocity
        transform.Rotate(Vector3.up, (rotateVelocity.x + clampVelocity.x) * Time.deltaTime);

        //Rotate head by velocity
        if (head != null)
        {
            // The local x angle is read in the range 0 to 360 and values of 180 or more are
            // shifted down, so 350 becomes -10 before it is compared with the limits.
            float headAngle = head.localEulerAngles.x;
            headAngle += (rotateVelocity.y + clampVelocity.y) * Time.deltaTime;
            if (headAngle >= 180f)
            {
                headAngle -= 360f;
            }
            float clampedHeadAngle = Mathf.Clamp(headAngle, minHeadTurnDegree, maxHeadTurnDegree);

            //Stop head acceleration on limits
            if (headAngle != clampedHeadAngle)
            {
                // Zeroing the pitch velocities at a limit stops acceleration from building up
                // against it.
                rotateVelocity.y = 0f;
                targetRotateVelocity.y = 0f;
            }

            head.localEulerAngles = new Vector3(clampedHeadAngle, 0f, 0f);
        }

        //Keep object straight
        float xRotateOffset = -transform.rotation.eulerAngles.x;
        // Any pitch or roll on the body is rotated back out, so the body stays upright and all
        // pitch lives in the head.
        float zRotateOffset = -transform.rotation.eulerAngles.z;
        if (xRotateOffset != 0f || zRotateOffset != 0f)
        {
            transform.Rotate(xRotateOffset, 0, zRotateOffset);
        }
    }

    /// <summary>
    /// Same scheme as CalculateWaypointVelocity, but in yaw and pitch degrees. With a yaw error of
    /// 90, no pitch error, rotateSpeed 360 and deceleration 0.5, the target becomes (180, 0).
    /// </summary>
    private void CalculateRotateToTargetVelocity()
    {
        //Calculate direction to target
        float yawToTarget = Mathf.DeltaAngle(transform.rotation.eulerAngles.y, rotateTarget.eulerAngles.y);
        // Without a head the pitch error is zero, so only yaw is steered.
        float pitchToTarget = head != null ? Mathf.DeltaAngle(head.rotation.eulerAngles.x, headRotateTarget.eulerAngles.x) : 0f;
        Vector2 directionToTarget = new Vector2(yawToTarget, pitchToTarget);
        float distanceToTarget = directionToTarget.magnitude;

        if (distanceToTarget > rotateBuffer)
        {
            Vector2 planarDirectionToTarget = directionToTarget.normalized;
            // Signed angular speed along the error direction; it is removed at 676 and put back,
            // capped, at 720.
            float distanceToTargetStop = Vector2.Dot(rotateVelocity, planarDirectionToTarget);

            //Remove tangent velocity
            Vector2 targetRemovedStop = (planarDirectionToTarget * distanceToTargetStop);
            rotateVelocity -= targetRemovedStop;

            //Target rotate velocity
            targetRotateVelocity = new Vector2(rotateSpeed * (yawToTarget / distanceToTarget), rotateSpeed * (pitchToTarget / distanceToTarget));
            // The magnitude is rotateSpeed, because the yaw and pitch errors are divided by their
            // combined length.
            float targetRotateSpeed = targetRotateVelocity.magnitude;

            //Slow down on arrival at target using rotateArrivalDeceleration
            if (useRotateArrivalDeceleration && rotateArrivalDeceleration > 0f)
            {
                // Caps turn speed at the remaining angle divided by rotateArrivalDeceleration.
                float safeRotateSpeed = distanceToTarget / rotateArrivalDeceleration;
                distanceToTargetStop = Mathf.Min(distanceToTargetStop, safeRotateSpeed);
                targetRotateSpeed = Mathf.Min(targetRotateSpeed, safeRotateSpeed);
            }

            // Keeps one tick's turn from overshooting: with 2 degrees left, dt 0.02 and speed 180
            // the step would be 3.6, so the speed drops to 100.
            if (Time.deltaTime > 0f)
            {
                if (distanceToTarget > rotateBuffer)
                {
                    float distanceToTargetStopMove = distanceToTargetStop * Time.deltaTime;
                    if (distanceToTarget < distanceToTargetStopMove)
                    {
                        distanceToTargetStop = distanceToTarget / Time.deltaTime;
                    }

                    float distanceToTargetMove = targetRotateSpeed * Time.deltaTime;
                    if (distanceToTarget < distanceToTargetMove)
                    {
                        targetRotateSpeed = distanceToTarget / Time.deltaTime;
                    }
                }
                else
                {
                    transform.rotation = Quaternion.Euler(0f, rotateTarget.eulerAngles.y, 0f);
                    if (head != null)
                    {
                        head.rotation = Quaternion.Euler(headRotateTarget.eulerAngles.x, 0f, 0f);
                    }
                    rotateVelocity = Vector2.zero;
                    targetRotateVelocity = Vector2.zero;
                }
            }

            //Reapply tangent velocity
            targetRemovedStop = planarDirectionToTarget * distanceToTargetStop;
            // Adds back the capped component along the error direction.
            rotateVelocity += targetRemovedStop;

            //Apply target velocity
            targetRotateVelocity = targetRotateVelocity.normalized * targetRotateSpeed;
        }
        else
        {
            // Within rotateBuffer, the body is set to the target yaw, the head rotation is written
            // from the pitch target, and both velocities are zeroed.
            transform.rotation = Quaternion.Euler(0f, rotateTarget.eulerAngles.y, 0f);
            if (head != null)
            {
                head.rotation = Quaternion.Euler(headRotateTarget.eulerAngles.x, 0f, 0f);
            }
            rotateVelocity = Vector2.zero;
            targetRotateVelocity = Vector2.zero;
        }
    }

    #endregion Rotation

    #endregion Update

    #region Behaviour

    #region Move

    /// <summary>
    /// All Move overloads end in the three-argument Vector2 version, which stores speed and
    /// acceleration as the new defaults for later calls.
    /// </summary>
    public void Move(Vector2 direction)
    {
        Move(direction, moveSpeed);
    }

    public void Move(Vector2 direction, float speed)
    {
        Move(direction, speed, moveAcceleration);
    }

    public void Move(Vector2 direction, float speed, float acceleration)
    {
        // direction is not normalized, so its length scales the speed: (0.5, 0) at speed 5 gives
        // 2.5.
        targetPlanarVelocity = direction * speed;
        moveSpeed = speed;
        moveAcceleration = acceleration;
        // Cancels any waypoint following.
        moveState = MoveState.Normal;
    }

    public void Move(Vector3 direction)
    {
        Move(direction, moveSpeed);
    }

    public void Move(Vector3 direction, float speed)
    {
        Move(direction, speed, moveAcceleration);
    }

    public void Move(Vector3 direction, float speed, float acceleration)
    {
        Vector2 planarDirection = new Vector2();
        // Projects a world direction onto the ground plane's own axes: on flat ground (1, 0, 1)
        // becomes (1, 1), and any vertical part is dropped.
        Vector3 groundRight = groundPlaneRotation * Vector3.right;
        Vector3 groundForward = groundPlaneRotation * Vector3.forward;
        planarDirection.x = Vector3.Dot(direction, groundRight);
        planarDirection.y = Vector3.Dot(direction, groundForward);

        Move(planarDirection, speed, acceleration);
    }

    #region Waypoints

    #region Transform

    /// <summary>
    /// MoveToWaypoint overloads fill in speed and acceleration from the current settings. A single
    /// point is routed through GetPathToWaypoint, while arrays go straight through unless
    /// useNavMesh is set.
    /// </summary>
    public void MoveToWaypoint(Transform waypoint)
    {
        MoveToWaypoint(waypoint, moveSpeed);
    }

    public void MoveToWaypoint(Vector3 waypoint)
    {
        MoveToWaypoint(waypoint, moveSpeed);
    }

    public void MoveToWaypoint(Transform[] waypoints)
    {
        MoveToWaypoint(waypoints, moveSpeed);
    }

    public void MoveToWaypoint(Vector3[] waypoints)
    {
        MoveToWaypoint(waypoints, moveSpeed);
    }

    public void MoveToWaypoint(Transform waypoint, float speed)
    {
        MoveToWaypoint(waypoint, speed, moveAcceleration);
    }

    public void MoveToWaypoint(Vector3 waypoint, float speed)
    {
        MoveToWaypoint(waypoint, speed, moveAcceleration);
    }

    public void MoveToWaypoint(Transform[] waypoints, float speed)
    {
        MoveToWaypoint(waypoints, speed, moveAcceleration);
    }

    public void MoveToWaypoint(Vector3[] waypoints, float speed)
    {
        MoveToWaypoint(waypoints, speed, moveAcceleration);
    }

    public void MoveToWaypoint(Transform waypoint, float speed, float acceleration)
    {
        MoveToWaypoint(waypoint.position, speed, acceleration);
    }

    public void MoveToWaypoint(Vector3 waypoint, float speed, float acceleration)
    {
        Vector3[] path = GetPathToWaypoint(waypoint);
        MoveToMappedWaypoint(path, speed, acceleration);
    }

    #endregion Transform

    #region Vector3

    public void MoveToWaypoint(Transform[] waypoints, float speed, float acceleration)
    {
        MoveToWaypoint(waypoints, speed, acceleration, false);
    }

    public void MoveToWaypoint(Vector3[] waypoints, float speed, float acceleration)
    {
        MoveToWaypoint(waypoints, speed, acceleration, false);
    }

    public void MoveToWaypoint(Transform[] waypoints, float speed, float acceleration, bool useNavMesh)
    {
        Vector3[] mappedWaypoints = new Vector3[waypoints.Length];
        for (int i = 0; i < mappedWaypoints.Length; i++)
        {
            // Reads each Transform's position once, at call time; the path does not follow
            // Transforms that move later.
            mappedWaypoints[i] = waypoints[i].position;
        }
        MoveToWaypoint(mappedWaypoints, speed, acceleration, useNavMesh);
    }

    public void MoveToWaypoint(Vector3[] waypoints, float speed, float acceleration, bool useNavMesh)
    {
        //Calculate waypoints to set Y at ground level
        for (int i = 0; i < waypoints.Length; i++)
        {
            // Writes the ground-mapped points back into the caller's array. Without useNavMesh
            // that same array becomes the stored path.
            waypoints[i] = MapWaypointToGround(waypoints[i]);
        }

        //Get path using NavMeshAgent
        if (useNavMesh)
        {
            // Each leg is planned from the previous requested waypoint. Corner 0 is the start of
            // the leg, so a leg with corners A, B and C adds only B and C.
            List<Vector3> newWaypoints = new List<Vector3>();
            Vector3 startPosition = transform.position;
            NavMeshPath path = new NavMeshPath();
            for (int i = 0; i < waypoints.Length; i++)
            {
                Vector3 endPosition = waypoints[i];
                NavMesh.CalculatePath(startPosition, endPosition, NavMesh.AllAreas, path);
                Vector3[] corners = path.corners;
                //Skip start
                if (corners.Length > 1)
                {
                    for (int j = 1; j < corners.Length; j++)
                    {
                        newWaypoints.Add(corners[j]);
                    }
                }
                //Do not skip start; a failed path has no corners, so walk straight to the waypoint
                else
                {
                    newWaypoints.Add(corners.Length > 0 ? corners[0] : endPosition);
                }
                startPosition = endPosition;
            }
            waypoints = newWaypoints.ToArray();
        }

        //Move to waypoints
        MoveToMappedWaypoint(waypoints, speed, acceleration);
    }

    private void MoveToMappedWaypoint(Vector3[] waypoints, float speed, float acceleration)
    {
        // An empty list is ignored, leaving the current state, speed and acceleration as they
        // were.
        if (waypoints.Length == 0)
        {
            return;
        }

        //Update attributes
        this.moveSpeed = speed;
        // Stores a reference to the array rather than a copy, and the Waypoints property exposes
        // that same array.
        this.moveAcceleration = acceleration;
        this.waypoints = waypoints;
        this.waypointIndex = 0;

        //Set move state
        moveState = MoveState.FollowWaypoints;
    }

    #endregion Vector3

    /// <summary>
    /// Maps the destination to the ground and, when an agent is on a NavMesh, returns the complete
    /// or partial corner list. Otherwise it returns only the mapped point. If the first corner lies
    /// at the current position, the arrival loop in UpdateMove passes it on the first tick.
    /// </summary>
    public Vector3[] GetPathToWaypoint(Vector3 waypoint)
    {
        //Calculate waypoints to set at ground level
        waypoint = MapWaypointToGround(waypoint);

        //If navmesh agent is attached and is on navmesh
        if (navMeshAgent != null && navMeshAgent.isOnNavMesh)
        {
            //Find the path using nav mesh
            NavMeshPath path = new NavMeshPath();
            navMeshAgent.CalculatePath(waypoint, path);

            //Return corners array if the path is valid, otherwise walk straight towards destination (will stop at the nearest waypoint)
            if (path.status == NavMeshPathStatus.PathComplete || path.status == NavMeshPathStatus.PathPartial)
            {
                return path.corners;
            }
        }

        return new Vector3[]{ waypoint };
    }

    private Vector3 MapWaypointToGround(Vector3 waypoint)
    {
        // Casts down with unlimited range from 1.5 units above the point onto groundLayers. With
        // no hit, the point is logged and returned unchanged.
        Vector3 origin = waypoint + Vector3.up * waypointOffset;
        RaycastHit hit;
        if (Physics.Raycast(origin, Vector3.down, out hit, Mathf.Infinity, groundLayers))
        {
            waypoint = hit.point;
        }
        else
        {
            Debug.LogError("Actor " + name + " cannot find a suitable position for waypoint originally at position " + waypoint.ToString() + "!");
        }

        return waypoint;
    }

    #endregion Waypoints

    public void Stop()
    {
        // Without the flag, only the targets are cleared and the actual velocities wind down under
        // the current accelerations.
        Stop(false);
    }

    public void Stop(bool immediately)
    {
        StopMoving(immediately);
        StopRotating(immediately);
    }

    public void StopMoving()
    {
        StopMoving(false);
    }

    public void StopMoving(bool immediately)
    {
        // Only planar motion is affected; vertical speed and gravity carry on.
        targetPlanarVelocity = Vector2.zero;
        if (immediately)
        {
            planarVelocity = Vector2.zero;
        }

        //Regain control
        moveState = MoveState.Normal;
    }

    #region Jump

    public void Jump(float velocity)
    {
        // The gravity and terminal velocity passed in stay in effect after the jump, because the
        // Jump overloads store them in the public fields.
        Jump(velocity, gravity);
    }

    public void Jump(float velocity, float gravity)
    {
        Jump(velocity, gravity, terminalVelocity);
    }

    public void Jump(float velocity, float gravity, float terminalVelocity)
    {
        verticalVelocity = velocity;
        this.gravity = gravity;
        this.terminalVelocity = terminalVelocity;
        // Grounded(false) is raised only when the body was grounded, so a jump in mid-air raises
        // no event.
        if (isGrounded && Grounded != null)
        {
            Grounded(false);
        }
        // Cleared here, but UpdateGrounded re-checks every tick and, while vertical speed is
        // positive, keeps it false anyway.
        isGrounded = false;
    }

    #endregion Jump

    #endregion Move

    #region Rotate

    /// <summary>
    /// x drives body yaw and y drives head pitch, each scaled by speed in degrees per second.
    /// </summary>
    public void Rotate(Vector2 direction)
    {
        Rotate(direction, rotateSpeed);
    }

    public void Rotate(Vector2 direction, float speed)
    {
        Rotate(direction, speed, rotateAcceleration);
    }

    public void Rotate(Vector2 direction, float speed, float acceleration)
    {
        this.rotateSpeed = speed;
        this.rotateAcceleration = acceleration;
        targetRotateVelocity = direction * speed;
        // Turning off orientToVelocity stops the Normal state from overwriting this velocity; call
        // OrientToVelocity to restore it.
        orientToVelocity = false;
        rotateState = RotateState.Normal;
    }

    #region Velocity Orientation

    public void OrientToVelocity()
    {
        // An angle of 0 faces straight along the direction of travel.
        OrientToVelocity(0);
    }

    public void OrientToVelocity(float angle)
    {
        OrientToVelocity(angle, rotateSpeed);
    }

    public void OrientToVelocity(float angle, float speed)
    {
        OrientToVelocity(angle, speed, rotateAcceleration);
    }

    public void OrientToVelocity(float angle, float speed, float acceleration)
    {
        OrientToVelocity(Quaternion.Euler(0f, angle, 0f), speed, acceleration);
    }

    public void OrientToVelocity(Vector3 orientationDirection)
    {
        OrientToVelocity(orientationDirection, rotateSpeed);
    }

    public void OrientToVelocity(Vector3 orientationDirection, float speed)
    {
        OrientToVelocity(orientationDirection, speed, rotateAcceleration);
    }

    public void OrientToVelocity(Vector3 orientationDirection, float speed, float acceleration)
    {
        if (orientationDirection.y != 0)
        {
            // Only yaw is kept: (1, 1, 0) flattens to (1, 0, 0), which is then passed to
            // LookRotation.
            orientationDirection.y = 0; //Yaw only
            orientationDirection.Normalize();
        }
        OrientToVelocity(Quaternion.LookRotation(orientationDirection), speed, acceleration);
    }

    public void OrientToVelocity(Quaternion velocityOrientation)
    {
        OrientToVelocity(velocityOrientation, rotateSpeed);
    }

    public void OrientToVelocity(Quaternion velocityOrientation, float speed)
    {
        OrientToVelocity(velocityOrientation, speed, rotateAcceleration);
    }

    public void OrientToVelocity(Quaternion velocityOrientation, float speed, float acceleration)
    {
        // Stores the offset that UpdateRotation applies to planar velocity, enables orientation
        // and cancels any RotateToTarget or TrackTarget.
        this.velocityOrientation = velocityOrientation;
        this.rotateSpeed = speed;
        this.rotateAcceleration = acceleration;
        this.orientToVelocity = true;
        this.rotateState = RotateState.Normal;
    }

    #endregion Velocity Orientation

    #region Target Orientation

    public void RotateToTarget(Vector3 target)
    {
        RotateToTarget(target, rotateSpeed);
    }

    public void RotateToTarget(Vector3 target, float speed)
    {
        RotateToTarget(target, speed, rotateAcceleration);
    }

    public void RotateToTarget(Vector3 target, float speed, float acceleration)
    {
        // Aims from the head when there is one, so the pitch matches the head's height; roll is
        // discarded.
        Vector3 fromPosition = head != null ? head.position : transform.position;
        Vector3 eulerRotation = Quaternion.LookRotation(target - fromPosition).eulerAngles;
        Quaternion targetRotation = Quaternion.Euler(eulerRotation.x, eulerRotation.y, 0f); //Set z to 0 to discard roll
        RotateToTarget(targetRotation, speed, acceleration);
    }

    public void RotateToTarget(Quaternion target)
    {
        RotateToTarget(target, rotateSpeed);
    }

    public void RotateToTarget(Quaternion target, float speed)
    {
        RotateToTarget(target, speed, rotateAcceleration);
    }

    public void RotateToTarget(Quaternion target, float speed, float acceleration)
    {
        this.rotateSpeed = speed;
        this.rotateAcceleration = acceleration;

        Vector3 targetEuler = target.eulerAngles;
        // The target is split into yaw for the body and pitch for the head. A pitch of 10 degrees
        // upward reads back as 350, which DeltaAngle later treats as -10.
        rotateTarget = Quaternion.Euler(0, targetEuler.y, 0);
        if (head != null)
        {
            headRotateTarget = Quaternion.Euler(targetEuler.x, 0, 0);
        }

        // Completion is checked on the next FixedUpdate, not here.
        rotateState = RotateState.RotateToTarget;
    }

    public void TrackTarget(Transform trackingTarget)
    {
        TrackTarget(trackingTarget, false);
    }

    public void TrackTarget(Transform trackingTarget, float speed)
    {
        // This overload passes false for stopTrackingTargetOnSight.
        TrackTarget(trackingTarget, speed, false);
    }

    public void TrackTarget(Transform trackingTarget, bool stopTrackingTargetOnSight)
    {
        TrackTarget(trackingTarget, rotateSpeed, stopTrackingTargetOnSight);
    }

    public void TrackTarget(Transform trackingTarget, float speed, bool stopTrackingTargetOnSight)
    {
        this.trackingTarget = trackingTarget;
        this.rotateSpeed = speed;
        this.stopTrackingTargetOnSight = stopTrackingTargetOnSight;
        // Unlike the other rotate setters, TrackTarget leaves rotateAcceleration unchanged.
        this.rotateState = RotateState.TrackTarget;

        //Broadcast
        if (Tracking != null)
        {
            Tracking(trackingTarget);
        }
    }

    #endregion Target Orientation

    public Vector3 TransformToGroundVector(Vector3 vector)
    {
        // Applies the same ground-plane rotation that UpdateMove uses on velocity, so callers can
        // express vectors along the current slope.
        return groundPlaneRotation * vector;
    }

    public void StopRotating()
    {
        StopRotating(false);
    }

    public void StopRotating(bool immediately)
    {
        // orientToVelocity is left as it is; after Rotate has turned it off, the Normal state
        // holds a zero target.
        targetRotateVelocity = Vector2.zero;
        if (immediately)
        {
            rotateVelocity = Vector2.zero;
        }

        //Regain control
        rotateState = RotateState.Normal;
    }

    #region Clamping

    public void ClampRotation(float angle)
    {
        isClamping = true;
        // Captures the current body yaw and head pitch as the center of the allowed cone, and
        // reads head.eulerAngles, so a head must be assigned.
        clampOrigin = new Vector2(transform.eulerAngles.y, head.eulerAngles.x);
        clampAngle = angle;
    }

    public void UnclampRotation()
    {
        // Once isClamping is false, UpdateRotation adds no clamp correction.
        isClamping = false;
        clampOrigin = Vector2.zero;
        clampAngle = 0f;
    }

    #endregion Clamping

    #endregion Rotate

    #endregion Behaviour

    #region Debug

    private void OnDrawGizmos()
    {
        // The ground ray is drawn white when grounded and red otherwise, over the same span that
        // UpdateGrounded casts.
        Gizmos.color = isGrounded ? Color.white : Color.red;
        Gizmos.DrawRay(transform.position + groundCheckOffset, -Vector3.up * groundCheckDistance);

        if (moveState == MoveState.FollowWaypoints && waypoints != null && waypoints.Length > 0)
        {
            //Direction to waypoint
            Gizmos.color = Color.yellow;
            // Yellow marks the line to the current waypoint; green marks each waypoint's arrival
            // radius and the segments between waypoints.
            Gizmos.DrawLine(transform.position, waypoints[waypointIndex]);

            //Waypoint buffer
            Gizmos.color = Color.green;
            for (int i = 0; i < waypoints.Length; i++)
            {
                Gizmos.DrawWireSphere(waypoints[i], horizontalWaypointBuffer);
                if (i > 0)
                {
                    Gizmos.DrawLine(waypoints[i - 1], waypoints[i]);
                }
            }
        }
    }

    #endregion Debug
}
