using System.Reflection;
public class AaaTmp {
  static void Lv() { typeof(PlayerJobTests).GetMethod("Level", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { false, null }); }
  [Xunit.Fact] public void T1() { Lv(); new HazardJobTests().LasersSweepBlinkAndBurnThePlayerAtTheirFirstHit(); }
  [Xunit.Fact] public void T2() { Play.Reset(); Play.Frames(400); new HazardJobTests().LasersSweepBlinkAndBurnThePlayerAtTheirFirstHit(); }
  [Xunit.Fact] public void T3() { new PlayerJobTests().MovementRunsJumpsFallsLandsAndCrouches(); new HazardJobTests().LasersSweepBlinkAndBurnThePlayerAtTheirFirstHit(); }
}
