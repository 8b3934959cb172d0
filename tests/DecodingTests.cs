/*
 * Builds single events straight from byte arrays, without any connection, to pin down decoding
 * rules. The rules are: zero values read as the first named state, flag bits read one at a time,
 * counts and text offsets held inside the packet length, and the shared laps-or-hours byte. They
 * also cover weather that depends on the track, disqualification for unserved stops, and the
 * optional trailing id of OutGauge and OutSim data. Packets.Make gives a packet of a given size
 * and type, Packets.Text writes a string at an offset, and Packets.Put writes an integer of a
 * given width; each returns the array, so calls chain.
 */
using LiveForSpeed.InSim.Garnelin;
using Xunit;

namespace LiveForSpeed.InSim.Garnelin.Tests
{
    /// <summary>
    /// Rules of the decoded events, each built from raw packet bytes as Connection builds them.
    /// </summary>
    public class DecodingTests
    {
        [Fact]
        public void ZeroValuesReadAsTheirFirstNames()
        {
            // No field after the header is set, so the leave reason is the zero state,
            // Disconnected.
            Event.ConnectionLeave leave = new Event.ConnectionLeave(Packets.Make(8, Enums.ISP.CNL));
            Assert.True(leave.LeaveReason.IsDisconnected);
            Assert.Equal("Disconnected", leave.LeaveReason.Description);

            Assert.True(new Event.PitLane(Packets.Make(8, Enums.ISP.PLA)).PitlaneReason.IsExiting);

            // Only the track name is set, so race type, wind and weather all read as their zero
            // states; weather zero at BL1 is a clear day.
            Event.ServerState state = new Event.ServerState(Packets.Text(Packets.Make(28, Enums.ISP.STA), 20, "BL1"));
            Assert.True(state.RaceType.IsNoRace);
            Assert.Equal("No Race", state.RaceType.Description);
            Assert.Equal("No Wind", state.Wind.Description);
            Assert.True(state.Weather.IsType1);
            Assert.Equal("Clear Day", state.Weather.Description);
        }

        [Theory]
        [InlineData(1, true, false, false, false)]
        [InlineData(2, true, false, false, false)]
        [InlineData(4, false, true, false, false)]
        [InlineData(8, false, true, false, false)]
        [InlineData(16, false, false, true, false)]
        [InlineData(32, false, false, true, false)]
        [InlineData(64, false, false, false, true)]
        [InlineData(128, false, false, false, true)]
        public void PassengerBitsFillTheirSeat(int pass, bool front, bool rearLeft, bool rearMiddle, bool rearRight)
        {
            // Each seat owns two adjacent bits in byte 67: 1 and 2 front, 4 and 8 rear left, 16
            // and 32 rear middle, 64 and 128 rear right. For example, 32 sets only IsInRearMiddle.
            byte[] npl = Packets.Make(76, Enums.ISP.NPL);
            npl[67] = (byte)pass;
            CarPassengers seats = new Event.NewPlayer(npl).CarPassenger;
            Assert.Equal(front, seats.IsInFront);
            Assert.Equal(rearLeft, seats.IsInRearLeft);
            Assert.Equal(rearMiddle, seats.IsInRearMiddle);
            Assert.Equal(rearRight, seats.IsInRearRight);
        }

        [Fact]
        public void PitWorkBitsAreTestedOneByOne()
        {
            Assert.True(new Event.PitStart(Packets.Make(20, Enums.ISP.PIT)).PitWork.NoWork);

            // The work mask is 4 bytes at offset 16. With front damage, rear wheels and refuel
            // set, FrontWheels and RearDamage stay false, so each property tests only its own bit.
            PitWork work = new Event.PitStart(Packets.Put(Packets.Make(20, Enums.ISP.PIT), 16,
                (int)(Enums.PIT_WORK.DAMAGE_FRONT | Enums.PIT_WORK.WHEELS_REAR | Enums.PIT_WORK.REFUEL), 4)).PitWork;
            Assert.False(work.NoWork);
            Assert.True(work.FrontDamage);
            Assert.False(work.FrontWheels);
            Assert.False(work.RearDamage);
            Assert.True(work.RearWheels);
            Assert.True(work.CarRefuel);
        }

        [Fact]
        public void VoteActionZeroIsACancelledVote()
        {
            // Byte 3 makes the SMALL a VTA; the vote byte stays zero, which reads as a cancelled
            // vote rather than an end-race one.
            byte[] vta = Packets.Make(8, Enums.ISP.SMALL);
            vta[3] = (byte)Enums.SMALL.VTA;
            VotesRaised vote = new Event.VoteAction(vta).VoteRaised;
            Assert.True(vote.IsCancelled);
            Assert.False(vote.IsEndRace);
        }

        [Fact]
        public void MessageTextStartIsClampedToTheMessage()
        {
            // A 136-byte MSO leaves 128 bytes of text from offset 8. The start of 200 in byte 7 is
            // clamped to 128, the end of that text, so MessageText is empty while MessageFull
            // still holds the whole string.
            byte[] mso = Packets.Text(Packets.Make(136, Enums.ISP.MSO), 8, "text");
            mso[7] = 200;
            Event.Message message = new Event.Message(mso);
            Assert.Equal(128, message.TextStart);
            Assert.Equal("text", message.MessageFull);
            Assert.Equal("", message.MessageText);
        }

        [Fact]
        public void NodeAndCarCountsAreCappedByThePacketLength()
        {
            // Node entries are 6 bytes from offset 4, so a 16-byte NLP holds (16 - 4) / 6 = 2, and
            // the stated count of 5 gives way to that.
            byte[] nlp = Packets.Make(16, Enums.ISP.NLP);
            nlp[3] = 5;
            Assert.Equal(2, new Event.NodeLap(nlp).CarInfo.Length);
            // MCI entries are 28 bytes from offset 4, so a 40-byte packet holds (40 - 4) / 28 = 1
            // car, not the 3 in byte 3.
            byte[] mci = Packets.Make(40, Enums.ISP.MCI);
            mci[3] = 3;
            Assert.Equal(1, new Event.MultiCar(mci).NumCars);
        }

        [Fact]
        public void RaceLapsAndHoursShareOneByte()
        {
            // One byte carries laps or hours: 57 reads as 57 laps, 190 as 1000 laps, and 191 as
            // one hour with no laps.
            Assert.Equal(new[] { 57, 0 }, new[] { Helpers.GetRaceLaps(57), Helpers.GetRaceHours(57) });
            Assert.Equal(new[] { 1000, 0 }, new[] { Helpers.GetRaceLaps(190), Helpers.GetRaceHours(190) });
            Assert.Equal(new[] { 0, 1 }, new[] { Helpers.GetRaceLaps(191), Helpers.GetRaceHours(191) });
        }

        [Fact]
        public void WeatherDependsOnTheTrack()
        {
            // The same weather type names different conditions per track. A track with no mapping,
            // or a type with none, gives Unknown Weather.
            Assert.Equal("Cloudy Morning", new WeatherStates(Enums.STA_WEATHER.TYPE3, "KY2").Description);
            Assert.Equal("Overcast Dusk", new WeatherStates(Enums.STA_WEATHER.TYPE3, "FE1").Description);
            Assert.Equal("Unknown Weather", new WeatherStates(Enums.STA_WEATHER.TYPE3, "AS1").Description);
            Assert.Equal("Unknown Weather", new WeatherStates(Enums.STA_WEATHER.TYPE1, "XX1").Description);
        }

        [Fact]
        public void UnservedStopsDisqualify()
        {
            // A confirmed result with a drive-through or a stop-go penalty still open counts as
            // disqualified.
            Assert.True(new ResultsConfirmed(Enums.RES_CONF.CONFIRMED | Enums.RES_CONF.PENALTY_DT).IsDisqualified);
            Assert.True(new ResultsConfirmed(Enums.RES_CONF.CONFIRMED | Enums.RES_CONF.PENALTY_SG).IsDisqualified);
        }

        [Fact]
        public void OutGaugeWithoutIdAndOutSimWithId()
        {
            // A 92-byte OutGauge has no id field, so bytes 88 to 91 are not read as one and
            // PacketID is 0. A 68-byte OutSim has its id at byte 64 and reads 5.
            Assert.Equal(0, new Event.OutGaugeData(Packets.Put(new byte[92], 88, 5, 4)).PacketID);
            Assert.Equal(5, new Event.OutSimData(Packets.Put(new byte[68], 64, 5, 4)).PacketID);
        }
    }
}
