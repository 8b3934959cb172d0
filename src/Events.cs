/*
 * Declares the callback signatures, two per-car record structs and the numeric code enumerations
 * used across the InSim library. Most delegates take the raising Connection first and an Event
 * payload second; some take only the sender, ConnectionRenewHandler takes a TimeSpan, and
 * GarnelinStaticMessageHandler takes just a string. The Enums namespace holds two kinds of enum:
 * power-of-two flag sets, combined with | and tested with & as the GaugeFlags and GaugeLights
 * constructors do, and sequential codes compared with ==. Several enums reuse the same numbers, so
 * a value converts between them by cast.
 */
using System;

namespace LiveForSpeed.InSim.Garnelin
{
    /// <summary>
    /// GarnelinMessageHandler pairs a string with its Connection, while
    /// GarnelinStaticMessageHandler below drops the sender, so its subscribers cannot tell which
    /// connection, if any, a message relates to.
    /// </summary>
    public delegate void GarnelinMessageHandler( Connection sender, string e );
    public delegate void GarnelinStaticMessageHandler( string e );

    /// <summary>
    /// Delegates with only a sender carry no payload, and the call itself is the whole signal;
    /// ConnectionCloseHandler, MultiEndHandler, PingReplyHandler, RaceClearedHandler,
    /// RaceEndScreenHandler and VoteCancelledHandler follow the same shape.
    /// </summary>
    public delegate void AutoXClearedHandler( Connection sender );
    public delegate void AutoXInfoHandler( Connection sender, Event.AutoXInfo e );
    public delegate void AutoXObjectHandler( Connection sender, Event.AutoXObject e );

    public delegate void ButtonClickHandler( Connection sender, Event.ButtonClick e );
    public delegate void ButtonFunctionHandler( Connection sender, Event.ButtonFunction e );
    public delegate void ButtonTypeHandler( Connection sender, Event.ButtonType e );

    public delegate void CameraChangedHandler( Connection sender, Event.CameraChanged e );
    public delegate void CameraPositionHandler( Connection sender, Event.CameraPosition e );
    public delegate void CarRaceFlagHandler( Connection sender, Event.CarRaceFlag e );
    public delegate void CarResetHandler( Connection sender, Event.CarReset e );
    public delegate void CarTakeOverHandler( Connection sender, Event.CarTakeOver e );
    
    /// <summary>
    /// Its first four fields match NodeLaps in name, type and order, followed by car info, a
    /// Location vector and four float motion values. Being a struct, it is copied on assignment, so
    /// editing a copy leaves the source unchanged.
    /// </summary>
    public struct CompCars
    {
        public int Node;
        public int Lap;
        public byte PlayerID;
        public int Position;
        public CarInfo CarInfo;
        public Vector Location;
        public float Speed;
        public float Direction;
        public float Heading;
        public float AngularVelocity;
    }

    public delegate void ConnectionCloseHandler( Connection sender );
    public delegate void ConnectionLeaveHandler( Connection sender, Event.ConnectionLeave e );
    /// <summary>
    /// Takes the same Event.ServerVersion payload type as ServerVersionHandler, so one method with
    /// that signature can be subscribed to either.
    /// </summary>
    public delegate void ConnectionOpenHandler( Connection sender, Event.ServerVersion e );
    public delegate void ConnectionRenewHandler( Connection sender, TimeSpan t );

    namespace Enums
    {
        /// <summary>
        /// Values 0, 16 and 32 equal BTN_STYLE's background bits, so a cast value can be ORed into
        /// a style: (int)DARK | (int)BTN_TEXT_COL.OK = 36.
        /// </summary>
        public enum BTN_BACK_COL
        {
            TRANSPARENT = 0,
            LIGHT = 16,
            DARK = 32
        }
        /// <summary>
        /// Sequential codes, not bits: SHOW_BUTTONS (3) shares bits with CLEAR_BUTTONS (1) and
        /// HIDDEN_BUTTONS (2), so only == matches correctly.
        /// </summary>
        public enum BTN_FUNC
        {
            DELETE_BUTTON = 0,
            CLEAR_BUTTONS,
            HIDDEN_BUTTONS,
            SHOW_BUTTONS
        }
        /// <summary>
        /// The low three bits hold a text colour from 0 to 7, the same numbers as BTN_TEXT_COL, and
        /// the higher members are independent bits. For example, TEXT_OK (4) | CAN_CLICK (8) |
        /// BACK_DARK (32) | ALIGN_LEFT (64) = 108. Read the colour with value &amp; 7, because
        /// testing a colour member with &amp; misfires: TEXT_CANCEL (5) &amp; TEXT_OK (4) is
        /// non-zero.
        /// </summary>
        public enum BTN_STYLE
        {
            TEXT_LIGHT_GREY = 0,
            TEXT_TITLE,
            TEXT_UNSELECTED,
            TEXT_SELECTED,
            TEXT_OK,
            TEXT_CANCEL,
            TEXT_TEXT,
            TEXT_UNAVAILABLE,
            CAN_CLICK = 8,
            BACK_LIGHT = 16,
            BACK_DARK = 32,
            ALIGN_LEFT = 64,
            ALIGN_RIGHT = 128
        }
        /// <summary>
        /// CENTER is 0, meaning neither alignment bit is set, so (style &amp; LEFT) cannot detect
        /// it; compare (style &amp; 192) with 0 instead.
        /// </summary>
        public enum BTN_TEXT_ALI
        {
            CENTER = 0,
            LEFT = 64,
            RIGHT = 128
        }
        public enum BTN_TEXT_COL
        {
            LIGHT_GREY = 0,
            TITLE,
            UNSELECTED,
            SELECTED,
            OK,
            CANCEL,
            TEXT,
            UNAVAILABLE
        }
        /// <summary>
        /// These bits have the same values as the matching GAME_GET members, so they survive a cast
        /// from GAME_GET; NONE means no bit set.
        /// </summary>
        public enum CAM_STATE
        {
            NONE = 0,
            SHIFTU_NORMAL = 8,
            SHIFTU_HIGH = 16,
            SHIFTU_FOLLOW = 32,
            VIEW_OVERRIDE = 8192
        }
        /// <summary>
        /// Members after FOLLOW_CAR count up from 0, so DRIVER_VIEW is 3. OTHER_CAR and NO_CHANGE
        /// are both 255, so they compare equal, and ToString on 255 may return either name.
        /// </summary>
        public enum CAM_VIEW
        {
            FOLLOW_CAR = 0,
            HELICOPTER,
            TV_CAMERA,
            DRIVER_VIEW,
            CUSTOM_VIEW,
            OTHER_CAR = 255,
            NO_CHANGE = 255
        }
        public enum CAR_SETUP
        {
            SYMMETRIC_WHEELS = 1,
            TC_ENABLED = 2,
            ABS_ENABLED = 4
        }
        /// <summary>
        /// BLUE and YELLOW have the same values as RACE_FLAG's members, so those two bits cast
        /// across unchanged.
        /// </summary>
        public enum CAR_STATE
        {
            BLUE = 1,
            YELLOW = 2,
            LAG = 32,
            FIRST = 64,
            LAST = 128
        }
        public enum EXT_CLICK
        {
            NONE = 0,
            LEFT = 1,
            RIGHT = 2,
            CTRL = 4,
            SHIFT = 8
        }
        public enum EXT_MODIF
        {
            NONE = 0,
            SHIFT = 1,
            CTRL = 2
        }
        public enum GAME_GET
        {
            GAME = 1,
            REPLAY = 2,
            PAUSED = 4,
            SHIFTU_NORMAL = 8,
            SHIFTU_HIGH = 16,
            SHIFTU_FOLLOW = 32,
            SHIFTU_NO_BUTTONS = 64,
            SHOW_2D_DISPLAY = 128,
            FRONT_END_SCREEN = 256,
            MULTIPLAYER_MODE = 512,
            MP_SPEEDUP = 1024,
            WINDOWED_MODE = 2048,
            SOUND_MUTE = 4096,
            VIEW_OVERRIDE = 8192,
            BUTTONS_VISIBLE = 16384
        }
        /// <summary>
        /// A subset of GAME_GET's bits with identical values, so a GAME_SET value cast to GAME_GET
        /// tests correctly against the matching members.
        /// </summary>
        public enum GAME_SET
        {
            SHIFTU_FOLLOW = 32,
            SHIFTU_NO_BUTTONS = 64,
            SHOW_2D_DISPLAY = 128,
            MP_SPEEDUP = 1024,
            SOUND_MUTE = 4096
        }
        /// <summary>
        /// These three bits lie above every GAUGE_LIGHTS bit. The GaugeFlags constructor tests each
        /// one with &amp; to set its bools, and it keeps the whole value in Enumeration.
        /// </summary>
        public enum GAUGE_FLAGS
        {
            SHOW_TURBO = 8192,
            DISPLAY_KM = 16384,
            DISPLAY_BAR = 32768
        }
        /// <summary>
        /// The GaugeLights constructor turns each bit from SHIFT_LIGHT to ABS_ACTIVE into its own
        /// bool, so a bit added here reaches that struct only through Enumeration unless a field
        /// and a test are added there.
        /// </summary>
        public enum GAUGE_LIGHTS
        {
            SHIFT_LIGHT = 1,
            FULLBEAM = 2,
            HANDBRAKE = 4,
            PITSPEED_LIMITER = 8,
            TRACTION_CONTROL = 16,
            HEADLIGHTS = 32,
            SIGNAL_LEFT = 64,
            SIGNAL_RIGHT = 128,
            SIGNAL_ANY = 256,
            OIL_WARNING = 512,
            BATTERY_WARNING = 1024,
            ABS_ACTIVE = 2048,
            OG_3 = 4096
        }
        /// <summary>
        /// Powers of two with gaps, combined with |: for example, CAN_VOTE | CAN_SELECT |
        /// CAN_RESET_CAR = 131.
        /// </summary>
        public enum HOST_FLAGS
        {
            CAN_VOTE = 1,
            CAN_SELECT = 2,
            CAN_JOIN_RACE = 32,
            MUST_DO_PITSTOP = 64,
            CAN_RESET_CAR = 128,
            MUST_USE_COCKPIT = 256,
            CAN_CRUISE = 512
        }
        public enum HOST_INIT
        {
            IS_LOCAL_GUEST = 4,
            KEEP_COLOURS = 8,
            SEND_NODELAP = 16,
            SEND_MULTICAR = 32
        }
        public enum HOST_TYPE
        {
            GUEST = 0,
            HOST
        }
        /// <summary>
        /// Counts up by one from ISI = 1, so each value is fixed by its position: VER is 2, TINY 3,
        /// SMALL 4 and BTT 47. Inserting or reordering a member renumbers every member after it.
        /// </summary>
        public enum ISP
        {
            NONE = 0,
            ISI = 1,
            VER,
            TINY,
            SMALL,
            STA,
            SCH,
            SFP,
            SCC,
            CPP,
            ISM,
            MSO,
            III,
            MST,
            MTC,
            MOD,
            VTN,
            RST,
            NCN,
            CNL,
            CPR,
            NPL,
            PLP,
            PLL,
            LAP,
            SPX,
            PIT,
            PSF,
            PLA,
            CCH,
            PEN,
            TOC,
            FLG,
            PFL,
            FIN,
            RES,
            REO,
            NLP,
            MCI,
            MSX,
            MSL,
            CRS,
            BFN,
            AXI,
            AXO,
            BTN,
            BTC,
            BTT
        }
        public enum MES_TYPE
        {
            SYSTEM = 0,
            USER = 1,
            PREFIX = 2,
            O_TYPE = 3
        }
        public enum MSG_SOUND
        {
            SILENT = 0,
            MESSAGE = 1,
            SYSTEM = 2,
            INVALID = 3,
            ERROR = 4
        }
        /// <summary>
        /// Each seat has a female bit and a male bit, so the front seat is tested with (value &amp;
        /// 3) != 0, since FRONT_FEMALE | FRONT_MALE = 3.
        /// </summary>
        public enum PAS_SEAT
        {
            FRONT_FEMALE = 1,
            FRONT_MALE = 2,
            REAR_LEFT_FEMALE = 4,
            REAR_LEFT_MALE = 8,
            REAR_MIDDLE_FEMALE = 16,
            REAR_MIDDLE_MALE = 32,
            REAR_RIGHT_FEMALE = 64,
            REAR_RIGHT_MALE = 128
        }
        /// <summary>
        /// PEN_REASON, PEN_TYPE and PIT_REASON are plain codes, not bits. For example,
        /// PEN_TYPE.STOP_AND_GO (3) equals DRIVE_THROUGH | DRIVE_THROUGH_VALID, so only ==
        /// identifies a code.
        /// </summary>
        public enum PEN_REASON
        {
            NONE = 0,
            ADMIN = 1,
            WRONG_WAY = 2,
            FALSE_START = 3,
            SPEEDING = 4,
            STOP_SHORT = 5,
            STOP_LATE = 6
        }
        public enum PEN_TYPE
        {
            NONE = 0,
            DRIVE_THROUGH = 1,
            DRIVE_THROUGH_VALID = 2,
            STOP_AND_GO = 3,
            STOP_AND_GO_VALID = 4,
            SECONDS_30 = 5,
            SECONDS_45 = 6
        }
        public enum PIT_REASON
        {
            EXIT = 0,
            ENTER = 1,
            NOTHING = 2,
            DRIVE_THROUGH = 3,
            STOP_AND_GO = 4
        }
        /// <summary>
        /// Bit flags run from STOP (2) up to REFUEL (131072, bit 17). A combination kept in a
        /// 16-bit field would lose SETUP and REFUEL.
        /// </summary>
        public enum PIT_WORK
        {
            NOTHING = 0,
            STOP = 2,
            DAMAGE_FRONT = 4,
            WHEELS_FRONT = 8,
            DAMAGE_FRONT_LEFT = 16,
            WHEELS_FRONT_LEFT = 32,
            DAMAGE_FRONT_RIGHT = 64,
            WHEELS_FRONT_RIGHT = 128,
            DAMAGE_REAR = 256,
            WHEELS_REAR = 512,
            DAMAGE_REAR_LEFT = 1024,
            WHEELS_REAR_LEFT = 2048,
            DAMAGE_REAR_RIGHT = 4096,
            WHEELS_REAR_RIGHT = 8192,
            BODY_MINOR = 16384,
            BODY_MAJOR = 32768,
            SETUP = 65536,
            REFUEL = 131072
        }
        public enum PLY_FLAGS
        {
            SWAP_SIDE = 1,
            AUTO_GEARS = 8,
            SHIFTER = 16,
            HELP_BRAKE = 64,
            AXIS_CLUTCH = 128,
            IN_PITS = 256,
            AUTO_CLUTCH = 512,
            MOUSE = 1024,
            KB_UNSTABILISED = 2048,
            KB_STABILISED = 4096,
            CUSTOM_VIEW = 8192
        }
        public enum PLY_LEAVE
        {
            DISCONNECTED = 0,
            TIMED_OUT = 1,
            LOST_CONNECTION = 2,
            KICKED = 3,
            BANNED = 4,
            SECURITY = 5
        }
        public enum PLY_TYPE
        {
            FEMALE = 1,
            AI = 2,
            REMOTE = 4
        }
        public enum RACE_FLAG
        {
            BLUE = 1,
            YELLOW = 2
        }
        public enum RACE_TYPE
        {
            NO_RACE = 0,
            RACE = 1,
            QUALIFYING = 2
        }
        public enum RES_CONF
        {
            MENTIONED = 1,
            CONFIRMED = 2,
            PENALTY_DT = 4,
            PENALTY_SG = 8,
            PENALTY_30 = 16,
            PENALTY_45 = 32,
            DID_NOT_PIT = 64
        }
        /// <summary>
        /// Counts up from NONE = 0, so NLI is 7, and like ISP it renumbers if members are inserted
        /// or reordered.
        /// </summary>
        public enum SMALL
        {
            NONE = 0,
            SSP,
            SSG,
            VTA,
            TMS,
            STP,
            RTP,
            NLI
        }
        public enum STA_WEATHER
        {
            TYPE1 = 0,
            TYPE2,
            TYPE3
        }
        public enum STA_WIND
        {
            NONE = 0,
            WEAK,
            STRONG
        }
        /// <summary>
        /// Counts up from NONE = 0, so PING is 3, REPLY 4 and AXC 21. Names such as VER and ISM
        /// repeat ISP names with other numbers: TINY.VER is 1 but ISP.VER is 2.
        /// </summary>
        public enum TINY
        {
            NONE = 0,
            VER,
            CLOSE,
            PING,
            REPLY,
            VTC,
            SCP,
            SST,
            GTH,
            MPE,
            ISM,
            REN,
            CLR,
            NCN,
            NPL,
            RES,
            NLP,
            MCI,
            REO,
            RST,
            AXI,
            AXC
        }
        /// <summary>
        /// R1 to KNOBBLY run from 0 to 7. NO_CHANGE and NONE are both 255 and are indistinguishable
        /// once stored.
        /// </summary>
        public enum TYRE_TYPE
        {
            R1 = 0,
            R2,
            R3,
            R4,
            SUPER,
            NORMAL,
            HYBRID,
            KNOBBLY,
            NO_CHANGE = 255,
            NONE = 255
        }
        public enum VOTE_TYPE
        {
            CANCEL = 0,
            END_RACE,
            RESTART,
            QUALIFY
        }
    }

    public delegate void InSimInfoHandler( Connection sender, Event.InSimInfo e );

    public delegate void MessageHandler( Connection sender, Event.Message e );
    public delegate void MultiCarHandler( Connection sender, Event.MultiCar e );
    public delegate void MultiEndHandler( Connection sender );
    public delegate void MultiInfoHandler( Connection sender, Event.MultiInfo e );

    public delegate void NewConnectionHandler( Connection sender, Event.NewConnection e );
    public delegate void NewPlayerHandler( Connection sender, Event.NewPlayer e );
    public delegate void NodeLapHandler( Connection sender, Event.NodeLap e );
    /// <summary>
    /// Holds the same first four fields as CompCars, in the same order, without the car and motion
    /// data.
    /// </summary>
    public struct NodeLaps
    {
        public int Node;
        public int Lap;
        public byte PlayerID;
        public int Position;
    }

    public delegate void OutGaugeDataHandler( Connection sender, Event.OutGaugeData e );
    public delegate void OutSimDataHandler( Connection sender, Event.OutSimData e );
    public delegate void PingReplyHandler( Connection sender );
    public delegate void PitFinishHandler( Connection sender, Event.PitFinish e );
    public delegate void PitLaneHandler( Connection sender, Event.PitLane e );
    public delegate void PitStartHandler( Connection sender, Event.PitStart e );
    public delegate void PlayerChangedHandler( Connection sender, Event.PlayerChanged e );
    public delegate void PlayerFinishHandler( Connection sender, Event.PlayerFinish e );
    public delegate void PlayerLapHandler( Connection sender, Event.PlayerLap e );
    public delegate void PlayerLeaveHandler( Connection sender, Event.PlayerLeave e );
    public delegate void PlayerPenaltyHandler( Connection sender, Event.PlayerPenalty e );
    public delegate void PlayerPitsHandler( Connection sender, Event.PlayerPits e );
    public delegate void PlayerRenameHandler( Connection sender, Event.PlayerRename e );
    public delegate void PlayerSplitHandler( Connection sender, Event.PlayerSplit e );
    public delegate void RaceClearedHandler( Connection sender );
    public delegate void RaceEndScreenHandler( Connection sender );
    public delegate void RaceReorderHandler( Connection sender, Event.RaceReorder e );
    public delegate void RaceResultsHandler( Connection sender, Event.RaceResults e );
    public delegate void RaceStartHandler( Connection sender, Event.RaceStart e );
    public delegate void RaceTimeHandler( Connection sender, Event.RaceTime e );
    public delegate void ServerStateHandler( Connection sender, Event.ServerState e );
    public delegate void ServerVersionHandler( Connection sender, Event.ServerVersion e );
    public delegate void VoteActionHandler( Connection sender, Event.VoteAction e );
    public delegate void VoteCancelledHandler( Connection sender );
    public delegate void VoteNotifyHandler( Connection sender, Event.VoteNofify e );
}
