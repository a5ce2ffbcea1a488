/*
 * The Motor on a box ground with its Rigidbody and CapsuleCollider: moving and stopping, waypoints,
 * jumping, gravity and slopes, and rotation.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MotorTests : SceneTest
{
    [Fact]
    public void MoveReachesItsSpeedWithAccelerationAndStopComesToRest()
    {
        Ground();
        Motor motor = Actor<Motor>(Vector3.zero);
        Run(0.1f);
        // Move gets the +z direction, a speed of 4 and an acceleration of 8. At 8 per second the
        // speed after 0.25 s is 8 × 0.25 = 2, which is why the range below is 1.9 to 2.1, and the
        // cap of 4 is reached after 0.5 s.
        motor.Move(new Vector2(0f, 1f), 4f, 8f);
        Run(0.25f);
        Assert.InRange(motor.CurrentVelocity.z, 1.9f, 2.1f);
        Run(1f);
        // After one more second, both the last frame's velocity and the averaged velocity are
        // exactly 4 on z. The motor is still grounded with its feet at y = 0.
        Assert.Equal(new Vector3(0f, 0f, 4f), motor.LastVelocity);
        Assert.Equal(new Vector3(0f, 0f, 4f), motor.AverageVelocity);
        Assert.True(motor.IsGrounded);
        Assert.Equal(0f, motor.transform.position.y, 3);

        // Stopping slows at the same rate: 4 − 8 × 0.25 = 2 after 0.25 s. The average still lags
        // between 2.3 and 3.9 because it still includes faster earlier frames.
        motor.Stop();
        Run(0.25f);
        Assert.InRange(motor.LastVelocity.z, 1.9f, 2.3f);
        Assert.InRange(motor.AverageVelocity.z, 2.3f, 3.9f);
        Run(1f);
        Assert.False(motor.IsMoving);
        // The position is compared to four decimals half a second later, so a motor at rest must
        // not creep.
        float z = motor.transform.position.z;
        Run(0.5f);
        Assert.Equal(z, motor.transform.position.z, 4);
    }

    [Fact]
    public void WaypointsAreMappedToTheGroundAndReachedPrecisely()
    {
        Ground();
        Motor motor = Actor<Motor>(Vector3.zero);
        int arrivals = 0;
        motor.ArrivedAtWaypoint += () => arrivals++;
        Run(0.1f);
        // The asked-for point is 2 above the ground, but the path holds only its ground point at y
        // = 0. Without an agent the path has no start point.
        Assert.Equal(new Vector3[] { new Vector3(3f, 0f, 4f) }, motor.GetPathToWaypoint(new Vector3(3f, 2f, 4f)));

        motor.MoveToWaypoint(new Vector3(3f, 2f, 4f));
        Run(3f);
        Assert.Equal(1, arrivals);
        // The motor must stop within 0.075 of the ground point, not of the raised point it was
        // given.
        Assert.InRange((motor.transform.position - new Vector3(3f, 0f, 4f)).magnitude, 0f, 0.075f);
        Assert.False(motor.IsMoving);

        // Two waypoints with speed 5, acceleration 10 and a flag. The first leg runs from (3, 0,
        // 4) down to z = −2 at x = 3, so x stays near 3 early on.
        motor.MoveToWaypoint(new Vector3[] { new Vector3(3f, 0f, -2f), new Vector3(-1f, 0f, -2f) }, 5f, 10f, true);
        Run(0.5f);
        Assert.InRange(motor.transform.position.x, 2.5f, 3.5f);
        Run(4f);
        // The count grows by only one for the two-point list, so arriving at the first waypoint
        // raises no event.
        Assert.Equal(2, arrivals);
        Assert.InRange((motor.transform.position - new Vector3(-1f, 0f, -2f)).magnitude, 0f, 0.075f);
    }

    [Fact]
    public void AnAgentOnTheNavMeshPlansItsPathFromWhereItStands()
    {
        Ground();
        GameObject actor = Host.Create("Actor");
        actor.transform.position = new Vector3(1f, 0f, 1f);
        Host.Add<NavMeshAgent>(actor);
        Motor motor = Host.Add<Motor>(actor);
        Run(0.1f);
        // With a NavMeshAgent the path begins at the actor's own position (1, 0, 1). The goal's
        // height of 1 is dropped to the ground.
        Assert.Equal(new Vector3[] { actor.transform.position, new Vector3(5f, 0f, 1f) }, motor.GetPathToWaypoint(new Vector3(5f, 1f, 1f)));
    }

    [Fact]
    public void FallingStaysWithinTerminalVelocityAndAJumpRisesAndLands()
    {
        Ground();
        Motor motor = Actor<Motor>(new Vector3(0f, 3f, 0f));
        // The actor starts 3 above the ground. Its falling speed must top out at exactly 4, and
        // 100 steps of 0.02 s give it 2 s to land.
        motor.terminalVelocity = 4f;
        List<bool> grounded = new List<bool>();
        // Each change of grounded state is recorded. The list below shows that the actor left the
        // ground once and landed once, with no bouncing.
        motor.Grounded += grounded.Add;
        float highest = 0f, fastest = 0f;
        for (int i = 0; i < 100; i++)
        {
            Host.Step(0.02f);
            fastest = Mathf.Min(fastest, motor.VerticalVelocity);
        }
        Assert.Equal(-4f, fastest);
        Assert.Equal(new List<bool> { false, true }, grounded);
        Assert.Equal(0f, motor.transform.position.y, 3);

        grounded.Clear();
        // A launch speed of 4 against a gravity of 10 peaks at 4² / (2 × 10) = 0.8. That is the
        // centre of the 0.75 to 0.85 range checked below.
        motor.Jump(4f, 10f);
        for (int i = 0; i < 100; i++)
        {
            Host.Step(0.02f);
            highest = System.MathF.Max(highest, motor.transform.position.y);
        }
        Assert.InRange(highest, 0.75f, 0.85f);
        Assert.Equal(new List<bool> { false, true }, grounded);
        Assert.True(motor.IsGrounded);
        Assert.Equal(0f, motor.transform.position.y, 3);
    }

    [Fact]
    public void ASlopeBelowTheLimitIsWalkedAlongAndASteeperOneIsNot()
    {
        // The ramp is 10 by 1 by 20, tilted −20° about x so its +z end rises. The actor is placed
        // on the middle of its top face.
        GameObject ramp = Box("Ramp", Vector3.zero, new Vector3(10f, 1f, 20f));
        ramp.transform.rotation = Quaternion.Euler(-20f, 0f, 0f);
        Motor motor = Actor<Motor>(ramp.transform.rotation * new Vector3(0f, 0.5f, 0f));
        Run(0.1f);
        motor.Move(Vector3.forward, 2f, 100f);
        Run(1f);
        Assert.True(motor.IsGrounded);
        // The displacement must lie within 1° of the ramp's forward axis. This means the motor
        // walked along the slope, not horizontally into it, covering about 2 units in a second.
        Vector3 moved = motor.transform.position - ramp.transform.rotation * new Vector3(0f, 0.5f, 0f);
        Assert.InRange(Vector3.Angle(moved, ramp.transform.forward), 0f, 1f);
        Assert.InRange(moved.magnitude, 1.7f, 2.1f);

        // The scene is cleared so the 50° ramp starts fresh. On it, the actor is not grounded and
        // is already falling after 0.1 s.
        Host.Quit();
        ramp = Box("Ramp", Vector3.zero, new Vector3(10f, 1f, 20f));
        ramp.transform.rotation = Quaternion.Euler(-50f, 0f, 0f);
        motor = Actor<Motor>(ramp.transform.rotation * new Vector3(0f, 0.5f, 0f));
        Run(0.1f);
        Assert.False(motor.IsGrounded);
        Assert.True(motor.VerticalVelocity < 0f);
    }

    [Fact]
    public void RotateToTargetArrivesOnTheYawAndTrackTargetFollowsAMovingTarget()
    {
        Ground();
        Motor motor = Actor<Motor>(Vector3.zero);
        int rotated = 0;
        Transform tracked = null;
        motor.RotatedToTarget += () => rotated++;
        motor.Tracking += target => tracked = target;
        Run(0.1f);
        // The target lies along +x, so the yaw ends at 90°. The target's height of 3 does not tilt
        // the body, which keeps x at 0.
        motor.RotateToTarget(new Vector3(5f, 3f, 0f));
        Run(5f);
        Assert.Equal(1, rotated);
        Assert.Equal(90f, motor.transform.eulerAngles.y, 2);
        Assert.Equal(0f, motor.transform.eulerAngles.x, 2);

        Transform target = Host.Create("Target").transform;
        target.position = new Vector3(0f, 0f, -5f);
        motor.TrackTarget(target);
        // The Tracking event fires inside TrackTarget itself, before any frame has run.
        Assert.Same(target, tracked);
        Run(5f);
        // A target at (0, 0, −5) puts the yaw at 180°. Moving it to (−5, 0, 0) turns the body to
        // 270°.
        Assert.InRange(motor.transform.eulerAngles.y, 179.5f, 180.5f);
        target.position = new Vector3(-5f, 0f, 0f);
        Run(5f);
        Assert.InRange(motor.transform.eulerAngles.y, 269.5f, 270.5f);

        // With a head, tracking that stops on sight stops while the body faces away from +z.
        motor.head = Host.Create("Head", motor.transform).transform;
        Run(0.1f);
        motor.TrackTarget(target, true);
        Run(1f);
        target.position = new Vector3(0f, 0f, 5f);
        Run(5f);
        // The body stays at 270° after the target moves behind it, so this tracking ended once the
        // target was in sight.
        Assert.InRange(motor.transform.eulerAngles.y, 269.5f, 270.5f);
    }

    [Fact]
    public void TheHeadStaysWithinItsLimitsAndClampingPullsTheTurnBack()
    {
        Ground();
        Motor motor = Actor<Motor>(Vector3.zero);
        motor.head = Host.Create("Head", motor.transform).transform;
        // The head's pitch is limited to −30° through 30°.
        motor.minHeadTurnDegree = -30f;
        motor.maxHeadTurnDegree = 30f;
        Run(0.1f);
        motor.Rotate(new Vector2(0f, -1f), 90f);
        Run(1f);
        // A 90°-per-second pitch for a second is held at −30°. It reads as 330 because
        // localEulerAngles reports 0 to 360.
        Assert.Equal(330f, motor.head.localEulerAngles.x, 2);

        motor.StopRotating(true);
        // With a clamp of 20°, three seconds of turning at 90° per second end between 30° and 45°
        // instead of near 270°. After turning stops, the body is pulled back to about 20°.
        motor.ClampRotation(20f);
        motor.Rotate(new Vector2(1f, 0f), 90f);
        Run(3f);
        Assert.InRange(motor.transform.eulerAngles.y, 30f, 45f);
        motor.StopRotating();
        Run(2f);
        Assert.InRange(motor.transform.eulerAngles.y, 19f, 21f);

        motor.UnclampRotation();
        motor.Rotate(new Vector2(1f, 0f), 90f);
        Run(1f);
        // Without the clamp, one second at 90° per second carries the yaw from about 20° into the
        // 90° to 120° range.
        Assert.InRange(motor.transform.eulerAngles.y, 90f, 120f);
    }
}
