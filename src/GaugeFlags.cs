namespace LiveForSpeed.InSim.Garnelin
{
    /// <summary>
    /// Decodes a GAUGE_FLAGS bitmask. Only bits 8192, 16384 and 32768 are read.
    /// </summary>
    public struct GaugeFlags
    {
        ///	<summary>
        ///	Is Turbo Shown.
        ///	</summary>
        public readonly bool IsShownTurbo;
        ///	<summary>
        ///	Is KM Displayed instead of M.
        ///	</summary>
        public readonly bool IsDisplayKM;
        ///	<summary>
        ///	Is BAR Displayed instead of PSI.
        ///	</summary>
        public readonly bool IsDisplayBAR;
        ///	<summary>
        ///	Enumeration of this flag.
        ///	</summary>
        public readonly Enums.GAUGE_FLAGS Enumeration;

        ///	<summary>
        ///	Opens the GaugeFlags struct.
        ///	</summary>
        ///	<param name="g">GAUGE_FLAGS enumeration to get flags from.</param>
        public GaugeFlags( Enums.GAUGE_FLAGS g )
        {
            if ( ( g & Enums.GAUGE_FLAGS.SHOW_TURBO ) != 0 )
                IsShownTurbo = true;
            else
                IsShownTurbo = false;
            if ( ( g & Enums.GAUGE_FLAGS.DISPLAY_KM ) != 0 )
                IsDisplayKM = true;
            else
                IsDisplayKM = false;
            if ( ( g & Enums.GAUGE_FLAGS.DISPLAY_BAR ) != 0 )
                IsDisplayBAR = true;
            else
                IsDisplayBAR = false;

            // The raw value is kept so other flag bits can still be tested.
            Enumeration = g;
        }            
    }
}
