/*
 * Unpacks an EXT_CLICK bit mask into four read-only booleans and keeps the raw mask in
 * Enumeration. Unlike the equality-based wrappers, several flags can be true at once.
 */
using LiveForSpeed.InSim.Garnelin.Enums;

namespace LiveForSpeed.InSim.Garnelin {
  public struct ClickFlags {
    public readonly bool IsLeftClick; // EXT_CLICK.LEFT
    public readonly bool IsRightClick; // EXT_CLICK.RIGHT
    public readonly bool IsCtrlClick; // EXT_CLICK.CTRL
    public readonly bool IsShiftClick; // EXT_CLICK.SHIFT
    public readonly EXT_CLICK Enumeration;

    /// <summary>
    /// Each test masks one bit and checks for a nonzero result. For example, RIGHT combined with
    /// CTRL sets IsRightClick and IsCtrlClick and leaves the other two false.
    /// </summary>
    public ClickFlags(EXT_CLICK c) {
      // EXT_CLICK.LEFT
      if ((c & EXT_CLICK.LEFT) > 0)
        this.IsLeftClick = true;
      else
        this.IsLeftClick = false;

      // EXT_CLICK.RIGHT
      if ((c & EXT_CLICK.RIGHT) > 0)
        this.IsRightClick = true;
      else
        this.IsRightClick = false;

      // EXT_CLICK.CTRL
      if ((c & EXT_CLICK.CTRL) > 0)
        this.IsCtrlClick = true;
      else
        this.IsCtrlClick = false;

      // EXT_CLICK.SHIFT
      if ((c & EXT_CLICK.SHIFT) > 0)
        this.IsShiftClick = true;
      else
        this.IsShiftClick = false;

      this.Enumeration = c;
    }
  }
}
