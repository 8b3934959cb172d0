/*
 * Wraps a BTN_FUNC value in a read-only struct that holds two booleans and keeps the raw value in
 * Enumeration.
 */
using LiveForSpeed.InSim.Garnelin.Enums;

namespace LiveForSpeed.InSim.Garnelin {
  public struct ButtonFunctions {
    public readonly bool IsHiding; // BTN_FUNC.HIDDEN_BUTTONS
    public readonly bool IsShowing; // BTN_FUNC.SHOW_BUTTONS
    public readonly BTN_FUNC Enumeration;

    public ButtonFunctions(BTN_FUNC b) {
      if (b == BTN_FUNC.HIDDEN_BUTTONS)
        this.IsHiding = true;
      else
        this.IsHiding = false;

      // Each flag is set by exact equality, so any other value leaves both IsHiding and IsShowing
      // false.
      if (b == BTN_FUNC.SHOW_BUTTONS)
        this.IsShowing = true;
      else
        this.IsShowing = false;

      this.Enumeration = b;
    }
  }
}
