/*
 * Wraps a RACE_TYPE value in three read-only booleans, the raw value and a short label. The label
 * chain reads the booleans, so they must be assigned before it runs.
 */
using LiveForSpeed.InSim.Garnelin.Enums;

namespace LiveForSpeed.InSim.Garnelin {
  public struct RaceTypes {
    public readonly bool IsNoRace; // "NO_RACE"
    public readonly bool IsRace; // "RACE"
    public readonly bool IsQualification; // "QUALIFICATION"
    public readonly RACE_TYPE Enumeration;
    /// <summary>
    /// Holds one of "No Race", "Race", "Quali" or "Unknown", so it is never null once constructed.
    /// </summary>
    public readonly string Description;

    public RaceTypes(RACE_TYPE t) {
      // RACE_TYPE.NO_RACE
      if (t == RACE_TYPE.NO_RACE)
        this.IsNoRace = true;
      else
        this.IsNoRace = false;

      // RACE_TYPE.RACE
      if (t == RACE_TYPE.RACE)
        this.IsRace = true;
      else
        this.IsRace = false;

      // RACE_TYPE.QUALIFYING
      if (t == RACE_TYPE.QUALIFYING)
        this.IsQualification = true;
      else
        this.IsQualification = false;

      // Keeps the raw value, including values outside the three named members.
      this.Enumeration = t;

      // process the description
      if (this.IsNoRace)
        this.Description = "No Race";
      else if (this.IsRace)
        this.Description = "Race";
      else if (this.IsQualification)
        this.Description = "Quali";
      else
        this.Description = "Unknown";
    }
  }
}
