using System;
namespace LiveForSpeed.InSim.Garnelin
{

	public partial class Event
	{
		/// <summary>
		/// Version reply; the strings go through the filtered decoder only, so no raw variant is
		/// kept.
		/// </summary>
		public struct ServerVersion
		{ // VER - VERsion
			public readonly byte Response;                //
			public readonly string HostVersion;           // LFS version, i.e. "0.3G"
			public readonly string ProductType;           // for example "DEMO" or "S1"
			public readonly int InSimVersion;             // InSim Version

			public ServerVersion(byte[] packet)
			{
				Decoder.IS_VER data = new Decoder.IS_VER(packet);

				Response = data.ReqI;
				HostVersion = Strings.GetString(data.Version);
				ProductType = Strings.GetString(data.Product);
				InSimVersion = data.InSimVer;
			}
		}
		/// <summary>
		/// Snapshot of server state; flag bytes are cast straight to their enums and wrapped, so
		/// unknown bits pass through untouched.
		/// </summary>
		public struct ServerState
		{ // STA - STAte
			public readonly byte Response;                        //
			public readonly float ReplaySpeed;                    /// replay speed
			public readonly GameStates GameState;                 /// game state flags
			public readonly CameraViews CameraView;               /// in game camera
			public readonly byte ViewedPLID;                      /// Unique player ID of viewed car
			public readonly int NumPlayers;                       /// Number of players in race
			public readonly int NumConnections;                   /// Number of connections including host
			public readonly int NumFinished;                      /// Number finished or qualified
			public readonly RaceTypes RaceType;                   /// race in progress type
			public readonly int QualificationMinutes;             /// 0 if no qualifying
			public readonly int RaceLaps;                         /// 0 if qualifying
			public readonly int RaceHours;                        /// 0 if race is shorter than 48 hours
			public readonly string TrackName;                     /// short name for current track
			public readonly WeatherStates Weather;                /// weather
			public readonly WindStates Wind;                      /// wind

			public ServerState(byte[] packet)
			{
				Decoder.IS_STA data = new Decoder.IS_STA(packet);

				Response = data.ReqI;
				ReplaySpeed = data.ReplaySpeed;
				GameState = new GameStates((Enums.GAME_GET)data.Flags);
				CameraView = new CameraViews((Enums.CAM_VIEW)data.InGameCam);
				ViewedPLID = data.ViewPLID;
				NumPlayers = data.NumP;
				NumConnections = data.NumConns;
				NumFinished = data.NumFinished;
				RaceType = new RaceTypes((Enums.RACE_TYPE)data.RaceInProg);
				QualificationMinutes = data.QualMins;
				// Laps and hours both come from the same packed RaceLaps byte; the helpers split
				// it, so keep these two calls reading the same source.
				RaceLaps = Helpers.GetRaceLaps(data.RaceLaps);
				RaceHours = Helpers.GetRaceHours(data.RaceLaps);
				TrackName = Strings.GetString(data.Track);
				// Weather wrapping takes the decoded track name, so TrackName must be set before
				// this line.
				Weather = new WeatherStates((Enums.STA_WEATHER)data.Weather, TrackName);
				Wind = new WindStates((Enums.STA_WIND)data.Wind);
			}
		}
		/// <summary>
		/// Camera position packet; angles arrive as 16-bit units where 32768 equals 180 degrees.
		/// </summary>
		public struct CameraPosition
		{ // CPP - Cam Pos Pack
			public readonly byte Response;                //
			public readonly Vector Position;              /// camera position vector X, Y, Z
			public readonly float Heading;                /// heading in degrees
			public readonly float Pitch;                  /// pitch in degrees
			public readonly float Roll;                   /// roll in degrees
			public readonly byte ViewedPlayerID;          /// unique id of viewed player (0 = none)
			public readonly CameraViews CameraView;       /// in game camera
			public readonly float FieldOfVision;          /// field of view
			public readonly TimeSpan MoveTime;            /// time to move into position
			public readonly CameraStates CameraState;     /// camera state flags

			public CameraPosition(byte[] packet)
			{
				Decoder.IS_CPP data = new Decoder.IS_CPP(packet);

				Response = data.ReqI;
				Position = new Vector(data.VecX, data.VecY, data.VecZ);
				// Example: a raw 16384 gives 16384 * 180 / 32768 = 90 degrees.
				Heading = data.H * 180f / 32768f;
				Pitch = data.P * 180f / 32768f;
				Roll = data.R * 180f / 32768f;
				ViewedPlayerID = data.ViewPLID;
				CameraView = new CameraViews((Enums.CAM_VIEW)data.InGameCam);
				FieldOfVision = data.FOV;
				// Time is taken as whole milliseconds, so 500 becomes half a second.
				MoveTime = TimeSpan.FromMilliseconds(data.Time);
				CameraState = new CameraStates((Enums.CAM_STATE)data.Flags);
			}
		}
	}

}
