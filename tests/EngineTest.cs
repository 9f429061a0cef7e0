using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from a clean stand-in engine.
public abstract class EngineTest
{
    protected EngineTest()
    {
        Engine.Reset();
        Random.InitState(7);
    }
}
