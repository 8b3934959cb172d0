using System;

namespace LiveForSpeed.InSim.Garnelin {
	/// <summary>
	/// Represents a car's position and motion
	/// </summary>
	public struct CarContact {
		/// <summary>
		/// Player ID
		/// </summary>
		public byte PlayerID;
		/// <summary>
		/// Car state
		/// </summary>
		public CarInfo CarInfo;
		/// <summary>
		/// Cars steering in degrees
		/// </summary>
		public int Steer;
		/// <summary>
		/// Car throttle in percent
		/// </summary>
		public int Throttle;
		/// <summary>
		/// Car brake in percent
		/// </summary>
		public int Brake;
		/// <summary>
		/// Car clutch in percent
		/// </summary>
		public int Clutch;
		/// <summary>
		/// Car handbrake in percent
		/// </summary>
		public int HandBrake;
		/// <summary>
		/// Gear currently selected (-1 = reverse, 1 = 1st, 2 = 2nd, ..)
		/// </summary>
		public int Gear;
		/// <summary>
		/// Speed in metres per second
		/// </summary>
		public int Speed;
		/// <summary>
		/// Direction of motion (0-255)
		/// </summary>
		public int Direction;
		/// <summary>
		/// Direction that car is facing (0-255)
		/// </summary>
		public int Heading;
		/// <summary>
		/// Forward acceleration (160 = 1G)
		/// </summary>
		public int AccelForward;
		/// <summary>
		/// Right acceleration (160 = 1G)
		/// </summary>
		public int AccelRight;
		/// <summary>
		/// Map position from a 16-bit value in 1/16 metre units; a raw value of 160 gives X = 10.0.
		/// </summary>
		public float X;
		public float Y;
		/// <summary>
		/// Constructs car contact information
		/// </summary>
		public CarContact(byte[] cc) {
			PlayerID = Decoder.GetByte(cc, 0);
			// Byte 2 is never read; steering starts at byte 3.
			CarInfo = new CarInfo((Enums.CAR_STATE)Decoder.GetByte(cc, 1));
			Steer = (sbyte)Decoder.GetByte(cc, 3);
			// Throttle is the high nibble shifted down and Brake the low nibble, so both lie in
			// 0-15 on the same scale.
			Throttle = (Decoder.GetByte(cc, 4) & 0xf0) >> 4;
			Brake = Decoder.GetByte(cc, 4) & 0x0f;
			// Clutch and HandBrake share byte 5 the same way as throttle and brake share byte 4:
			// clutch in the high nibble, shifted down, handbrake in the low one.
			Clutch = (Decoder.GetByte(cc, 5) & 0xf0) >> 4;
			HandBrake = Decoder.GetByte(cc, 5) & 0x0f;
			// Gear is the high nibble of byte 6, giving 0-15; the value 15 is mapped to -1 for
			// reverse.
			Gear = (Decoder.GetByte(cc, 6) & 0xf0) >> 4;
			if (Gear == 0x0f)
				Gear = -1;
			Speed = Decoder.GetByte(cc, 7);
			Direction = Decoder.GetByte(cc, 8);
			Heading = Decoder.GetByte(cc, 9);
			AccelForward = (sbyte)Decoder.GetByte(cc, 10);
			AccelRight = (sbyte)Decoder.GetByte(cc, 11);
			// Byte offsets give a 16-byte minimum length for cc, with X at 12-13 and Y at 14-15.
			X = Decoder.GetShort(cc, 12) / 16.0f;
			Y = Decoder.GetShort(cc, 14) / 16.0f;
		} // CarContact()
	} // struct CarContact
	
	/// <summary>
	/// Represents a car's direction, heading, speed and position after colliding
	/// </summary>
	public struct CarHitData {
		/// <summary>
		/// Direction that the car traveled accross the ground
		/// </summary>
		public int Direction;
		/// <summary>
		/// Direction that the car was facing in relation to world
		/// </summary>
		public int Heading;
		/// <summary>
		/// Speed in metres per second
		/// </summary>
		public int Speed;
		/// <summary>
		/// Map position in metres, scaled by 1/16 as in CarContact.
		/// </summary>
		public float X;
		public float Y;
		/// <summary>
		/// Reads 8 bytes; byte 3 is skipped and X, Y sit at offsets 4 and 6.
		/// </summary>
		public CarHitData(byte[] oc) {
			Direction = Decoder.GetByte(oc, 0);
			Heading = Decoder.GetByte(oc, 1);
			Speed = Decoder.GetByte(oc, 2);
			X = Decoder.GetShort(oc, 4) / 16.0f;
			Y = Decoder.GetShort(oc, 6) / 16.0f;
		} // CarHitData()
	} // struct CarHitData

	/// <summary>
	/// Properties of object after being hit by another object
	/// </summary>
	public struct ObjectHitFlags {
		/// <summary>
		/// Object was added to layout editor
		/// </summary>
		public readonly Boolean IsAdded;
		/// <summary>
		/// Object was moveable when hit
		/// </summary>
		public readonly Boolean IsMoveable;
		/// <summary>
		/// Object was moving before hitting something else
		/// </summary>
		public readonly Boolean IsMoving;
		/// <summary>
		/// Object was on SPOT
		/// </summary>
		public readonly Boolean IsOnSpot;
		/// <summary>
		/// The real enumeration.
		/// </summary>
		public readonly Enums.OBJ_HIT Enumeration;
		/// <summary>
		/// Processes enumeration into class
		/// </summary>
		public ObjectHitFlags(Enums.OBJ_HIT c) {
			// Each flag is set when its bit is present in c, so several can be true at once;
			// Enumeration keeps the full value, including any bits not mapped to a property.
			if ((c & Enums.OBJ_HIT.ADDED) != 0)
				IsAdded = true;
			else
				IsAdded = false;
			if ((c & Enums.OBJ_HIT.MOVABLE) != 0)
				IsMoveable = true;
			else
				IsMoveable = false;
			if ((c & Enums.OBJ_HIT.MOVING) != 0)
				IsMoving = true;
			else
				IsMoving = false;
			if ((c & Enums.OBJ_HIT.ON_SPOT) != 0)
				IsOnSpot = true;
			else
				IsOnSpot = false;
			Enumeration = c;
		}
	}

	/// <summary>
	/// Asynchronous hander for AutoX clearing
	/// </summary>
	public delegate void AutoXMultipleHandler(Connection sender, Event.AutoXMultiple e);
	/// <summary>
	/// Asynchronous hander for commands typed
	/// </summary>
	public delegate void CommandHandler(Connection sender, Event.Command e);
	/// <summary>
	/// Asynchronous hander for receiving collision data
	/// </summary>
	public delegate void ContactHandler(Connection sender, Event.Contact e);
	/// <summary>
	/// Asynchronous hander for lap time validity
	/// </summary>
	public delegate void HotlapValidityHandler(Connection sender, Event.HotlapValidity e);
	/// <summary>
	/// Asynchronous hander for objects hit
	/// </summary>
	public delegate void ObjectHitHandler(Connection sender, Event.ObjectHit e);

	/// <summary>
	/// Details of one layout object; the Is* fields mark which of the following field groups apply.
	/// </summary>
	public struct ObjectInfo {
		public Single X;
		public Single Y;
		public Single Z;
		public Byte Flags;
		public Byte Index;
		public Single Heading;
		
		public Boolean IsRestrictedArea;
		public Int32 RestrictedAreaRadius;

		public Boolean IsRouteChecker;
		public Int32 RouteCheckerRadius;
		public Int32 RouteCheckerIndex;

		public Boolean IsCheckPoint;
		public Int32 CheckPointWidth;
		public Int32 CheckPointIndex;

		public Boolean IsAutocrossObject;
		public Int32 AutocrossObjectColour;

		public Boolean IsUnknownObject;
	}
}
