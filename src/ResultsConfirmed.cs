/*
 * Unpacks a RES_CONF bit mask into booleans for being mentioned, being confirmed and five
 * penalties, keeps the raw mask, and derives IsDisqualified from the penalty bits.
 * IsMentionedInResult, IsPositionConfirmed and IsDisqualified are not readonly, so code holding a
 * variable of this struct can overwrite them after construction.
 */
using LiveForSpeed.InSim.Garnelin.Enums;

namespace LiveForSpeed.InSim.Garnelin {
  public struct ResultsConfirmed {
    public bool IsMentionedInResult;          // mentioned in the received result
    public bool IsPositionConfirmed;          // position confirmed
    public readonly bool IsPenaltyDriveThrough;     // Drive thorugh
    public readonly bool IsPenaltyStopAndGo;        // Stop and go
    public readonly bool IsPenalty30Seconds;        // 30 second
    public readonly bool IsPenalty45Seconds;        // 45 second
    public readonly bool IsPenaltyDidNotPit;        // did not pit - disqualify
    /// <summary>
    /// This value is derived rather than read from one bit. It is true when the did-not-pit,
    /// stop-and-go or drive-through bit is set, and the 30- or 45-second penalties alone leave it
    /// false.
    /// </summary>
    public bool IsDisqualified;                     // disqualify now!
    public readonly RES_CONF Enumeration;

    /// <summary>
    /// Each bit is tested independently, so any combination can be set. For example, CONFIRMED with
    /// PENALTY_30 sets IsPositionConfirmed and IsPenalty30Seconds and leaves IsDisqualified false.
    /// </summary>
    public ResultsConfirmed(RES_CONF c) {
      // RES_CONF.MENTIONED
      if ((c & RES_CONF.MENTIONED) > 0)
        this.IsMentionedInResult = true;
      else
        this.IsMentionedInResult = false;

      // RES_CONF.CONFIRMED
      if ((c & RES_CONF.CONFIRMED) > 0)
        this.IsPositionConfirmed = true;
      else
        this.IsPositionConfirmed = false;

      // RES_CONF.PENALTY_DT
      if ((c & RES_CONF.PENALTY_DT) > 0)
        this.IsPenaltyDriveThrough = true;
      else
        this.IsPenaltyDriveThrough = false;

      // RES_CONF.PENALTY_SG
      if ((c & RES_CONF.PENALTY_SG) > 0)
        this.IsPenaltyStopAndGo = true;
      else
        this.IsPenaltyStopAndGo = false;

      // RES_CONF.PENALTY_30
      if ((c & RES_CONF.PENALTY_30) > 0)
        this.IsPenalty30Seconds = true;
      else
        this.IsPenalty30Seconds = false;

      // RES_CONF.PENALTY_45
      if ((c & RES_CONF.PENALTY_45) > 0)
        this.IsPenalty45Seconds = true;
      else
        this.IsPenalty45Seconds = false;

      // RES_CONF.DID_NOT_PIT
      if ((c & RES_CONF.DID_NOT_PIT) > 0)
        this.IsPenaltyDidNotPit = true;
      else
        this.IsPenaltyDidNotPit = false;

      // disqualify?
      if (this.IsPenaltyDidNotPit || this.IsPenaltyStopAndGo || this.IsPenaltyDriveThrough)
        this.IsDisqualified = true;
      else
        this.IsDisqualified = false;

      this.Enumeration = c;
    }
  }
}
