using System;
namespace LiveForSpeed.InSim.Garnelin
{

	public partial class Event
	{
		/// <summary>
		/// Race start packet; laps and hours are both unpacked from the one RaceLaps byte.
		/// </summary>
		public struct RaceStart
		{ // RST - Race STart
			public readonly byte Response;        //
			public readonly int RaceLaps;         /// 0 if qualifying
			public readonly int RaceHours;        /// 0 if does not apply
			public readonly int QualificationMinutes;    /// 0 if race only
			public readonly int NumPlayers;       /// Number of players (in a race)
			public readonly string TrackName;     /// short name for track (e.g. FE1R)
			public readonly WeatherStates Weather;/// weather
			public readonly WindStates Wind;      /// wind
			public readonly HostFlags HostFlag;  /// bit flags for this race
			public readonly int NumNodes;         /// total number of AI nodes in the path
			/// <summary>
			/// Node indices stay as raw values; 0 stands for an unknown position, so check before
			/// using them as array indexes.
			/// </summary>
			public readonly int FinishNode;       /// node index for finish line / 0 if unknown
			public readonly int Split1Node;       /// node index for split 1 / 0 if unknown
			public readonly int Split2Node;       /// node index for split 2 / 0 if unknown
			public readonly int Split3Node;       /// node index for split 3 / 0 if unknown

			public RaceStart(byte[] packet)
			{
				Decoder.IS_RST data = new Decoder.IS_RST(packet);

				Response = data.ReqI;
				RaceLaps = Helpers.GetRaceLaps(data.RaceLaps);
				RaceHours = Helpers.GetRaceHours(data.RaceLaps);
				QualificationMinutes = data.QualMins;
				NumPlayers = data.NumPlys;
				TrackName = Strings.GetString(data.Track);
				// TrackName is decoded first because the weather wrapper takes it as input.
				Weather = new WeatherStates((Enums.STA_WEATHER)data.Weather, TrackName);
				Wind = new WindStates((Enums.STA_WIND)data.Wind);
				HostFlag = new HostFlags((Enums.HOST_FLAGS)data.Flags);
				NumNodes = data.NumNodes;
				FinishNode = data.Finish;
				Split1Node = data.Split1;
				Split2Node = data.Split2;
				Split3Node = data.Split3;
			}
		}
		/// <summary>
		/// New player packet; PlayerID is newly assigned here and is the key later packets use for
		/// this car.
		/// </summary>
		public struct NewPlayer
		{ // NPL - New PLayer / Team joining Race
			public readonly byte Response;                //
			public readonly byte PlayerID;                /// player's newly assigned unique id
			public readonly byte ConnectionID;            /// connection's unique id (0 = host)
			public readonly PlayerTypes PlayerType;       /// bit flags for player type
			public readonly PlayerFlags PlayerFlag;       /// player flags
			public readonly string NickNameRaw;           /// unicode / latin1  (used only for racing)
			public readonly string NickName;              /// filtered string
			public readonly string NumberplateRaw;        /// unicode / latin1
			public readonly string Numberplate;           /// filtered string
			public readonly string CarName;               /// cockpit name of new vehicle
			public readonly string SkinName;              /// skin name of new vehicle
			public readonly CarTyres CarTyre;             /// tyres for WHEEL_LF, WHEEL_RF, WHEEL_LR, WHEEL_RR
			public readonly int HandicapMass;             /// added mass (kg)
			public readonly int HandicapIntake;           /// intake restriction (%)
			public readonly int DriverModel;              /// driver model
			public readonly CarPassengers CarPassenger;   /// bit-flags for passengers
			public readonly CarFlags CarFlag;             /// bit-flags for specified setup options
			public readonly int NumPlayers;               /// player count in race

			public NewPlayer(byte[] packet)
			{
				Decoder.IS_NPL data = new Decoder.IS_NPL(packet);

				Response = data.ReqI;
				PlayerID = data.PLID;
				ConnectionID = data.UCID;
				PlayerType = new PlayerTypes((Enums.PLY_TYPE)data.PType);
				PlayerFlag = new PlayerFlags((Enums.PLY_FLAGS)data.Flags);
				NickNameRaw = Strings.GetRawString(data.PName);
				NickName = Strings.GetString(data.PName);
				NumberplateRaw = Strings.GetRawString(data.Plate);
				Numberplate = Strings.GetString(data.Plate);
				CarName = Strings.GetString(data.CName);
				SkinName = Strings.GetString(data.SName);
				// Tyres are passed front-left, front-right, rear-left, rear-right; keep that order
				// in line with the CarTyres constructor.
				CarTyre = new CarTyres((Enums.TYRE_TYPE)data.TyreFL, (Enums.TYRE_TYPE)data.TyreFR, (Enums.TYRE_TYPE)data.TyreRL, (Enums.TYRE_TYPE)data.TyreRR);
				HandicapMass = data.H_Mass;
				HandicapIntake = data.H_TRes;
				DriverModel = data.Model;
				CarPassenger = new CarPassengers((Enums.PAS_SEAT)data.Pass);
				CarFlag = new CarFlags((Enums.CAR_SETUP)data.SetF);
				NumPlayers = data.NumP;
			}
		}
		public struct PlayerChanged
		{ // PFL - PlayerFLags
			public readonly byte PlayerID;                /// player's unique id
			public readonly PlayerFlags PlayerFlag;       /// player flags

			public PlayerChanged(byte[] packet)
			{
				Decoder.IS_PFL data = new Decoder.IS_PFL(packet);

				PlayerID = data.PLID;
				PlayerFlag = new PlayerFlags((Enums.PLY_FLAGS)data.Flags);
			}
		}
		public struct PlayerPits
		{ // PLP - PLayer Pit / Spectate Request
			public readonly byte PlayerID;                /// player's unique id

			public PlayerPits(byte[] packet)
			{
				Decoder.IS_PLP data = new Decoder.IS_PLP(packet);

				PlayerID = data.PLID;
			}
		}
		public struct PlayerLeave
		{ // PLL - PLayer Leave race
			public readonly byte PlayerID;                /// player's unique id

			public PlayerLeave(byte[] packet)
			{
				Decoder.IS_PLL data = new Decoder.IS_PLL(packet);

				PlayerID = data.PLID;
			}
		}
		public struct PlayerRename
		{ // CPR - Change Player Rename
			public readonly byte ConnectionID;            /// connection's unique id (0 = host)
			public readonly string NickNameRaw;           /// new nickname - zero or more chars
			public readonly string NickName;              /// filtered text
			public readonly string NumberplateRaw;        /// new plate - maybe zero length
			public readonly string Numberplate;           /// filtered text

			public PlayerRename(byte[] packet)
			{
				Decoder.IS_CPR data = new Decoder.IS_CPR(packet);

				ConnectionID = data.UCID;
				NickNameRaw = Strings.GetRawString(data.PName);
				NickName = Strings.GetString(data.PName);
				NumberplateRaw = Strings.GetRawString(data.Plate);
				Numberplate = Strings.GetString(data.Plate);
			}
		}
		/// <summary>
		/// Lap packet; unlike most structs here its fields are mutable, so consumers can adjust
		/// them after decoding.
		/// </summary>
		public struct PlayerLap
		{ // LAP - LAP time
			public byte PlayerID;                   /// player's unique id
			public TimeSpan LapTime;                /// lap time (ms)
			public TimeSpan ElapsedTime;            /// total time (ms)
			public int LapsDone;                    /// laps completed
			public PlayerFlags PlayerFlag;          /// player flags
			public PlayerPenalties PlayerPenalty;   /// current penalty or leaver penalty
			public int NumPitstops;                 /// number of pit stops

			public PlayerLap(byte[] packet)
			{
				Decoder.IS_LAP data = new Decoder.IS_LAP(packet);

				PlayerID = data.PLID;
				// Lap and elapsed times are already milliseconds, unlike the hundredths used by
				// the race timing packet.
				LapTime = TimeSpan.FromMilliseconds(data.LTime);
				ElapsedTime = TimeSpan.FromMilliseconds(data.ETime);
				LapsDone = data.LapsDone;
				PlayerFlag = new PlayerFlags((Enums.PLY_FLAGS)data.Flags);
				PlayerPenalty = new PlayerPenalties((Enums.PEN_TYPE)data.Penalty);
				NumPitstops = data.NumStops;
			}
		}
		/// <summary>
		/// Split packet; SplitNumber is copied unchecked from the raw byte.
		/// </summary>
		public struct PlayerSplit
		{ // SPX - SPlit timing eXtended
			public byte PlayerID;                   /// player's unique id
			public TimeSpan SplitTime;              /// split time (ms)
			public TimeSpan ElapsedTime;            /// total time (ms)
			public int SplitNumber;                 /// split number 1, 2 or 3
			public PlayerPenalties PlayerPenalty;   /// current penalty or leaver penalty
			public int NumPitstops;                 /// number of pit stops

			public PlayerSplit(byte[] packet)
			{
				Decoder.IS_SPX data = new Decoder.IS_SPX(packet);

				PlayerID = data.PLID;
				SplitTime = TimeSpan.FromMilliseconds(data.STime);
				ElapsedTime = TimeSpan.FromMilliseconds(data.ETime);
				SplitNumber = data.Split;
				PlayerPenalty = new PlayerPenalties((Enums.PEN_TYPE)data.Penalty);
				NumPitstops = data.NumStops;
			}
		}
		/// <summary>
		/// Pit entry; tyres follow the same four-wheel order as the new player packet.
		/// </summary>
		public struct PitStart
		{ // PIT - PIT stop
			public readonly byte PlayerID;                //
			public readonly int LapsDone;                 /// laps completed
			public readonly PlayerFlags PlayerFlag;       /// player flags
			public readonly PlayerPenalties PlayerPenalty;/// current penalty (given or cleared)
			public readonly int PitstopNumber;            /// pit stop number (1 = first stop)
			public readonly CarTyres CarTyre;             /// tyres
			public readonly PitWork PitWork;              /// pit work done

			public PitStart(byte[] packet)
			{
				Decoder.IS_PIT data = new Decoder.IS_PIT(packet);

				PlayerID = data.PLID;
				LapsDone = data.LapsDone;
				PlayerFlag = new PlayerFlags((Enums.PLY_FLAGS)data.Flags);
				PlayerPenalty = new PlayerPenalties((Enums.PEN_TYPE)data.Penalty);
				PitstopNumber = data.NumStop;
				CarTyre = new CarTyres((Enums.TYRE_TYPE)data.TyreFL, (Enums.TYRE_TYPE)data.TyreFR, (Enums.TYRE_TYPE)data.TyreRL, (Enums.TYRE_TYPE)data.TyreRR);
				PitWork = new PitWork((Enums.PIT_WORK)data.Work);
			}
		}
		public struct PitFinish
		{ // PSF - PIt Stop Finished
			public readonly byte PlayerID;            /// player's unique id
			public readonly TimeSpan PitstopTime;     /// pit stop time (ms)

			public PitFinish(byte[] packet)
			{
				Decoder.IS_PSF data = new Decoder.IS_PSF(packet);

				PlayerID = data.PLID;
				PitstopTime = TimeSpan.FromMilliseconds(data.STime);
			}
		}
		public struct PitLane
		{ // PLA - PitLAne
			public readonly byte PlayerID;                /// player's unique id
			public readonly PitlaneReasons PitlaneReason; /// leave type reason

			public PitLane(byte[] packet)
			{
				Decoder.IS_PLA data = new Decoder.IS_PLA(packet);

				PlayerID = data.PLID;
				PitlaneReason = new PitlaneReasons((Enums.PIT_REASON)data.Fact);
			}
		}
		public struct CameraChanged
		{ // CCH - Camera CHange
			public readonly byte PlayerID;    /// player's unique id
			public readonly CameraViews CameraView;/// camera view

			public CameraChanged(byte[] packet)
			{
				Decoder.IS_CCH data = new Decoder.IS_CCH(packet);

				PlayerID = data.PLID;
				CameraView = new CameraViews((Enums.CAM_VIEW)data.Camera);
			}
		}
		/// <summary>
		/// Result record; ResultNumber is zero-based, so the last of TotalResults records has
		/// number TotalResults - 1.
		/// </summary>
		public struct RaceResults
		{ // RES - RESult confirmation
			public readonly byte Response;                //
			public byte PlayerID;                   /// player's unique id
			public readonly string UserNameRaw;           /// username or blank for AI drivers
			public readonly string UserName;              /// Filtered text
			public readonly string NickNameRaw;           /// nickname
			public readonly string NickName;              /// Filtered text
			public readonly string NumberplateRaw;        /// number plate
			public readonly string Numberplate;           /// Filtered text
			public readonly string CarName;               /// car name
			public TimeSpan TotalRaceTime;          /// race time (ms - includes all penalties)
			public readonly TimeSpan BestLapTime;           /// best lap (ms)
			public readonly int NumPitstops;                /// number of pit stops
			public ResultsConfirmed ResultConfirmed;/// confirmed flags
			public int LapsDone;                    /// laps completed
			public readonly PlayerFlags PlayerFlag;         /// player flags
			public int ResultNumber;                /// position of the full results packet in the qualy/race result (index starts at 0)
			public readonly int TotalResults;               /// amount of total expected results, should be the same throughout all results packets
			public readonly int PenaltySeconds;             /// Total seconds of penalty ADDED by the host

			public RaceResults(byte[] packet)
			{
				Decoder.IS_RES data = new Decoder.IS_RES(packet);

				Response = data.ReqI;
				PlayerID = data.PLID;
				UserNameRaw = Strings.GetRawString(data.UName);
				UserName = Strings.GetString(data.UName);
				NickNameRaw = Strings.GetRawString(data.PName);
				NickName = Strings.GetString(data.PName);
				NumberplateRaw = Strings.GetRawString(data.Plate);
				Numberplate = Strings.GetString(data.Plate);
				CarName = Strings.GetString(data.CName);
				// Total time already includes penalties, so PenaltySeconds must not be added
				// again.
				TotalRaceTime = TimeSpan.FromMilliseconds(data.TTime);
				BestLapTime = TimeSpan.FromMilliseconds(data.BTime);
				NumPitstops = data.NumStops;
				ResultConfirmed = new ResultsConfirmed((Enums.RES_CONF)data.Confirm);
				LapsDone = data.LapsDone;
				PlayerFlag = new PlayerFlags((Enums.PLY_FLAGS)data.Flags);
				ResultNumber = data.ResultNum;
				TotalResults = data.NumRes;
				PenaltySeconds = data.PSeconds;
			}
		}
		/// <summary>
		/// Finish packet; holds the same timing and flag fields as a result record but without
		/// names or result position.
		/// </summary>
		public struct PlayerFinish
		{ // FIN - race FINish packet
			public byte PlayerID;                   /// player's unique id
			public TimeSpan TotalRaceTime;          /// race time (ms - includes all penalties)
			public readonly TimeSpan BestLapTime;           /// best lap (ms)
			public readonly int NumPitstops;                /// number of pit stops
			public ResultsConfirmed ResultConfirmed;/// confirmed flags
			public int LapsDone;                    /// laps completed
			public readonly PlayerFlags PlayerFlag;         /// player flags

			public PlayerFinish(byte[] packet)
			{
				Decoder.IS_FIN data = new Decoder.IS_FIN(packet);

				PlayerID = data.PLID;
				TotalRaceTime = TimeSpan.FromMilliseconds(data.TTime);
				BestLapTime = TimeSpan.FromMilliseconds(data.BTime);
				NumPitstops = data.NumStops;
				ResultConfirmed = new ResultsConfirmed((Enums.RES_CONF)data.Confirm);
				LapsDone = data.LapsDone;
				PlayerFlag = new PlayerFlags((Enums.PLY_FLAGS)data.Flags);
			}
		}
		/// <summary>
		/// Reorder packet; the array is always 32 long whatever NumPlayers is, and only the first
		/// NumPlayers entries are meaningful.
		/// </summary>
		public struct RaceReorder
		{ // REO - REOrder (before TN_GRID)
			public readonly byte Response;                //
			public readonly int NumPlayers;               /// number of players in race
			public readonly byte[] PlayerIDs;             /// all PLIDs

			public RaceReorder(byte[] packet)
			{
				Decoder.IS_REO data = new Decoder.IS_REO(packet);

				Response = data.ReqI;
				NumPlayers = data.NumP;
				PlayerIDs = new byte[32];
				// CopyTo throws if the decoded PLIDs array is longer than 32.
				data.PLIDs.CopyTo(PlayerIDs, 0);
			}
		}
		public struct PlayerPenalty
		{ // PEN - PENalty given or cleared
			public readonly byte PlayerID;                //
			public readonly PlayerPenalties OldPenalty;   /// old penalty value (if penalty given)
			public readonly PlayerPenalties NewPenalty;   /// new penalty value
			public readonly PenaltyReasons PenaltyReason; /// penalty reason

			public PlayerPenalty(byte[] packet)
			{
				Decoder.IS_PEN data = new Decoder.IS_PEN(packet);

				PlayerID = data.PLID;
				OldPenalty = new PlayerPenalties((Enums.PEN_TYPE)data.OldPen);
				NewPenalty = new PlayerPenalties((Enums.PEN_TYPE)data.NewPen);
				PenaltyReason = new PenaltyReasons((Enums.PEN_REASON)data.Reason);
			}
		}
		/// <summary>
		/// Per-car flag packet; anything other than 1 in OffOn reads as lowered.
		/// </summary>
		public struct CarRaceFlag
		{ // FLG - FLaG car
			public readonly byte PlayerID;        //
			public readonly bool FlagRaised;              /// 0 = off / 1 = on
			public readonly RaceFlags RaceFlag;   /// flag type
			/// <summary>
			/// 255 means the flag concerns all cars behind rather than one player.
			/// </summary>
			public readonly byte ObstructedPlayerID;      /// specific car behind or 255 = all

			public CarRaceFlag(byte[] packet)
			{
				Decoder.IS_FLG data = new Decoder.IS_FLG(packet);

				PlayerID = data.PLID;
				FlagRaised = data.OffOn == 1;
				RaceFlag = new RaceFlags((Enums.RACE_FLAG)data.Flag);
				ObstructedPlayerID = data.CarBehind;
			}
		}
	}

}
