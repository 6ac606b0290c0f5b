using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    [Fact]
    public void AGameStarts()
    {
        Scene.Load(1);
        Engine.Step();
        Assert.Single(Game.player.tiles);
    }
}
