using System;
namespace LiveForSpeed.InSim.Garnelin
{

	public partial class Event
	{
		/// <summary>
		/// Multiplayer start notice; the host type byte is wrapped without range checks.
		/// </summary>
		public struct MultiInfo
		{ // ISM - InSim Multiplayer
			public readonly byte Response;                //
			public readonly HostTypes HostType;           /// 0 if host has joined this miltiplayer session
			public readonly string HostNameRaw;           /// unicode host name (only in guest version)
			public readonly string HostName;              /// filtered host name

			public MultiInfo(byte[] packet)
			{
				Decoder.IS_ISM data = new Decoder.IS_ISM(packet);

				Response = data.ReqI;
				HostType = new HostTypes((Enums.HOST_TYPE)data.Host);
				HostNameRaw = Strings.GetRawString(data.HName);
				HostName = Strings.GetString(data.HName);
			}
		}
		/// <summary>
		/// Vote action carries only the vote kind, with no connection attached.
		/// </summary>
		public struct VoteAction
		{ // VTA - VoTe Action
			public readonly VotesRaised VoteRaised;

			public VoteAction(byte[] packet)
			{
				Decoder.SMALL_VTA data = new Decoder.SMALL_VTA(packet);

				VoteRaised = new VotesRaised((Enums.VOTE_TYPE)data.Action);
			}
		}
		/// <summary>
		/// Vote notice from one connection; the vote kind uses the same wrapping as VoteAction.
		/// </summary>
		public struct VoteNofify
		{ // VTN - VoTe Notify
			public readonly byte ConnectionID;            /// connection's unique id (0 = host)
			public readonly VotesRaised VoteRaised;

			public VoteNofify(byte[] packet)
			{
				Decoder.IS_VTN data = new Decoder.IS_VTN(packet);

				ConnectionID = data.UCID;
				VoteRaised = new VotesRaised((Enums.VOTE_TYPE)data.Action);
			}
		}
		/// <summary>
		/// Hidden message sent to the host; both raw and filtered text come from the same Msg
		/// bytes.
		/// </summary>
		public struct InSimInfo
		{ // III - InSIm Info
			public readonly byte ConnectionID;            /// connection's unique id (0 = host)
			public readonly byte PlayerID;                /// this is a copy of the player's unique id
			public readonly string InfoMessageRaw;        /// Message from the host
			public readonly string InfoMessage;           /// filtered message from the host

			public InSimInfo(byte[] packet)
			{
				Decoder.IS_III data = new Decoder.IS_III(packet);

				ConnectionID = data.UCID;
				PlayerID = data.PLID;
				InfoMessageRaw = Strings.GetRawString(data.Msg);
				InfoMessage = Strings.GetString(data.Msg);
			}
		}
	}

}
