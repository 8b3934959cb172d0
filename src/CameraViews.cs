/*
 * Wraps a CAM_VIEW value in a read-only struct with six booleans, one for each named view, and
 * keeps the raw value in Enumeration. Each boolean is set by an independent exact-equality test.
 */
using LiveForSpeed.InSim.Garnelin.Enums;

namespace LiveForSpeed.InSim.Garnelin {
  public struct CameraViews {
    public readonly bool IsFollowingCar; // "VIEW_FOLLOW_CAR"
    public readonly bool IsFromHelicopter; // "VIEW_HELICOPTER"
    public readonly bool IsTVCamera; // "VIEW_TV_CAMERA"
    public readonly bool IsDriverView; // "VIEW_DRIVER_VIEW"
    public readonly bool IsCustomView; // "VIEW_CUSTOM_VIEW"
    public readonly bool IsViewingOtherCar; // "VIEW_OTHER_CAR"
    public readonly CAM_VIEW Enumeration;

    /// <summary>
    /// For example, CAM_VIEW.TV_CAMERA sets IsTVCamera and leaves the other five false. A value
    /// that matches none of the six members leaves every flag false, and only Enumeration still
    /// shows it.
    /// </summary>
    public CameraViews(CAM_VIEW v) {
      // CAM_VIEW.FOLLOW_CAR
      if (v == CAM_VIEW.FOLLOW_CAR)
        this.IsFollowingCar = true;
      else
        this.IsFollowingCar = false;

      // CAM_VIEW.HELICOPTER
      if (v == CAM_VIEW.HELICOPTER)
        this.IsFromHelicopter = true;
      else
        this.IsFromHelicopter = false;


      // CAM_VIEW.TV_CAMERA
      if (v == CAM_VIEW.TV_CAMERA)
        this.IsTVCamera = true;
      else
        this.IsTVCamera = false;

      // CAM_VIEW.DRIVER_VIEW
      if (v == CAM_VIEW.DRIVER_VIEW)
        this.IsDriverView = true;
      else
        this.IsDriverView = false;

      // CAM_VIEW.CUSTOM_VIEW
      if (v == CAM_VIEW.CUSTOM_VIEW)
        this.IsCustomView = true;
      else
        this.IsCustomView = false;

      // CAM_VIEW.OTHER_CAR
      if (v == CAM_VIEW.OTHER_CAR)
        this.IsViewingOtherCar = true;
      else
        this.IsViewingOtherCar = false;

      this.Enumeration = v;
    }
  }
}
