using StandIn;
using Xunit;
using Color = LocomotiveScript.ColorOfTrain;
public class DebugTests : GameTest
{
    [Fact]
    public void Dbg()
    {
        StartLevel2Map();
        var loco = SendTrain(Color.Yellow, Color.Red, 2);
        for (int i = 0; i < 12; i++) { Run(4); System.Console.WriteLine(Host.State()); }
    }
}
