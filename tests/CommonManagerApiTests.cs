using UnityEngine;
using Xunit;

public class CommonManagerApiTests : Frame
{
    [Fact]
    public void MoveToReachesTargetAfterItsTime()
    {
        GameObject _obj = new GameObject("Mover");
        CommonManagerAPI.MoveTo(_obj, new Vector3(10, 0, 0), 1f);
        EngineHost.Run(0.5f);
        Assert.InRange(_obj.transform.position.x, 3f, 7f);
        EngineHost.Run(0.6f);
        Assert.Equal(10f, _obj.transform.position.x, 3);
        Assert.Null(GameObject.Find("MoveTo"));
    }

    [Fact]
    public void InvokeCallsBackAfterItsDelay()
    {
        int _calls = 0;
        CommonManagerAPI.Invoke(() => _calls++, 1f);
        EngineHost.Run(0.9f);
        Assert.Equal(0, _calls);
        EngineHost.Run(0.2f);
        Assert.Equal(1, _calls);
    }
}
