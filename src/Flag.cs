using LiveForSpeed.InSim.Garnelin.Enums;

namespace LiveForSpeed.InSim.Garnelin {
  /// <summary>
  /// Compares for equality, so only a single flag value is recognised; a combined value would set
  /// neither field.
  /// </summary>
  public struct RaceFlags {
    public readonly bool IsBlue;    // RACE_FLAG.BLUE (a car is trying to overtake)
    public readonly bool IsYellow;  // RACE_FLAG.YELLOW (a lane is blocked and it's unsafe to overtake)
    public readonly RACE_FLAG Enumeration;

    public RaceFlags(RACE_FLAG f) {
      // RACE_FLAG.BLUE
      if (f == RACE_FLAG.BLUE)
        IsBlue = true;
      else
        IsBlue = false;

      // RACE_FLAG.YELLOW
      if (f == RACE_FLAG.YELLOW)
        IsYellow = true;
      else
        IsYellow = false;

      Enumeration = f;
    }
  }

  /// <summary>
  /// Unlike RaceFlags, CAR_STATE is read as a bit set, so several fields can be true at once.
  /// </summary>
  public struct CarInfo {
    public readonly bool HasBlueFlag;       // (BLUE) - the car should let the leader overtake because they're X laps down 
    public readonly bool HasYellowFlag;     // (YELLOW) - an accident has happened and overtaking is allowed but not recommended
    public readonly bool IsLagging;         // (LAG) - the player has lag at the moment
    public readonly bool IsFirstInInfo;     // (FIRST) - the car is listed first in the MCI clump?
    public readonly bool IsLastInInfo;      // (LAST) - the car is listed last in the MCI clump?
    public readonly CAR_STATE Enumeration;

    public CarInfo(CAR_STATE c) {
      // Each test masks one bit; any nonzero result counts, so other bits in c do not interfere.
      if ((c & CAR_STATE.BLUE) > 0)
        HasBlueFlag = true;
      else
        HasBlueFlag = false;

      if ((c & CAR_STATE.YELLOW) > 0)
        HasYellowFlag = true;
      else
        HasYellowFlag = false;

      if ((c & CAR_STATE.LAG) > 0)
        IsLagging = true;
      else
        IsLagging = false;

      if ((c & CAR_STATE.FIRST) > 0)
        IsFirstInInfo = true;
      else
        IsFirstInInfo = false;

      if ((c & CAR_STATE.LAST) > 0)
        IsLastInInfo = true;
      else
        IsLastInInfo = false;

      // Raw bits kept so bits without a field remain readable.
      Enumeration = c;
    }
  }
}
