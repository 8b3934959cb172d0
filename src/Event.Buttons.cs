namespace LiveForSpeed.InSim.Garnelin
{

	public partial class Event
	{
		/// <summary>
		/// Button click reply; ClickID matches the id chosen when the button was sent, so callers
		/// route on it.
		/// </summary>
		public struct ButtonClick
		{ // BTC - BuTton Click
			public readonly byte Response;                //
			public readonly byte ConnectionID;            /// connection's unique id (0 = host, or BTC echo)
			public readonly byte ClickID;                 /// original ClickID for button
			public readonly ClickFlags ClickFlag;         /// click flags

			public ButtonClick(byte[] packet)
			{
				Decoder.IS_BTC data = new Decoder.IS_BTC(packet);

				Response = data.ReqI;
				ConnectionID = data.UCID;
				ClickID = data.ClickID;
				ClickFlag = new ClickFlags((Enums.EXT_CLICK)data.CFlags);
			}
		}
		/// <summary>
		/// Typed-text reply; MaxCharacters is the limit that was set on the button, not the length
		/// of the text returned.
		/// </summary>
		public struct ButtonType
		{ // BTT - BuTton Type
			public readonly byte Response;                //
			public readonly byte ConnectionID;            /// connection's unique id (0 = host, or echo)
			public readonly byte ClickID;                 /// original ClickID for button
			public readonly int MaxCharacters;            /// 1-95 - the OS can do code page conversion for up to 95 bytes
			public readonly string TypedTextRaw;          /// unicode/unformatted absolutely raw result (zero to TypeIn+1 bytes)
			public readonly string TypedText;             /// filtered text

			public ButtonType(byte[] packet)
			{
				Decoder.IS_BTT data = new Decoder.IS_BTT(packet);

				Response = data.ReqI;
				ConnectionID = data.UCID;
				ClickID = data.ClickID;
				MaxCharacters = data.TypeIn;
				TypedTextRaw = Strings.GetRawString(data.Text);
				TypedText = Strings.GetString(data.Text);
			}
		}
		/// <summary>
		/// Button function request; the subtype byte decides which function is meant.
		/// </summary>
		public struct ButtonFunction
		{ // BFN - BuTton FuNction

			public readonly ButtonFunctions ButtonFunctions;
			public readonly byte ConnectionID;            /// connection's unique id (0 = host, or ignored)
			public readonly byte ClickID;                 /// original ClickID for button

			public ButtonFunction(byte[] packet)
			{
				Decoder.IS_BFN data = new Decoder.IS_BFN(packet);

				ButtonFunctions = new ButtonFunctions((Enums.BTN_FUNC)data.SubT);
				ConnectionID = data.UCID;
				ClickID = data.ClickID;
			}
		}
	}

}
