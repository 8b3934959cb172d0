namespace LiveForSpeed.InSim.Garnelin
{
	public partial class Event
	{
		/// <summary>
		/// Chat or system message; MessageFull holds the whole line and MessageText the part from
		/// TextStart onwards, each in raw and filtered form.
		/// </summary>
		public struct Message
		{ // MSO - Message Out
			/// <summary>
			/// 255 here means all connections, while PlayerID uses 0 for none.
			/// </summary>
			public readonly byte ConnectionID;            /// connection's unique id (0 = host / 255 = all)
			public readonly byte PlayerID;                /// player's unique id (255 = all / 0 = none)
			public readonly MessageTypes MessageType;     /// message type (normal, system, etc.)
			public readonly int TextStart;                /// first character of displayed text (after player name)
			public readonly string MessageFullRaw;        /// Message Raw user string
			public readonly string MessageFull;           /// Message filtered text
			public readonly string MessageTextRaw;        /// Message Raw display text
			public readonly string MessageText;           /// Message text filtered

			public Message(byte[] packet)
			{
				Decoder.IS_MSO data = new Decoder.IS_MSO(packet);

				ConnectionID = data.UCID;
				PlayerID = data.PLID;
				MessageType = new MessageTypes((Enums.MES_TYPE)data.UserType);
				TextStart = data.TextStart;
				MessageFullRaw = Strings.GetRawString(data.Msg);
				MessageFull = Strings.GetString(data.Msg);
				MessageTextRaw = Strings.GetRawString(data.Txt);
				MessageText = Strings.GetString(data.Txt);
			}
		}
	}

}
