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
            Event.ConnectionLeave leave = new Event.ConnectionLeave(Packets.Make(8, Enums.ISP.CNL));
            Assert.True(leave.LeaveReason.IsDisconnected);
            Assert.Equal("Disconnected", leave.LeaveReason.Description);

            Assert.True(new Event.PitLane(Packets.Make(8, Enums.ISP.PLA)).PitlaneReason.IsExiting);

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
            byte[] vta = Packets.Make(8, Enums.ISP.SMALL);
            vta[3] = (byte)Enums.SMALL.VTA;
            VotesRaised vote = new Event.VoteAction(vta).VoteRaised;
            Assert.True(vote.IsCancelled);
            Assert.False(vote.IsEndRace);
        }

        [Fact]
        public void RaceStartReadsHostFlagsAsAWord()
        {
            byte[] rst = Packets.Text(Packets.Make(28, Enums.ISP.RST), 8, "FE1");
            Packets.Put(rst, 16, (int)(Enums.HOST_FLAGS.CAN_VOTE | Enums.HOST_FLAGS.MUST_USE_COCKPIT | Enums.HOST_FLAGS.CAN_CRUISE), 2);
            Packets.Put(rst, 18, 400, 2);
            Event.RaceStart start = new Event.RaceStart(rst);
            Assert.True(start.HostFlag.CanVote);
            Assert.True(start.HostFlag.MustUseCockpitView);
            Assert.True(start.HostFlag.CanCruise);
            Assert.False(start.HostFlag.CanResetCar);
            Assert.Equal(400, start.NumNodes);
        }

        [Fact]
        public void EncoderWritesSizeAndTypeBytes()
        {
            byte[] tiny = Encoder.TINY_PING();
            Assert.Equal(new byte[] { 4, (byte)Enums.ISP.TINY }, new[] { tiny[0], tiny[1] });
            Assert.Equal((byte)Enums.TINY.PING, tiny[3]);
            Assert.NotEqual(0, tiny[2]);

            byte[] small = Encoder.SMALL_SSG(500);
            Assert.Equal(new byte[] { 8, (byte)Enums.ISP.SMALL, 0, (byte)Enums.SMALL.SSG, 244, 1, 0, 0 }, small);

            byte[] isi = Encoder.IS_ISI(29999, 40, (byte)'!', 100, new byte[] { 112 }, new byte[] { 110 });
            Assert.Equal(44, isi.Length);
            Assert.Equal(new byte[] { 44, (byte)Enums.ISP.ISI }, new[] { isi[0], isi[1] });
            Assert.Equal(new byte[] { 47, 117, 40, 0, 0, 33, 100, 0, 112 }, new[] { isi[4], isi[5], isi[6], isi[7], isi[8], isi[9], isi[10], isi[11], isi[12] });
            Assert.Equal(110, isi[28]);
        }
    }
}
