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
}
