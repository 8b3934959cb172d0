using System;

namespace LiveForSpeed.InSim.Garnelin
{

	public partial class Event
	{
		/// <summary>
		/// Multi-car packet; car records sit back to back in Info, each 28 bytes wide, so record i
		/// starts at i * 28.
		/// </summary>
		public struct MultiCar
		{ // MCI - Multi CarInfo
			public readonly byte Response;                //
			public readonly int NumCars;                  /// number of valid CarInfo structs in this IS_MCI
			public readonly CompCars[] CompCars;          /// packet CompCars[NumCars]

			public MultiCar(byte[] packet)
			{
				Decoder.IS_MCI data = new Decoder.IS_MCI(packet);

				Response = data.ReqI;
				NumCars = data.NumC;
				// Array length follows NumC, so a zero count gives an empty array and no loop
				// pass.
				CompCars = new CompCars[data.NumC];

				for (int i = 0; i < data.NumC; i++)
				{
					CompCars[i] = new CompCars();
					CompCars[i].Node = Decoder.GetWord(data.Info, i * 28);
					CompCars[i].Lap = Decoder.GetWord(data.Info, i * 28 + 2);
					CompCars[i].PlayerID = Decoder.GetByte(data.Info, i * 28 + 4);
					CompCars[i].Position = Decoder.GetByte(data.Info, i * 28 + 5);
					// Offset 7 is skipped; locations start at offset 8 as three 4-byte integers
					// ending at 19.
					CompCars[i].CarInfo = new CarInfo((Enums.CAR_STATE)Decoder.GetByte(data.Info, i * 28 + 6));
					CompCars[i].Location = new Vector(Decoder.GetInt(data.Info, i * 28 + 8), Decoder.GetInt(data.Info, i * 28 + 12), Decoder.GetInt(data.Info, i * 28 + 16));
					// Speed scaling: 32768 raw maps to 100, so 16384 gives 50.
					CompCars[i].Speed = Decoder.GetWord(data.Info, i * 28 + 20) * 100f / 32768f;
					// Direction and heading use the same scale as camera angles: 32768 raw equals
					// 180 degrees.
					CompCars[i].Direction = Decoder.GetWord(data.Info, i * 28 + 22) * 180f / 32768f;
					CompCars[i].Heading = Decoder.GetWord(data.Info, i * 28 + 24) * 180f / 32768f;
					// Angular velocity is signed and scaled so 16384 raw equals 360; for example
					// -8192 gives -180.
					CompCars[i].AngularVelocity = Decoder.GetShort(data.Info, i * 28 + 26) * 360f / 16384f;
				}
			}
		}
		public struct CarReset
		{ // CRS - CaR ReSet
			public readonly byte PlayerID;                /// player's unique id

			public CarReset(byte[] packet)
			{
				Decoder.IS_CRS data = new Decoder.IS_CRS(packet);

				PlayerID = data.PLID;
			}
		}
		public struct CarTakeOver
		{ // TOC - TakeOver Car
			public readonly byte PlayerID;                /// player's unique id
			public readonly byte OldConnectionID;         /// old connection's unique id
			public readonly byte NewConnectionID;         /// new connection's unique id

			public CarTakeOver(byte[] packet)
			{
				Decoder.IS_TOC data = new Decoder.IS_TOC(packet);

				PlayerID = data.PLID;
				OldConnectionID = data.OldUCID;
				NewConnectionID = data.NewUCID;
			}
		}
		/// <summary>
		/// Autocross layout summary; counts are widened to int with no validation.
		/// </summary>
		public struct AutoXInfo
		{ // AXI - AutoX Info
			public readonly byte Response;                //
			public readonly int AutoXStart;               /// auto x start position
			public readonly int NumCheckPoints;           /// number of checkpoint
			public readonly int NumObjects;               /// number of objects
			public readonly string LayoutName;            /// last loaded layout name

			public AutoXInfo(byte[] packet)
			{
				Decoder.IS_AXI data = new Decoder.IS_AXI(packet);

				Response = data.ReqI;
				AutoXStart = data.AXStart;
				NumCheckPoints = data.NumCP;
				NumObjects = data.NumO;
				LayoutName = Strings.GetString(data.LName);
			}
		}
		public struct AutoXObject
		{ // AXO - hit an AutoX Object
			public readonly byte PlayerID;                    /// player's unique id

			public AutoXObject(byte[] packet)
			{
				Decoder.IS_AXO data = new Decoder.IS_AXO(packet);

				PlayerID = data.PLID;
			}
		}
	}

}
