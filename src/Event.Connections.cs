namespace LiveForSpeed.InSim.Garnelin
{

	public partial class Event
	{
		/// <summary>
		/// Read-only view of one new-connection packet; every field is copied once in the
		/// constructor, so the struct never reflects later changes.
		/// </summary>
		public struct NewConnection
		{ // NCN - New CoNnection
			public readonly byte Response;
			public readonly byte ConnectionID;            /// connection's unique id (0 = host)
			public readonly string UserNameRaw;           /// unicode string
			public readonly string UserName;              /// Filtered string
			public readonly string NickNameRaw;           /// unicode string
			public readonly string NickName;              /// Filtered string
			public readonly bool IsAdmin;                 /// true if admin
			public readonly int NumConnections;           /// num of connections
			public readonly bool IsRemote;

			public NewConnection(byte[] packet)
			{
				Decoder.IS_NCN data = new Decoder.IS_NCN(packet);

				Response = data.ReqI;
				ConnectionID = data.UCID;
				UserNameRaw = Strings.GetRawString(data.UName);
				UserName = Strings.GetString(data.UName);
				NickNameRaw = Strings.GetRawString(data.PName);
				NickName = Strings.GetString(data.PName);
				// Only the value 1 counts as admin; any other byte, including 2 or more, reads as
				// false.
				IsAdmin = data.Admin == 1;
				NumConnections = data.Total;
				// Exact match on 4, not a bit test, so a flags byte with 4 plus any other bit set
				// reads as not remote.
				IsRemote = data.Flags == 4;
			}
		}
		public struct ConnectionLeave
		{ // CNL - CoNnectionLeave
			public readonly byte ConnectionID;            /// connection's unique id (0 = host)
			public readonly LeaveReasons LeaveReason;     /// leave reason
			public readonly int NumConnections;           /// num of connections

			/// <summary>
			/// Leave reason is wrapped from the raw byte without range checks, so an unknown reason
			/// code still produces a value.
			/// </summary>
			public ConnectionLeave(byte[] packet)
			{
				Decoder.IS_CNL data = new Decoder.IS_CNL(packet);

				ConnectionID = data.UCID;
				LeaveReason = new LeaveReasons((Enums.PLY_LEAVE)data.Reason);
				NumConnections = data.Total;
			}
		}
	}

}
