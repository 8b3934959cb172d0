using System;
using System.Runtime.CompilerServices;

namespace LiveForSpeed.InSim.Garnelin {
  /// <summary>
  /// Static and shared by every caller; the static message event has one handler list for the whole
  /// process.
  /// </summary>
  public static class Helpers {
    // EventHandlers
    private static GarnelinStaticMessageHandler _onGarnelinStaticMessage;

    // Helpers
    public static Int32 GetRaceLaps(Int32 l) {
      // Values below 100 are plain lap counts, e.g. 57 gives 57 laps.
      if (l < 100)
        return l;

      // 100 to 190 count in tens above 100, e.g. 105 gives 150 and 190 gives 1000; 191 and above
      // mean a timed race, so no lap count.
      return (l >= 191 ? 0 : ((l - 100) * 10) + 100);
    }
    public static Int32 GetRaceHours(Int32 l) {
      // Above 190 the value counts hours, e.g. 193 gives 3; lap races give 0.
      return (l > 190 ? (l - 190) : 0);
    }

    // Event management
    public static event GarnelinStaticMessageHandler onGarnelinStaticMessage {
      // Synchronized accessors keep concurrent subscribe and unsubscribe from losing a handler.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _onGarnelinStaticMessage += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _onGarnelinStaticMessage -= value; }
    }
    /// <summary>
    /// Nothing happens when no handler is attached; each handler gets the same string. The handler
    /// list is read once, so a handler removed on another thread meanwhile can't make it null.
    /// </summary>
    public static void OnGarnelinStaticMessage(string e) { GarnelinStaticMessageHandler h = _onGarnelinStaticMessage; if (h != null) h(e); }
  }
}
