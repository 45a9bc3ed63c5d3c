using Xunit;
public class Smoke { [Fact] public void Loads() { UnityEngine.Engine.Reset(); MainScene.Load(); UnityEngine.Engine.Run(1); } }
