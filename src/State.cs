/*
 * Wraps wind and weather enumerations in read-only structs with booleans, the raw value and a
 * readable Description. WindStates labels the wind from its value alone. WeatherStates also takes
 * a track string whose first two characters choose the set of labels, so the same weather value
 * reads differently on different tracks.
 */
using LiveForSpeed.InSim.Garnelin.Enums;

namespace LiveForSpeed.InSim.Garnelin {
  /// <summary>
  /// The default STA_WIND value is NONE, so an unset wind reads as "No Wind".
  /// </summary>
  public struct WindStates {
    public readonly bool IsNone; // STA_WIND.NONE=0, (no wind)
    public readonly bool IsWeak; // STA_WIND.WEAK (weak wind)
    public readonly bool IsStrong; // STA_WIND.STRONG (strong wind)
    public readonly STA_WIND Enumeration;
    /// <summary>
    /// Set to one of four fixed labels, so it is never null after construction.
    /// </summary>
    public readonly string Description;

    /// <summary>
    /// The booleans are set before the Description chain, which reads them. A value outside the
    /// three members yields "Unknown Wind".
    /// </summary>
    public WindStates(STA_WIND w) {
      if (w == STA_WIND.NONE)
        this.IsNone = true;
      else
        this.IsNone = false;

      if (w == STA_WIND.WEAK)
        this.IsWeak = true;
      else
        this.IsWeak = false;

      if (w == STA_WIND.STRONG)
        this.IsStrong = true;
      else
        this.IsStrong = false;

      this.Enumeration = w;

      if (this.IsNone)
        this.Description = "No Wind";
      else if (this.IsWeak)
        this.Description = "Weak Wind";
      else if (this.IsStrong)
        this.Description = "Strong Wind";
      else
        this.Description = "Unknown Wind";
    }
  }

  /// <summary>
  /// The booleans depend on the weather value alone, while Description depends on both the value
  /// and the track prefix.
  /// </summary>
  public struct WeatherStates {
    public readonly bool IsType1; // STA_WEATHER.TYPE1=0,
    public readonly bool IsType2; // STA_WEATHER.TYPE2
    public readonly bool IsType3; // STA_WEATHER.TYPE3
    public readonly STA_WEATHER Enumeration;
    public readonly string Description;

    /// <summary>
    /// t must be non-null and at least two characters long, or Substring throws. The prefix match
    /// is case-sensitive, so a lowercase prefix falls to the default case.
    /// </summary>
    public WeatherStates(STA_WEATHER w, string t) {
      if (w == STA_WEATHER.TYPE1)
        this.IsType1 = true;
      else
        this.IsType1 = false;

      if (w == STA_WEATHER.TYPE2)
        this.IsType2 = true;
      else
        this.IsType2 = false;

      if (w == STA_WEATHER.TYPE3)
        this.IsType3 = true;
      else
        this.IsType3 = false;

      this.Enumeration = w;

      // the weather description depends on the track
      switch (t.Substring(0, 2)) {
        // For example, a track starting with "BL" and TYPE2 gives "Cloudy Afternoon", while the
        // same TYPE2 on "SO" gives "Overcast Day".
        case "BL":
          if (this.IsType1)
            this.Description = "Clear Day";
          else if (this.IsType2)
            this.Description = "Cloudy Afternoon";
          else if (this.IsType3)
            this.Description = "Cloudy Sunset";
          else
            this.Description = "Unknown Weather";
          break;
        case "SO":
          if (this.IsType1)
            this.Description = "Clear Afternoon";
          else if (this.IsType2)
            this.Description = "Overcast Day";
          else if (this.IsType3)
            this.Description = "Cloudy Sunset";
          else
            this.Description = "Unknown Weather";
          break;
        case "FE":
          if (this.IsType1)
            this.Description = "Clear Afternoon";
          else if (this.IsType2)
            this.Description = "Cloudy Sunset";
          else if (this.IsType3)
            this.Description = "Overcast Dusk";
          else
            this.Description = "Unknown Weather";
          break;
        case "AU":
          if (this.IsType1)
            this.Description = "Overcast Afternoon";
          else if (this.IsType2)
            this.Description = "Clear Morning";
          else if (this.IsType3)
            this.Description = "Cloudy Sunset";
          else
            this.Description = "Unknown Weather";
          break;
        case "KY":
          if (this.IsType1)
            this.Description = "Clear Day";
          else if (this.IsType2)
            this.Description = "Cloudy Afternoon";
          else if (this.IsType3)
            this.Description = "Cloudy Morning";
          else
            this.Description = "Unknown Weather";
          break;
        case "WE":
          if (this.IsType1)
            this.Description = "Clear Day";
          else if (this.IsType2)
            this.Description = "Cloudy Afternoon";
          else if (this.IsType3)
            this.Description = "Cloudy Sunset";
          else
            this.Description = "Unknown Weather";
          break;
        // This prefix labels only two weather types, so TYPE3 here reads "Unknown Weather".
        case "AS":
          if (this.IsType1)
            this.Description = "Clear Day";
          else if (this.IsType2)
            this.Description = "Cloudy Afternoon";
          else
            this.Description = "Unknown Weather";
          break;

        // Any unlisted prefix gives "Unknown Weather" whatever w is, though the booleans and
        // Enumeration are still set.
        default:
          this.Description = "Unknown Weather";
          break;
      }
    }
  }
}
