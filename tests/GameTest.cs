using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine: everything reset, then booted (ModuleManager loads the
/// shipped modules) with the code-built dungeon and room scenes registered.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineHost.Reset();
        DungeonScenes.RoomContent = null;
        EngineHost.Boot(typeof(Player).Assembly);
        DungeonScenes.Register();
    }

    public void Dispose()
    {
        EngineHost.Reset();
    }

    protected static T Module<T>() where T : AppModule
    {
        return ModuleManager.instance.GetModule<T>();
    }
}
