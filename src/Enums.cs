/*
 * Turns raw values from Enums into small readonly structs, each exposing individual cases as bools
 * set once in its constructor and keeping the value passed in as Enumeration. Flag-style enums are
 * decoded by masking one bit with & and testing for non-zero, so several bools can be true
 * together. Single-value enums are decoded with ==, so a value matching none of the tested
 * constants leaves every bool false. Because all fields are readonly, a decoded value never
 * changes; a new raw value needs a new struct. A struct made with default rather than its
 * constructor has every bool false.
 */
namespace LiveForSpeed.InSim.Garnelin
{
    /// <summary>
    /// Unlike the other structs, it only stores four tyre types and decodes nothing; it has no
    /// Enumeration field.
    /// </summary>
    public struct CarTyres {
        public readonly Enums.TYRE_TYPE FrontLeft;
        public readonly Enums.TYRE_TYPE FrontRight;
        public readonly Enums.TYRE_TYPE RearLeft;
        public readonly Enums.TYRE_TYPE RearRight;

        /// <summary>
        /// The parameters map straight onto the fields in order front-left, front-right, rear-left,
        /// rear-right, with no checking.
        /// </summary>
        public CarTyres(Enums.TYRE_TYPE fl, Enums.TYRE_TYPE fr, Enums.TYRE_TYPE rl, Enums.TYRE_TYPE rr) {
            FrontLeft = fl;
            FrontRight = fr;
            RearLeft = rl;
            RearRight = rr;
        }
    }

    /// <summary>
    /// Three independent bit tests over PLY_TYPE, so any combination of female, AI and remote can
    /// be reported at once.
    /// </summary>
    public struct PlayerTypes {
        public readonly bool IsDriverFemale;
        public readonly bool IsDriverAI;
        public readonly bool IsDriverRemote;
        public readonly Enums.PLY_TYPE Enumeration;

        public  PlayerTypes(Enums.PLY_TYPE t) {
            if ((t & Enums.PLY_TYPE.FEMALE) != 0) 
                this.IsDriverFemale = true;
            else
                this.IsDriverFemale = false;

            if ((t & Enums.PLY_TYPE.AI) != 0)
                this.IsDriverAI = true;
            else
                this.IsDriverAI = false;

            if ((t & Enums.PLY_TYPE.REMOTE) != 0)
                this.IsDriverRemote = true;
            else
                this.IsDriverRemote = false;

            // Keeps the raw value so that bits without a bool of their own are still reachable.
            this.Enumeration = t;
        }
    }

    /// <summary>
    /// Eleven independent bit tests over PLY_FLAGS, covering seat side, driving aids, input device,
    /// pit state and view.
    /// </summary>
    public struct PlayerFlags {
        public readonly bool IsDriverOnLeft;
        public readonly bool IsSetupAutoGears;
        public readonly bool IsSetupHelpBrake;
        public readonly bool IsSetupAutoClutch;
        public readonly bool IsSetupAxisClutch;
        public readonly bool IsUsingShifter; 
        public readonly bool IsUsingMouse;
        public readonly bool IsUsingUnstabilizedKB;
        public readonly bool IsUsingStabilizedKB;
        public readonly bool IsInPits;
        public readonly bool IsInCustomView;
        public readonly Enums.PLY_FLAGS Enumeration;
          

        public PlayerFlags(Enums.PLY_FLAGS f) {
            // IsDriverOnLeft is read from the SWAP_SIDE bit.
            if ((f & Enums.PLY_FLAGS.SWAP_SIDE) != 0)
                this.IsDriverOnLeft = true;
            else
                this.IsDriverOnLeft = false;

            if ((f & Enums.PLY_FLAGS.AUTO_GEARS) != 0)
                this.IsSetupAutoGears = true;
            else
                this.IsSetupAutoGears = false;

            if ((f & Enums.PLY_FLAGS.HELP_BRAKE) != 0)
                this.IsSetupHelpBrake = true;
            else
                this.IsSetupHelpBrake = false;

            if ((f & Enums.PLY_FLAGS.AUTO_CLUTCH) != 0)
                this.IsSetupAutoClutch = true;
            else
                this.IsSetupAutoClutch = false;

            if ((f & Enums.PLY_FLAGS.AXIS_CLUTCH) != 0)
                this.IsSetupAxisClutch = true;
            else
                this.IsSetupAxisClutch = false;

            if ((f & Enums.PLY_FLAGS.SHIFTER) != 0)
                this.IsUsingShifter = true;
            else
                this.IsUsingShifter = false;

            // The mouse and both keyboard bools come from separate bits, so when none of those
            // bits is set all three are false; the shifter test above is likewise independent.
            if ((f & Enums.PLY_FLAGS.MOUSE) != 0)
                this.IsUsingMouse = true;
            else
                this.IsUsingMouse = false;

            if ((f & Enums.PLY_FLAGS.KB_UNSTABILISED) != 0)
                this.IsUsingUnstabilizedKB = true;
            else
                this.IsUsingUnstabilizedKB = false;

            if ((f & Enums.PLY_FLAGS.KB_STABILISED) != 0)
                this.IsUsingStabilizedKB = true;
            else
                this.IsUsingStabilizedKB = false;

            // IN_PITS and CUSTOM_VIEW are status bits stored alongside the setup bits, so one
            // PLY_FLAGS value carries both kinds.
            if ((f & Enums.PLY_FLAGS.IN_PITS) != 0)
                this.IsInPits = true;
            else
                this.IsInPits = false;

            if ((f & Enums.PLY_FLAGS.CUSTOM_VIEW) != 0)
                this.IsInCustomView = true;
            else
                this.IsInCustomView = false;

            this.Enumeration = f;
        }
    }

    /// <summary>
    /// Decoded with == against whole PEN_TYPE values, not with bit masks.
    /// </summary>
    public struct PlayerPenalties {
        public readonly bool IsNone;
        public readonly bool IsDriveThrought;
        public readonly bool IsStopAndGo;
        public readonly bool Is30Seconds;
        public readonly bool Is45Seconds;
        public readonly Enums.PEN_TYPE Enumeration;


        public PlayerPenalties(Enums.PEN_TYPE p) {
            // IsNone is true only when the value equals NONE exactly.
            if (p == Enums.PEN_TYPE.NONE) 
                this.IsNone = true;
            else
                this.IsNone = false;

            // Both the plain and _VALID drive-through values set IsDriveThrought, so only
            // Enumeration tells them apart; the stop-and-go test below merges its two values the
            // same way.
            if (p == Enums.PEN_TYPE.DRIVE_THROUGH || p == Enums.PEN_TYPE.DRIVE_THROUGH_VALID)
                this.IsDriveThrought = true;
            else
                this.IsDriveThrought = false;

            if (p == Enums.PEN_TYPE.STOP_AND_GO || p == Enums.PEN_TYPE.STOP_AND_GO_VALID)
                this.IsStopAndGo = true;
            else
                this.IsStopAndGo = false;

            // The 30- and 45-second penalties each match a single constant, with no _VALID variant
            // tested.
            if (p == Enums.PEN_TYPE.SECONDS_30)
                this.Is30Seconds = true;
            else
                this.Is30Seconds = false;

            if (p == Enums.PEN_TYPE.SECONDS_45)
                this.Is45Seconds = true;
            else
                this.Is45Seconds = false;

            this.Enumeration = p;
        }
    }

    /// <summary>
    /// Each of the seven bools is an == comparison with one PEN_REASON constant, so a reason with
    /// no matching bool leaves all seven false and can be read only from Enumeration.
    /// </summary>
    public struct PenaltyReasons {
        public readonly bool IsNone;
        public readonly bool IsGivenByAdmin;
        public readonly bool IsForWrongWayDriving;
        public readonly bool IsForFalseStart;
        public readonly bool IsForSpeedingInPits;
        public readonly bool IsForPitstopTooShort;
        public readonly bool IsForPitstopTooLate;
        public readonly Enums.PEN_REASON Enumeration;


        public PenaltyReasons(Enums.PEN_REASON r) {
            if (r == Enums.PEN_REASON.NONE)
                this.IsNone = true;
            else
                this.IsNone = false;

            if (r == Enums.PEN_REASON.ADMIN)
                this.IsGivenByAdmin = true;
            else
                this.IsGivenByAdmin = false;

            if (r == Enums.PEN_REASON.WRONG_WAY)
                this.IsForWrongWayDriving = true;
            else
                this.IsForWrongWayDriving = false;

            if (r == Enums.PEN_REASON.FALSE_START)
                this.IsForFalseStart = true;
            else
                this.IsForFalseStart = false;

            // IsForSpeedingInPits comes from SPEEDING, and the two pit-stop bools below come from
            // STOP_SHORT and STOP_LATE.
            if (r == Enums.PEN_REASON.SPEEDING)
                this.IsForSpeedingInPits = true;
            else
                this.IsForSpeedingInPits = false;

            if (r == Enums.PEN_REASON.STOP_SHORT)
                this.IsForPitstopTooShort = true;
            else
                this.IsForPitstopTooShort = false;

            if (r == Enums.PEN_REASON.STOP_LATE)
                this.IsForPitstopTooLate = true;
            else
                this.IsForPitstopTooLate = false;

            this.Enumeration = r;
        }
    }

    /// <summary>
    /// Each seat bool is true when either the female or the male bit for that seat is set, so the
    /// passenger's gender survives only in Enumeration.
    /// </summary>
    public struct CarPassengers {
        public readonly bool IsInFront;
        public readonly bool IsInRearLeft;
        public readonly bool IsInRearMiddle;
        public readonly bool IsInRearRight;
        public readonly Enums.PAS_SEAT Enumeration;


        public CarPassengers(Enums.PAS_SEAT p) {
            // Example: a value with only REAR_MIDDLE_MALE set gives IsInRearMiddle true and
            // IsInFront, IsInRearLeft and IsInRearRight false.
            if( (p & (Enums.PAS_SEAT.FRONT_FEMALE | Enums.PAS_SEAT.FRONT_MALE)) != 0)
                this.IsInFront = true;
            else
                this.IsInFront = false;

            if ((p & (Enums.PAS_SEAT.REAR_LEFT_FEMALE | Enums.PAS_SEAT.REAR_LEFT_MALE)) != 0)
                this.IsInRearLeft = true;
            else
                this.IsInRearLeft = false;

            if ((p & (Enums.PAS_SEAT.REAR_MIDDLE_FEMALE | Enums.PAS_SEAT.REAR_MIDDLE_MALE)) != 0)
                this.IsInRearMiddle = true;
            else
                this.IsInRearMiddle = false;

            if ((p & (Enums.PAS_SEAT.REAR_RIGHT_FEMALE | Enums.PAS_SEAT.REAR_RIGHT_MALE)) != 0)
                this.IsInRearRight = true;
            else
                this.IsInRearRight = false;

            this.Enumeration = p;
        }
    }

    /// <summary>
    /// Three independent bit tests over CAR_SETUP; any other bits are kept only in Enumeration.
    /// </summary>
    public struct CarFlags {
        public readonly bool IsSetupSymmetricWheels;
        public readonly bool IsSetupEnabledTC;
        public readonly bool IsSetupEnabledABS;
        public readonly Enums.CAR_SETUP Enumeration;

        public CarFlags(Enums.CAR_SETUP c) {
            if ((c & Enums.CAR_SETUP.SYMMETRIC_WHEELS) != 0)
                this.IsSetupSymmetricWheels = true;
            else
                this.IsSetupSymmetricWheels = false;

            if ((c & Enums.CAR_SETUP.TC_ENABLED) != 0)
                this.IsSetupEnabledTC = true;
            else
                this.IsSetupEnabledTC = false;

            if ((c & Enums.CAR_SETUP.ABS_ENABLED) != 0)
                this.IsSetupEnabledABS = true;
            else
                this.IsSetupEnabledABS = false;

            this.Enumeration = c;
        }
    }

    /// <summary>
    /// NoWork is true only when the whole value equals NOTHING. The other bools test single bits, so
    /// several kinds of work can be true together.
    /// </summary>
    public struct PitWork {
        public readonly bool NoWork;
        public readonly bool PitStop;
        public readonly bool FrontDamage;
        public readonly bool RearDamage;
        public readonly bool FrontWheels;
        public readonly bool RearWheels;
        public readonly bool BodyMinor;
        public readonly bool BodyMajor;
        public readonly bool SetupChange;
        public readonly bool CarRefuel;
        public readonly Enums.PIT_WORK Enumeration;


        /// <summary>
        /// Example: a value with only the STOP and REFUEL bits set gives PitStop and CarRefuel true
        /// and every other bit-test bool false.
        /// </summary>
        public PitWork(Enums.PIT_WORK w) {
            if (w == Enums.PIT_WORK.NOTHING)
                this.NoWork = true;
            else
                this.NoWork = false;

            if ((w & Enums.PIT_WORK.STOP) != 0)
                this.PitStop = true;
            else
                this.PitStop = false;

            // Front and rear damage and wheel bits are tested in interleaved order; since each
            // test reads only w, the order has no effect on the result.
            if ((w & Enums.PIT_WORK.DAMAGE_FRONT) != 0)
                this.FrontDamage = true;
            else
                this.FrontDamage = false;

            if ((w & Enums.PIT_WORK.WHEELS_FRONT) != 0)
                this.FrontWheels = true;
            else
                this.FrontWheels = false;

            if ((w & Enums.PIT_WORK.DAMAGE_REAR) != 0)
                this.RearDamage = true;
            else
                this.RearDamage = false;

            if ((w & Enums.PIT_WORK.WHEELS_REAR) != 0)
                this.RearWheels = true;
            else
                this.RearWheels = false;

            if ((w & Enums.PIT_WORK.BODY_MINOR) != 0)
                this.BodyMinor = true;
            else
                this.BodyMinor = false;

            if ((w & Enums.PIT_WORK.BODY_MAJOR) != 0)
                this.BodyMajor = true;
            else
                this.BodyMajor = false;

            if ((w & Enums.PIT_WORK.SETUP) != 0)
                this.SetupChange = true;
            else
                this.SetupChange = false;

            if ((w & Enums.PIT_WORK.REFUEL) != 0)
                this.CarRefuel = true;
            else
                this.CarRefuel = false;

            this.Enumeration = w;
        }
    }

    /// <summary>
    /// Seven independent bit tests over HOST_FLAGS: five permission bools and two requirement
    /// bools.
    /// </summary>
    public struct HostFlags {
        public readonly bool CanVote;
        public readonly bool CanSelectTracks;
        public readonly bool CanResetCar;
        public readonly bool CanJoinRace;
        public readonly bool CanCruise;
        public readonly bool MustDoPitstop;
        public readonly bool MustUseCockpitView;
        public readonly Enums.HOST_FLAGS Enumeration;


        public HostFlags(Enums.HOST_FLAGS h) {
            if ((h & Enums.HOST_FLAGS.CAN_VOTE) != 0)
                this.CanVote = true;
            else
                this.CanVote = false;

            // CanSelectTracks is read from the CAN_SELECT bit.
            if ((h & Enums.HOST_FLAGS.CAN_SELECT) != 0)
                this.CanSelectTracks = true;
            else
                this.CanSelectTracks = false;

            if ((h & Enums.HOST_FLAGS.CAN_RESET_CAR) != 0)
                this.CanResetCar = true;
            else
                this.CanResetCar = false;

            if ((h & Enums.HOST_FLAGS.CAN_JOIN_RACE) != 0)
                this.CanJoinRace = true;
            else
                this.CanJoinRace = false;

            if ((h & Enums.HOST_FLAGS.CAN_CRUISE) != 0)
                this.CanCruise = true;
            else
                this.CanCruise = false;

            if ((h & Enums.HOST_FLAGS.MUST_DO_PITSTOP) != 0)
                this.MustDoPitstop = true;
            else
                this.MustDoPitstop = false;

            if ((h & Enums.HOST_FLAGS.MUST_USE_COCKPIT) != 0)
                this.MustUseCockpitView = true;
            else
                this.MustUseCockpitView = false;

            this.Enumeration = h;
        }
    }

    /// <summary>
    /// Decoded with ==, so exactly one of the four bools matches only if the value equals one of
    /// these constants.
    /// </summary>
    public struct MessageTypes {
        public readonly bool IsSystem;
        public readonly bool IsUser;
        public readonly bool IsPrefix;
        public readonly bool IsOType;
        public readonly Enums.MES_TYPE Enumeration;


        public MessageTypes(Enums.MES_TYPE m) {
            if (m == Enums.MES_TYPE.SYSTEM)
                this.IsSystem = true;
            else
                this.IsSystem = false;

            if (m == Enums.MES_TYPE.USER)
                this.IsUser = true;
            else
                this.IsUser = false;

            if (m == Enums.MES_TYPE.PREFIX)
                this.IsPrefix = true;
            else
                this.IsPrefix = false;

            // IsOType comes from the O_TYPE constant.
            if (m == Enums.MES_TYPE.O_TYPE)
                this.IsOType = true;
            else
                this.IsOType = false;

            this.Enumeration = m;
        }
    }

    /// <summary>
    /// Four == comparisons over VOTE_TYPE; a value equal to none of them leaves all four false.
    /// </summary>
    public struct VotesRaised {
        public readonly bool IsCancelled;
        public readonly bool IsEndRace;
        public readonly bool IsRestart;
        public readonly bool IsQualify;
        public readonly Enums.VOTE_TYPE Enumeration;
        

        /// <summary>
        /// IsCancelled maps from VOTE_TYPE.CANCEL.
        /// </summary>
        public VotesRaised(Enums.VOTE_TYPE v) {
            if(v == Enums.VOTE_TYPE.CANCEL)
                this.IsCancelled = true;
            else
                this.IsCancelled = false;

            if(v == Enums.VOTE_TYPE.END_RACE)
                this.IsEndRace = true;
            else
                this.IsEndRace = false;

            if(v == Enums.VOTE_TYPE.RESTART)
                this.IsRestart = true;
            else
                this.IsRestart = false;

            if(v == Enums.VOTE_TYPE.QUALIFY)
                this.IsQualify = true;
            else
                this.IsQualify = false;

            this.Enumeration = v;
        }
    }

    /// <summary>
    /// IsHost and IsGuest come from separate == tests, so a HOST_TYPE equal to neither constant
    /// leaves both false.
    /// </summary>
    public struct HostTypes {
        public readonly bool IsHost;
        public readonly bool IsGuest;
        public readonly Enums.HOST_TYPE Enumeration;
        

        public HostTypes(Enums.HOST_TYPE h) {
            if (h == Enums.HOST_TYPE.HOST)
                this.IsHost = true;
            else
                this.IsHost = false;

            if (h == Enums.HOST_TYPE.GUEST)
                this.IsGuest = true;
            else
                this.IsGuest = false;

            this.Enumeration = h;
        }
    }

    /// <summary>
    /// Fifteen independent bit tests over GAME_GET. Four of them share names with CameraStates but
    /// are read from GAME_GET rather than CAM_STATE.
    /// </summary>
    public struct GameStates {
        public readonly bool IsInGame;
        public readonly bool IsInReplay;
        public readonly bool IsInPause;
        public readonly bool IsShiftUNormal;
        public readonly bool IsShiftUHigh;
        public readonly bool IsShiftUFollow;
        public readonly bool IsShiftUNoOpt;

        /// <summary>
        /// The bools from here on cover display, session and interface state rather than the game
        /// and shift-U state above.
        /// </summary>
        public readonly bool IsMode2D;
        public readonly bool IsInFrontEnd;
        public readonly bool IsModeMulti;
        public readonly bool IsModeSpeedup;
        public readonly bool IsModeWindowed;
        public readonly bool IsWithoutSound;
        public readonly bool IsViewOverride;
        public readonly bool IsShowingButtons;

        public readonly Enums.GAME_GET Enumeration;      

        public GameStates(Enums.GAME_GET g) {
            if ((g & Enums.GAME_GET.GAME) != 0)
                this.IsInGame = true;
            else
                this.IsInGame = false;

            if ((g & Enums.GAME_GET.REPLAY) != 0)
                this.IsInReplay = true;
            else
                this.IsInReplay = false;

            if ((g & Enums.GAME_GET.PAUSED) != 0)
                this.IsInPause = true;
            else
                this.IsInPause = false;

            if ((g & Enums.GAME_GET.SHIFTU_NORMAL) != 0)
                this.IsShiftUNormal = true;
            else
                this.IsShiftUNormal = false;

            if ((g & Enums.GAME_GET.SHIFTU_HIGH) != 0)
                this.IsShiftUHigh = true;
            else
                this.IsShiftUHigh = false;

            if ((g & Enums.GAME_GET.SHIFTU_FOLLOW) != 0)
                this.IsShiftUFollow = true;
            else
                this.IsShiftUFollow = false;

            // IsShiftUNoOpt comes from the SHIFTU_NO_BUTTONS bit.
            if ((g & Enums.GAME_GET.SHIFTU_NO_BUTTONS) != 0)
                this.IsShiftUNoOpt = true;
            else
                this.IsShiftUNoOpt = false;

            if ((g & Enums.GAME_GET.SHOW_2D_DISPLAY) != 0)
                this.IsMode2D = true;
            else
                this.IsMode2D = false;

            if ((g & Enums.GAME_GET.FRONT_END_SCREEN) != 0)
                this.IsInFrontEnd = true;
            else
                this.IsInFrontEnd = false;

            if ((g & Enums.GAME_GET.MULTIPLAYER_MODE) != 0)
                this.IsModeMulti = true;
            else
                this.IsModeMulti = false;

            if ((g & Enums.GAME_GET.MP_SPEEDUP) != 0)
                this.IsModeSpeedup = true;
            else
                this.IsModeSpeedup = false;

            if ((g & Enums.GAME_GET.WINDOWED_MODE) != 0)
                this.IsModeWindowed = true;
            else
                this.IsModeWindowed = false;

            if ((g & Enums.GAME_GET.SOUND_MUTE) != 0)
                this.IsWithoutSound = true;
            else
                this.IsWithoutSound = false;

            // IsViewOverride and IsShowingButtons are the last two bit tests, after the sound-mute
            // test.
            if ((g & Enums.GAME_GET.VIEW_OVERRIDE) != 0)
                this.IsViewOverride = true;
            else
                this.IsViewOverride = false;

            if ((g & Enums.GAME_GET.BUTTONS_VISIBLE) != 0)
                this.IsShowingButtons = true;
            else
                this.IsShowingButtons = false;

            this.Enumeration = g;
        }
    }

    /// <summary>
    /// Four bit tests over CAM_STATE for the shift-U modes and view override; any other bits are
    /// kept only in Enumeration.
    /// </summary>
    public struct CameraStates {
        public readonly bool IsShiftUNormal;
        public readonly bool IsShiftUHigh;
        public readonly bool IsShiftUFollow;
        public readonly bool IsViewOverride;
        public readonly Enums.CAM_STATE Enumeration;

        public CameraStates(Enums.CAM_STATE c) {
            if ((c & Enums.CAM_STATE.SHIFTU_NORMAL) != 0)
                this.IsShiftUNormal = true;
            else
                this.IsShiftUNormal = false;

            if ((c & Enums.CAM_STATE.SHIFTU_HIGH) != 0)
                this.IsShiftUHigh = true;
            else
                this.IsShiftUHigh = false;

            if ((c & Enums.CAM_STATE.SHIFTU_FOLLOW) != 0)
                this.IsShiftUFollow = true;
            else
                this.IsShiftUFollow = false;
                
            // Tested independently of the shift-U bits, so an override can be reported together
            // with any of the three shift-U bools.
            if ((c & Enums.CAM_STATE.VIEW_OVERRIDE) != 0)
                this.IsViewOverride = true;
            else
                this.IsViewOverride = false;

            this.Enumeration = c;
        }
    }
}
