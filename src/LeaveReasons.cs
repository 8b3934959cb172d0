/*
 * Turns a PLY_LEAVE value into six read-only booleans set by exact equality, keeps the raw value,
 * and derives a short English Description. The booleans are assigned first because the Description
 * chain reads them.
 */
using LiveForSpeed.InSim.Garnelin.Enums;

namespace LiveForSpeed.InSim.Garnelin {
  public struct LeaveReasons {
    public readonly bool IsDisconnected; // "LEAVE_DISCONNECTED"
    public readonly bool IsTimedOut; // "LEAVE_TIMED_OUT"
    public readonly bool IsLostConnection; // "LEAVE_LOST_CONNECTION"
    public readonly bool IsKicked; // "LEAVE_KICKED"
    public readonly bool IsBanned; // "LEAVE_BANNED"
    public readonly bool IsForSecurity; // "LEAVE_SECURITY"
    public readonly PLY_LEAVE Enumeration;
    /// <summary>
    /// Set to one of seven fixed labels, so it is never null after construction.
    /// </summary>
    public readonly string Description;

    public LeaveReasons(PLY_LEAVE l) {
      // PLY_LEAVE.DISCONNECTED
      if (l == PLY_LEAVE.DISCONNECTED)
        this.IsDisconnected = true;
      else
        this.IsDisconnected = false;

      // PLY_LEAVE.TIMED_OUT
      if (l == PLY_LEAVE.TIMED_OUT)
        this.IsTimedOut = true;
      else
        this.IsTimedOut = false;

      // PLY_LEAVE.LOST_CONNECTION
      if (l == PLY_LEAVE.LOST_CONNECTION)
        this.IsLostConnection = true;
      else
        this.IsLostConnection = false;

      // PLY_LEAVE.KICKED
      if (l == PLY_LEAVE.KICKED)
        this.IsKicked = true;
      else
        this.IsKicked = false;

      // PLY_LEAVE.BANNED
      if (l == PLY_LEAVE.BANNED)
        this.IsBanned = true;
      else
        this.IsBanned = false;

      // PLY_LEAVE.SECURITY
      if (l == PLY_LEAVE.SECURITY)
        this.IsForSecurity = true;
      else
        this.IsForSecurity = false;

      // Stored before the Description chain, and unchanged even when the value matches no named
      // member.
      this.Enumeration = l;

      // The flags are checked in a fixed order and the first true one wins. For example,
      // PLY_LEAVE.KICKED fails the first three tests and yields "Kicked". Any unlisted value falls
      // through to "Unknown".
      if (this.IsDisconnected)
        this.Description = "Disconnected";
      else if (this.IsTimedOut)
        this.Description = "Timed Out";
      else if (this.IsLostConnection)
        this.Description = "Lost Connection";
      else if (this.IsKicked)
        this.Description = "Kicked";
      else if (this.IsBanned)
        this.Description = "Banned";
      else if (this.IsForSecurity)
        this.Description = "Security";
      else
        this.Description = "Unknown";
    }
  }
}
