/*
 * Checks the local player's movement. The constructor hosts, spawns and keeps the player's
 * Movement_Controller, then each test presses keys and waits frames before checking position,
 * velocity and state numbers.
 */
using UnityEngine;
using Xunit;

public class MovementTests : GameTest
{
    readonly Movement_Controller mc;

    public MovementTests()
    {
        EnterMap();
        mc = Player();
    }

    [Fact]
    public void WalkSprintJumpAndOneAirJump()
    {
        Vector3 start = mc.transform.position;
        Run("press W", "wait 30");
        Assert.True(mc.transform.position.z - start.z > 1 && Mathf.Abs(mc.transform.position.x - start.x) < 0.01f);
        float walking = mc.rb.velocity.magnitude;
        Run("press LeftShift", "wait 30");
        Assert.True(mc.currentState == 1 && mc.rb.velocity.magnitude > walking + 1);
        Run("release LeftShift", "release W", "press A", "wait 40", "release A", "wait 50");
        Assert.True(mc.transform.position.x < start.x - 2);
        Assert.Equal(0.9f, mc.transform.position.y, 1);
        Run("press Space", "release Space", "wait 10");
        Assert.Equal(2, mc.currentState);
        // The second Space is the one air jump and lifts the player above 7, while a third press
        // five frames later must not lift it again.
        Run("press Space", "release Space");
        Assert.True(mc.rb.velocity.y > 7);
        Run("wait 5", "press Space", "release Space");
        Assert.True(mc.rb.velocity.y < 7);
        Run("wait 100");
        // Once the player's root is destroyed, Space must no longer lift it.
        Object.Destroy(mc.transform.root.gameObject);
        Run("wait", "press Space");
        Assert.True(mc.rb.velocity.y < 1);
    }

    [Theory]
    [InlineData("Space")]
    [InlineData("A")]
    public void WallRunStartsBesideTheWallAndEnds(string key)
    {
        Run("press W", "press Space", "release Space", "wait 5");
        Assert.Equal(3, mc.currentState);
        Assert.True(mc.rb.velocity.y > 1);
        Assert.True(Find<Camera_Controller>().transform.rotation.z > 0.02f);
        Run("press " + key, "wait");
        Assert.Equal(2, mc.currentState);
        Assert.True(mc.rb.velocity.x < 0);
    }

    [Fact]
    public void MouseTurnsTheViewAndTheCameraAndItemFollow()
    {
        Camera_Controller cc = Find<Camera_Controller>();
        Run("mouse 100 0");
        // The expected turn is 5 degrees for 100 units of sideways mouse movement.
        Assert.Equal(Mathf.Sin(5 * Mathf.Deg2Rad), mc.orientation.forward.x, 3);
        Run("mouse 0 10000");
        // A huge upward move must stop at looking straight up, where forward.y is 1.
        Assert.Equal(1, cc.transform.forward.y, 3);
        Run("mouse 0 -10000", "press W", "wait 30");
        Assert.True(cc.camera.fieldOfView > UserSettings.singleton.fieldOfView + 1);
        Assert.True(Find<Camera_Bobbing>()._time > 0 && Find<ItemHolder_Bobbing>().transform.localRotation.w < 1);
        // The camera holder may trail the point 0.6 above the player by at most one frame's travel
        // at the current speed.
        Vector3 lag = mc.transform.position + new Vector3(0, 0.6f, 0) - Find<Camera_Holder>().transform.position;
        Assert.True(lag.magnitude <= mc.rb.velocity.magnitude * Time.deltaTime + 0.001f);
    }
}
