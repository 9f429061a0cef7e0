using Essential_Kit;
using UnityEngine;
using Xunit;

public class KitTests : EngineTest
{
    [Fact]
    public void Health_EventFiresAtOrBelowThreshold()
    {
        AddEssential_Health health = new GameObject("Player").AddComponent<AddEssential_Health>();
        int fired = 0;
        health.MinimumHealthToExecuteEvent = 20f;
        health.CheckHealthEveryFrame = false;
        health.ExecuteEvent.AddListener(() => fired++);
        health.PUBLIC_TakeHealth(70f);
        Assert.Equal(0, fired);
        health.PUBLIC_TakeHealth(10f);
        Assert.Equal(1, fired);
        health.PUBLIC_RefillHealth(50f);
        Assert.Equal(50f, health.Health);
        Assert.Equal(1, fired);
    }
}
