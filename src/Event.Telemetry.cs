using System;
namespace LiveForSpeed.InSim.Garnelin
{

	public partial class Event
	{
		/// <summary>
		/// Small timing packet; the raw time counts hundredths of a second, so it is multiplied by
		/// 10 before conversion.
		/// </summary>
		public struct RaceTime
		{ // RTP - Race TimingPacket
			public readonly byte Response;                //
			public readonly TimeSpan TimeRace;            /// race time

			public RaceTime(byte[] packet)
			{
				Decoder.SMALL_RTP data = new Decoder.SMALL_RTP(packet);

				Response = data.ReqI;
				// Example: raw 12345 gives 123450 ms, about 2 minutes 3.45 seconds.
				TimeRace = TimeSpan.FromMilliseconds(data.Time * 10);
			}
		}
		/// <summary>
		/// Dashboard telemetry packet; values are copied as received apart from the gear offset and
		/// the 0..1 to percent scaling.
		/// </summary>
		public struct OutGaugeData
		{ // IS_OutGaugePack
			public readonly TimeSpan TimeLine;    /// time for instrument cluster reset (in ms)
			public readonly string CarName;       /// unicode / latin1 zero terminated string (passenger has 0x80 bits)
			public readonly GaugeFlags GaugeFlag; /// option bits
			public readonly int CarGear;          /// raw + 1 = gear: 0 = reverse 1 = neutral 2 = first gear etc (CarGear - 1)
			public readonly float CarSpeed;       /// optional car speed in meter per second
			public readonly float EngineRotations; /// optional car rpm
			public readonly float TurboPressure;  /// in bar
			public readonly float EngineTemperature; /// in centigrade
			public readonly float FuelPercentage; /// fuel percent (0 to 100)
			public readonly float OilPressure;    /// in bar
			public readonly float OilTemperature; /// temperature in centigrade
			public readonly GaugeLights DashLights; /// indicator dash lights bit fields (CarLight)
			public readonly GaugeLights ShowLights; /// indicator dash lights bit fields (CarLight)
			public readonly float ThrottlePercentage; /// throttle percent (0 to 100)
			public readonly float BrakePercentage;    /// brake percent (0 to 100)
			public readonly float ClutchPercentage;   /// clutch percent (0 to 100)
			public readonly string DisplayFuelRaw; /// unicode / latin1 string
			public readonly string DisplayFuel; /// filtered string
			public readonly string DisplaySettingsRaw; /// unicode / latin1 string
			public readonly string DisplaySettings; /// filtered string
			public readonly int PacketID;         /// optional - only if OutGauge ID is specified

			public OutGaugeData(byte[] packet)
			{
				Decoder.OUT_GAUGE data = new Decoder.OUT_GAUGE(packet);

				TimeLine = TimeSpan.FromMilliseconds(data.Time);
				CarName = Strings.GetString(data.Car);
				GaugeFlag = new GaugeFlags((Enums.GAUGE_FLAGS)data.Flags);
				// Raw gear is shifted down by one, so 0 becomes -1 for reverse, 1 becomes 0 for
				// neutral and 2 becomes 1 for first.
				CarGear = data.Gear - 1;
				CarSpeed = data.Speed;
				EngineRotations = data.RPM;
				TurboPressure = data.Turbo;
				EngineTemperature = data.EngTemp;
				// Fuel arrives as a fraction; 0.25 becomes 25 percent.
				FuelPercentage = data.Fuel * 100;
				OilPressure = data.OilPress;
				OilTemperature = data.OilTemp;
				DashLights = new GaugeLights((Enums.GAUGE_LIGHTS)data.DashLights);
				ShowLights = new GaugeLights((Enums.GAUGE_LIGHTS)data.ShowLights);
				// Pedal inputs share the same fraction-to-percent scaling, so 1.0 reads as 100.
				ThrottlePercentage = data.Throttle * 100;
				BrakePercentage = data.Brake * 100;
				ClutchPercentage = data.Clutch * 100;
				DisplayFuelRaw = Strings.GetRawString(data.Display1);
				DisplayFuel = Strings.GetString(data.Display1);
				DisplaySettingsRaw = Strings.GetRawString(data.Display2);
				DisplaySettings = Strings.GetString(data.Display2);
				PacketID = data.ID;
			}
		}
		/// <summary>
		/// Motion telemetry packet; every vector and angle is copied without unit conversion.
		/// </summary>
		public struct OutSimData
		{ // IS_OutSimPack
			public readonly TimeSpan TimeLine;    /// time in milliseconds (GetTickCount)
			public readonly Vector AngularVelocity; /// vector X, Y, Z
			public readonly float Heading;        /// player's heading
			public readonly float Pitch;          /// player's pitch (Angle Of Attack)
			public readonly float Roll;           /// player's roll (Camber)
			public readonly Vector Acceleration;  /// Acceleration vector X, Y, Z
			public readonly Vector Velocity;      /// Velocity vector X, Y, Z
			public readonly Vector Position;      /// Position vector X, Y, Z
			public readonly int PacketID;         /// 'ID' - optional - only if OutSim ID is specified

			public OutSimData(byte[] packet)
			{
				Decoder.OUT_SIM data = new Decoder.OUT_SIM(packet);

				TimeLine = TimeSpan.FromMilliseconds(data.Time);
				AngularVelocity = new Vector(data.AngVelX, data.AngVelY, data.AngVelZ);
				Heading = data.Heading;
				Pitch = data.Pitch;
				Roll = data.Roll;
				Acceleration = new Vector(data.AccelX, data.AccelY, data.AccelZ);
				Velocity = new Vector(data.VelX, data.VelY, data.VelZ);
				Position = new Vector(data.PosX, data.PosY, data.PosZ);
				PacketID = data.ID;
			}
		}
		/// <summary>
		/// Node and lap packet; entries are 6 bytes each inside Info, so entry i starts at i * 6.
		/// </summary>
		public struct NodeLap
		{ // NLP - Node Lap Packet
			public readonly byte Response;                //
			public readonly int NumPlayers;               /// Number of players in race
			public readonly NodeLaps[] CarInfo;           /// Abbreviated information on each player

			public NodeLap(byte[] packet)
			{
				Decoder.IS_NLP data = new Decoder.IS_NLP(packet);

				Response = data.ReqI;
				NumPlayers = data.NumP;
				// A zero player count yields an empty array rather than null.
				CarInfo = new NodeLaps[data.NumP];

				for (int i = 0; i < data.NumP; i++)
				{
					CarInfo[i] = new NodeLaps();
					CarInfo[i].Node = Decoder.GetWord(data.Info, (i * 6));
					CarInfo[i].Lap = Decoder.GetWord(data.Info, (i * 6) + 2);
					CarInfo[i].PlayerID = Decoder.GetByte(data.Info, (i * 6) + 4);
					CarInfo[i].Position = Decoder.GetByte(data.Info, (i * 6) + 5);
				}
			}
		}
	}

}
