namespace LiveForSpeed.InSim.Garnelin
{
    /// <summary>
    /// Decodes a GAUGE_LIGHTS bitmask into one boolean per light.
    /// </summary>
    public struct GaugeLights
    {
        public readonly bool IsShiftLight;
        ///	<summary>
        ///	Is High Beam On.
        ///	</summary>
        public readonly bool IsFullbeam;
        ///	<summary>
        ///	Is Handbrake On.
        ///	</summary>
        public readonly bool IsHandbrake;
        ///	<summary>
        ///	Is PitspeedLimiter On.
        ///	</summary>
        public readonly bool IsPitspeedLimiter;
        ///	<summary>
        ///	Is Traction Loss.
        ///	</summary>
        public readonly bool IsTractionControl;
        ///	<summary>
        ///	Is Headlights Displayed.
        ///	</summary>
        public readonly bool IsHeadlights;
        ///	<summary>
        ///	Is Left Turn Light On.
        ///	</summary>
        public readonly bool IsSignalLeft;
        ///	<summary>
        ///	Is Right Turn Light on.
        ///	</summary>
        public readonly bool IsSignalRight;
        ///	<summary>
        ///	Is Blinking.
        ///	</summary>
        public readonly bool IsSignalAny;
        ///	<summary>
        ///	Is Oil Warning On.
        ///	</summary>
        public readonly bool IsOilWarning;
        ///	<summary>
        ///	Is Battery Warning On.
        ///	</summary>
        public readonly bool IsBatteryWarning;
        ///	<summary>
        ///	Is ABS Active.
        ///	</summary>
        public readonly bool IsActiveABS;
        ///	<summary>
        ///	Enumeration of this flag.
        ///	</summary>
        public readonly Enums.GAUGE_LIGHTS Enumeration;

        public GaugeLights( Enums.GAUGE_LIGHTS g )
        {
            // Each field is true when its bit is set in g. Bits with no field, such as OG_3, are
            // kept only in Enumeration.
            if ( ( g & Enums.GAUGE_LIGHTS.SHIFT_LIGHT ) != 0 )
                IsShiftLight = true;
            else
                IsShiftLight = false;
            if ( ( g & Enums.GAUGE_LIGHTS.FULLBEAM ) != 0 )
                IsFullbeam = true;
            else
                IsFullbeam = false;
            if ( ( g & Enums.GAUGE_LIGHTS.HANDBRAKE ) != 0 )
                IsHandbrake = true;
            else
                IsHandbrake = false;
            if ( ( g & Enums.GAUGE_LIGHTS.PITSPEED_LIMITER ) != 0 )
                IsPitspeedLimiter = true;
            else
                IsPitspeedLimiter = false;
            if ( ( g & Enums.GAUGE_LIGHTS.TRACTION_CONTROL ) != 0 )
                IsTractionControl = true;
            else
                IsTractionControl = false;
            if ( ( g & Enums.GAUGE_LIGHTS.HEADLIGHTS ) != 0 )
                IsHeadlights = true;
            else
                IsHeadlights = false;
            if ( ( g & Enums.GAUGE_LIGHTS.SIGNAL_LEFT ) != 0 )
                IsSignalLeft = true;
            else
                IsSignalLeft = false;
            if ( ( g & Enums.GAUGE_LIGHTS.SIGNAL_RIGHT ) != 0 )
                IsSignalRight = true;
            else
                IsSignalRight = false;
            if ( ( g & Enums.GAUGE_LIGHTS.SIGNAL_ANY ) != 0 )
                IsSignalAny = true;
            else
                IsSignalAny = false;
            if ( ( g & Enums.GAUGE_LIGHTS.OIL_WARNING ) != 0 )
                IsOilWarning = true;
            else
                IsOilWarning = false;
            if ( ( g & Enums.GAUGE_LIGHTS.BATTERY_WARNING ) != 0 )
                IsBatteryWarning = true;
            else
                IsBatteryWarning = false;
            if ( ( g & Enums.GAUGE_LIGHTS.ABS_ACTIVE ) != 0 )
                IsActiveABS = true;
            else
                IsActiveABS = false;

            // The raw mask is kept so callers can test bits that have no field.
            Enumeration = g;
        }
    }
}
