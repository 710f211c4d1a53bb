using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Gives each test a fresh engine world with its own data folders.</summary>
public abstract class Frame : IDisposable
{
    protected readonly string Root = Path.Combine(Path.GetTempPath(), "wolfkill-tests", Guid.NewGuid().ToString("N"));

    protected Frame()
    {
        EngineHost.Reset(Path.Combine(Root, "persistent"), Path.Combine(Root, "data"));
        // A fresh start of the app: nothing loaded yet.
        PublicResPool.totalTexture2DsDic.Clear();
        PublicResPool.totalSoundsDic.Clear();
        PublicResPool.totalAniControllersDic.Clear();
        PublicResPool.totalSpriteDic.Clear();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset(Path.Combine(Root, "persistent"), Path.Combine(Root, "data"));
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}
