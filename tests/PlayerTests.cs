/*
 * The player's state, and the player driving a Motor by input and by clicking.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
    [Fact]
    public void CurrentStateKeepsTheLastStateSet()
    {
        CurrentState state = Host.Add<CurrentState>(Host.Create("Player"));
        state.SetState("exploring");
        state.SetState("talking");
        Assert.Equal("talking", state.GetState());
    }

    [Fact]
    public void InputMovesTurnsAndJumpsThePlayerOnlyWhileItHasControl()
    {
        Ground();
        // Actor returns the Motor on the player's object. The next assert checks that it is the
        // same Motor that PlayerActor.Instance drives.
        Motor motor = Actor<PlayerActor>(Vector3.zero);
        PlayerActor player = PlayerActor.Instance;
        Assert.Same(motor, player.Motor);
        Run(0.1f);
        // Forward, turn and jump input are all given while control is off. Position and yaw must
        // stay exactly zero.
        player.CanControl = false;
        Input.SetAxis("Vertical", 1f);
        Input.SetAxis("Mouse X", 0.25f);
        Input.PressButton("Jump");
        Run(1f);
        Assert.Equal(Vector3.zero, motor.transform.position);
        Assert.Equal(0f, motor.transform.eulerAngles.y);

        player.CanControl = true;
        Run(1f);
        // The same held input, once control returns, moves the player 2 to 4 units and turns it
        // 60° to 90° in a second.
        Assert.InRange(motor.transform.position.magnitude, 2f, 4f);
        Assert.InRange(motor.transform.eulerAngles.y, 60f, 90f);
        Input.SetAxis("Vertical", 0f);
        Input.SetAxis("Mouse X", 0f);
        Input.PressButton("Jump");
        Run(0.1f);
        Assert.False(motor.IsGrounded);
        Assert.True(motor.transform.position.y > 0.2f);
        float rising = motor.VerticalVelocity;
        // A second Jump press in the air adds no lift: the vertical speed a frame later is lower
        // than before.
        Input.PressButton("Jump");
        Run(0.02f);
        Assert.True(motor.VerticalVelocity < rising);
    }

    [Fact]
    public void AClickOnTheGroundWalksTheMotorThere()
    {
        Ground();
        Motor motor = Actor<PointClickPlayer>(Vector3.zero);
        GameObject camera = Host.Create("Camera");
        Host.Add<Camera>(camera);
        camera.transform.position = new Vector3(2f, 10f, 3f);
        // The camera looks straight down from 10 above (2, 3). The test expects the click at (400,
        // 300) to land on the ground point below it, (2, 0, 3).
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        Run(0.1f);
        Input.mousePosition = new Vector3(400f, 300f, 0f);
        Input.PressMouseButton(0);
        Run(3f);
        Assert.InRange((motor.transform.position - new Vector3(2f, 0f, 3f)).magnitude, 0f, 0.075f);
    }
}
