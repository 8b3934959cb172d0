/*
 * Wraps a PIT_REASON value in five read-only booleans, each set by exact equality with one member,
 * and keeps the raw value in Enumeration. No description is produced.
 */
using LiveForSpeed.InSim.Garnelin.Enums;

namespace LiveForSpeed.InSim.Garnelin {
  public struct PitlaneReasons {
    public readonly bool IsExiting; // exiting the pitlane (0)
    public readonly bool IsEntering; // PIT_REASON.ENTER
    public readonly bool IsForNoReason; // PIT_REASON.NOTHING
    public readonly bool IsForDriveThrough; // PIT_REASON.DRIVE_THROUGH
    public readonly bool IsForStopAndGo; // PIT_REASON.STOP_AND_GO
    public readonly PIT_REASON Enumeration;

    /// <summary>
    /// A value equal to none of EXIT, ENTER, NOTHING, DRIVE_THROUGH or STOP_AND_GO leaves every
    /// flag false. In that case only Enumeration still tells such a value apart.
    /// </summary>
    public PitlaneReasons(PIT_REASON p) {
      // PIT_REASON.EXIT
      if (p == PIT_REASON.EXIT)
        this.IsExiting = true;
      else
        this.IsExiting = false;

      // PIT_REASON.ENTER
      if (p == PIT_REASON.ENTER)
        this.IsEntering = true;
      else
        this.IsEntering = false;

      // PIT_REASON.NOTHING
      if (p == PIT_REASON.NOTHING)
        this.IsForNoReason = true;
      else
        this.IsForNoReason = false;

      // PIT_REASON.DRIVE_THROUGH
      if (p == PIT_REASON.DRIVE_THROUGH)
        this.IsForDriveThrough = true;
      else
        this.IsForDriveThrough = false;

      // PIT_REASON.STOP_AND_GO
      if (p == PIT_REASON.STOP_AND_GO)
        this.IsForStopAndGo = true;
      else
        this.IsForStopAndGo = false;

      this.Enumeration = p;
    }
  }
}
