/*
 * Sends packets from the host session to an opened Connection and checks the event each one
 * raises. The tests are grouped as session and race state, connections and players, race progress,
 * messages and votes, autocross, and UDP data. Each test subscribes one TaskCompletionSource per
 * event before sending anything, sends the whole batch, then waits on each source in turn. Every
 * check therefore has its own event value, and TrySetResult keeps the first value if an event
 * repeats. Packets are built with Packets.Make, Text and Put at the byte offsets each test sets.
 */
using System;
using System.Threading.Tasks;
using LiveForSpeed.InSim.Garnelin;
using Xunit;

namespace LiveForSpeed.InSim.Garnelin.Tests
{
    /// <summary>
    /// Packets from the host stand-in, read by Connection and raised as events.
    /// </summary>
    public class IncomingTests
    {
        /// <summary>
        /// Builds the 4-byte TINY with request id 0 and the given subtype.
        /// </summary>
        static byte[] Tiny(Enums.TINY sub)
        {
            return new byte[] { 4, (byte)Enums.ISP.TINY, 0, (byte)sub };
        }

        [Fact]
        public void SessionAndRaceState()
        {
            using (Session s = new Session().Open())
            {
                var version = new TaskCompletionSource<Event.ServerVersion>();
                var state = new TaskCompletionSource<Event.ServerState>();
                var start = new TaskCompletionSource<Event.RaceStart>();
                var time = new TaskCompletionSource<Event.RaceTime>();
                var multi = new TaskCompletionSource<Event.MultiInfo>();
                var ended = new TaskCompletionSource<bool>();
                var endScreen = new TaskCompletionSource<bool>();
                var cleared = new TaskCompletionSource<bool>();
                s.Conn.onServerVersion += (c, e) => version.TrySetResult(e);
                s.Conn.onServerState += (c, e) => state.TrySetResult(e);
                s.Conn.onRaceStart += (c, e) => start.TrySetResult(e);
                s.Conn.onRaceTime += (c, e) => time.TrySetResult(e);
                s.Conn.onMultiInfo += (c, e) => multi.TrySetResult(e);
                s.Conn.onMultiEnd += c => ended.TrySetResult(true);
                s.Conn.onRaceEndScreen += c => endScreen.TrySetResult(true);
                s.Conn.onRaceCleared += c => cleared.TrySetResult(true);

                // Host version goes at byte 4, product at 12, and the two-byte version number at
                // 18, here 4.
                byte[] ver = Packets.Text(Packets.Text(Packets.Make(20, Enums.ISP.VER), 4, "0.6V"), 12, "DEMO");
                s.Host.Send(Packets.Put(ver, 18, 4, 2));
                byte[] sta = Packets.Text(Packets.Make(28, Enums.ISP.STA), 20, "AS3");
                // Byte 13 holds the 3 connections, 15 the race type, 16 the 30 qualifying minutes,
                // and 17 the laps-or-hours byte, where 192 means two hours and no laps. Bytes 26
                // and 27 give the weather and wind checked below.
                sta[13] = 3; sta[15] = 2; sta[16] = 30; sta[17] = 192; sta[26] = 1; sta[27] = 2;
                s.Host.Send(sta);
                byte[] rst = Packets.Text(Packets.Make(28, Enums.ISP.RST), 8, "FE2");
                rst[4] = 105; rst[6] = 12;
                // The flags at offset 16 combine 64, 256 and 512, which require a pit stop and
                // cockpit view and allow cruising. Byte 4 is the laps byte, where 105 reads as 150
                // laps, and byte 6 holds the 12 players.
                s.Host.Send(Packets.Put(rst, 16, 64 | 256 | 512, 2));
                // The race time at offset 4 counts in units of 10 ms, so 12345 becomes 123450 ms.
                s.Host.Send(Packets.Put(new byte[] { 8, (byte)Enums.ISP.SMALL, 0, (byte)Enums.SMALL.RTP, 0, 0, 0, 0 }, 4, 12345, 4));
                byte[] ism = Packets.Text(Packets.Make(40, Enums.ISP.ISM), 8, "^1Server");
                // A 1 in byte 4 marks the sender as a host.
                ism[4] = 1;
                s.Host.Send(ism);
                // MPE, REN and CLR carry no data and raise onMultiEnd, onRaceEndScreen and
                // onRaceCleared.
                s.Host.Send(Tiny(Enums.TINY.MPE));
                s.Host.Send(Tiny(Enums.TINY.REN));
                s.Host.Send(Tiny(Enums.TINY.CLR));

                // The waits follow the send order, but each source is separate, so a late event
                // only delays its own check.
                Event.ServerVersion v = Session.Wait(version);
                Assert.Equal("0.6V", v.HostVersion);
                Assert.Equal("DEMO", v.ProductType);
                Assert.Equal(4, v.InSimVersion);
                Event.ServerState st = Session.Wait(state);
                Assert.Equal("AS3", st.TrackName);
                Assert.Equal("Cloudy Afternoon", st.Weather.Description);
                Assert.Equal("Strong Wind", st.Wind.Description);
                Assert.Equal(0, st.RaceLaps);
                Assert.Equal(2, st.RaceHours);
                Assert.Equal(30, st.QualificationMinutes);
                Assert.Equal(3, st.NumConnections);
                Assert.True(st.RaceType.IsQualification);
                Event.RaceStart rs = Session.Wait(start);
                Assert.Equal(150, rs.RaceLaps);
                Assert.Equal(12, rs.NumPlayers);
                Assert.Equal("FE2", rs.TrackName);
                Assert.True(rs.HostFlag.MustDoPitstop && rs.HostFlag.MustUseCockpitView && rs.HostFlag.CanCruise);
                Assert.Equal(TimeSpan.FromMilliseconds(123450), Session.Wait(time).TimeRace);
                Event.MultiInfo mi = Session.Wait(multi);
                Assert.True(mi.HostType.IsHost);
                Assert.Equal("^1Server", mi.HostNameRaw);
                Session.Wait(ended);
                Session.Wait(endScreen);
                Session.Wait(cleared);
            }
        }

        [Fact]
        public void ConnectionsAndPlayers()
        {
            using (Session s = new Session().Open())
            {
                var connected = new TaskCompletionSource<Event.NewConnection>();
                var left = new TaskCompletionSource<Event.ConnectionLeave>();
                var renamed = new TaskCompletionSource<Event.PlayerRename>();
                var joined = new TaskCompletionSource<Event.NewPlayer>();
                var playerLeft = new TaskCompletionSource<Event.PlayerLeave>();
                var pits = new TaskCompletionSource<Event.PlayerPits>();
                var changed = new TaskCompletionSource<Event.PlayerChanged>();
                var takeOver = new TaskCompletionSource<Event.CarTakeOver>();
                s.Conn.onNewConnection += (c, e) => connected.TrySetResult(e);
                s.Conn.onConnectionLeave += (c, e) => left.TrySetResult(e);
                s.Conn.onPlayerRename += (c, e) => renamed.TrySetResult(e);
                s.Conn.onNewPlayer += (c, e) => joined.TrySetResult(e);
                s.Conn.onPlayerLeave += (c, e) => playerLeft.TrySetResult(e);
                s.Conn.onPlayerPits += (c, e) => pits.TrySetResult(e);
                s.Conn.onPlayerChanged += (c, e) => changed.TrySetResult(e);
                s.Conn.onCarTakeOver += (c, e) => takeOver.TrySetResult(e);

                // The nickname carries a code-page escape: NickNameRaw keeps the bytes as sent,
                // and NickName is the converted text checked below.
                byte[] ncn = Packets.Text(Packets.Text(Packets.Make(56, Enums.ISP.NCN), 4, "anna"), 28, "^1Anna ^E\x9a");
                // Byte 3 is connection id 7 and byte 53 the total of 5; bytes 52 and 54 together
                // make the connection both admin and remote.
                ncn[3] = 7; ncn[52] = 1; ncn[53] = 5; ncn[54] = 4;
                s.Host.Send(ncn);
                // The leave carries id 7, reason KICKED, and the new total of 4 in byte 5.
                s.Host.Send(new byte[] { 8, (byte)Enums.ISP.CNL, 0, 7, (byte)Enums.PLY_LEAVE.KICKED, 4, 0, 0 });
                byte[] cpr = Packets.Text(Packets.Text(Packets.Make(36, Enums.ISP.CPR), 4, "^2Bob"), 28, "B-1");
                cpr[3] = 7;
                s.Host.Send(cpr);
                byte[] npl = Packets.Text(Packets.Text(Packets.Make(76, Enums.ISP.NPL), 8, "^3Eve"), 40, "XRT");
                // Byte 3 is player id 9 and byte 4 the owning connection 7; the type mask marks a
                // female, remote driver.
                npl[3] = 9; npl[4] = 7; npl[5] = (byte)(Enums.PLY_TYPE.FEMALE | Enums.PLY_TYPE.REMOTE);
                Packets.Put(npl, 6, (int)(Enums.PLY_FLAGS.AUTO_GEARS | Enums.PLY_FLAGS.IN_PITS), 2);
                // Tyre bytes run rear left, rear right, front left, front right, so R3 at byte 62
                // is read as FrontLeft and R2 at 61 as RearRight.
                npl[60] = (byte)Enums.TYRE_TYPE.R1; npl[61] = (byte)Enums.TYRE_TYPE.R2; npl[62] = (byte)Enums.TYRE_TYPE.R3; npl[63] = (byte)Enums.TYRE_TYPE.R4;
                // Byte 64 is the handicap mass of 20, 67 the passenger seat mask, 72 the setup
                // flags and 73 the player count of 3.
                npl[64] = 20; npl[67] = (byte)Enums.PAS_SEAT.REAR_RIGHT_MALE; npl[72] = (byte)Enums.CAR_SETUP.ABS_ENABLED; npl[73] = 3;
                s.Host.Send(npl);
                // PLL and PLP for player 9 raise onPlayerLeave and onPlayerPits.
                s.Host.Send(new byte[] { 4, (byte)Enums.ISP.PLL, 0, 9 });
                s.Host.Send(new byte[] { 4, (byte)Enums.ISP.PLP, 0, 9 });
                // The flags at offset 4 hold only MOUSE, so onPlayerChanged reports IsUsingMouse.
                s.Host.Send(Packets.Put(new byte[] { 8, (byte)Enums.ISP.PFL, 0, 9, 0, 0, 0, 0 }, 4, (int)Enums.PLY_FLAGS.MOUSE, 2));
                // Player 9's car passes from connection 7 to connection 8.
                s.Host.Send(new byte[] { 8, (byte)Enums.ISP.TOC, 0, 9, 7, 8, 0, 0 });

                Event.NewConnection nc = Session.Wait(connected);
                Assert.Equal(7, nc.ConnectionID);
                Assert.Equal("anna", nc.UserName);
                Assert.Equal("^1Anna ^E\x9a", nc.NickNameRaw);
                Assert.Equal("^1Anna \u0161", nc.NickName);
                Assert.True(nc.IsAdmin && nc.IsRemote);
                Assert.Equal(5, nc.NumConnections);
                Event.ConnectionLeave cl = Session.Wait(left);
                Assert.Equal("Kicked", cl.LeaveReason.Description);
                Assert.Equal(4, cl.NumConnections);
                Event.PlayerRename pr = Session.Wait(renamed);
                Assert.Equal("^2Bob", pr.NickName);
                Assert.Equal("B-1", pr.Numberplate);
                Event.NewPlayer np = Session.Wait(joined);
                Assert.Equal(9, np.PlayerID);
                Assert.Equal("^3Eve", np.NickName);
                Assert.Equal("XRT", np.CarName);
                Assert.True(np.PlayerType.IsDriverFemale && np.PlayerType.IsDriverRemote && !np.PlayerType.IsDriverAI);
                Assert.True(np.PlayerFlag.IsSetupAutoGears && np.PlayerFlag.IsInPits && !np.PlayerFlag.IsUsingMouse);
                Assert.Equal(Enums.TYRE_TYPE.R3, np.CarTyre.FrontLeft);
                Assert.Equal(Enums.TYRE_TYPE.R2, np.CarTyre.RearRight);
                Assert.Equal(20, np.HandicapMass);
                Assert.True(np.CarPassenger.IsInRearRight && !np.CarPassenger.IsInFront);
                Assert.True(np.CarFlag.IsSetupEnabledABS && !np.CarFlag.IsSetupEnabledTC);
                Assert.Equal(3, np.NumPlayers);
                Assert.Equal(9, Session.Wait(playerLeft).PlayerID);
                Assert.Equal(9, Session.Wait(pits).PlayerID);
                Assert.True(Session.Wait(changed).PlayerFlag.IsUsingMouse);
                Event.CarTakeOver toc = Session.Wait(takeOver);
                Assert.Equal(7, toc.OldConnectionID);
                Assert.Equal(8, toc.NewConnectionID);
            }
        }

        [Fact]
        public void RaceProgress()
        {
            using (Session s = new Session().Open())
            {
                var lap = new TaskCompletionSource<Event.PlayerLap>();
                var split = new TaskCompletionSource<Event.PlayerSplit>();
                var finish = new TaskCompletionSource<Event.PlayerFinish>();
                var result = new TaskCompletionSource<Event.RaceResults>();
                var order = new TaskCompletionSource<Event.RaceReorder>();
                var nodes = new TaskCompletionSource<Event.NodeLap>();
                var cars = new TaskCompletionSource<Event.MultiCar>();
                var pit = new TaskCompletionSource<Event.PitStart>();
                var pitDone = new TaskCompletionSource<Event.PitFinish>();
                var lane = new TaskCompletionSource<Event.PitLane>();
                var penalty = new TaskCompletionSource<Event.PlayerPenalty>();
                var flag = new TaskCompletionSource<Event.CarRaceFlag>();
                var reset = new TaskCompletionSource<Event.CarReset>();
                s.Conn.onPlayerLap += (c, e) => lap.TrySetResult(e);
                s.Conn.onPlayerSplit += (c, e) => split.TrySetResult(e);
                s.Conn.onPlayerFinish += (c, e) => finish.TrySetResult(e);
                s.Conn.onRaceResults += (c, e) => result.TrySetResult(e);
                s.Conn.onRaceReorder += (c, e) => order.TrySetResult(e);
                s.Conn.onNodeLap += (c, e) => nodes.TrySetResult(e);
                s.Conn.onMultiCar += (c, e) => cars.TrySetResult(e);
                s.Conn.onPitStart += (c, e) => pit.TrySetResult(e);
                s.Conn.onPitFinish += (c, e) => pitDone.TrySetResult(e);
                s.Conn.onPitLane += (c, e) => lane.TrySetResult(e);
                s.Conn.onPlayerPenalty += (c, e) => penalty.TrySetResult(e);
                s.Conn.onCarRaceFlag += (c, e) => flag.TrySetResult(e);
                s.Conn.onCarReset += (c, e) => reset.TrySetResult(e);

                // Lap time of 61234 ms goes at offset 4, elapsed time of 123456 ms at 8, laps done
                // at byte 12 and a drive-through penalty at 17.
                byte[] lp = Packets.Put(Packets.Put(Packets.Make(20, Enums.ISP.LAP), 4, 61234, 4), 8, 123456, 4);
                lp[3] = 9; lp[12] = 2; lp[17] = (byte)Enums.PEN_TYPE.DRIVE_THROUGH_VALID; lp[18] = 1;
                s.Host.Send(lp);
                // Split time goes at offset 4, split number 2 at byte 12 and a 30-second penalty
                // at 13.
                byte[] spx = Packets.Put(Packets.Make(16, Enums.ISP.SPX), 4, 30500, 4);
                spx[3] = 9; spx[12] = 2; spx[13] = (byte)Enums.PEN_TYPE.SECONDS_30;
                s.Host.Send(spx);
                // 300000 ms is the five minutes asserted below. Byte 14 holds the confirmation
                // mask and 16 the five laps; a 45-second penalty alone does not disqualify.
                byte[] fin = Packets.Put(Packets.Make(20, Enums.ISP.FIN), 4, 300000, 4);
                fin[3] = 9; fin[13] = 2; fin[14] = (byte)(Enums.RES_CONF.CONFIRMED | Enums.RES_CONF.PENALTY_45); fin[16] = 5;
                s.Host.Send(fin);
                // Username goes at byte 4, car at 60 and total time at 64. DID_NOT_PIT in byte 74
                // disqualifies, byte 81 gives 2 results and 82 gives 45 penalty seconds.
                byte[] res = Packets.Text(Packets.Text(Packets.Make(84, Enums.ISP.RES), 4, "eve"), 60, "XRT");
                Packets.Put(res, 64, 310000, 4);
                res[3] = 9; res[74] = (byte)Enums.RES_CONF.DID_NOT_PIT; res[80] = 0; res[81] = 2; res[82] = 45;
                s.Host.Send(res);
                byte[] reo = Packets.Make(36, Enums.ISP.REO);
                // Count 2 goes in byte 3, then the order 9 and 3 from byte 4.
                reo[3] = 2; reo[4] = 9; reo[5] = 3;
                s.Host.Send(reo);
                byte[] nlp = Packets.Put(Packets.Make(16, Enums.ISP.NLP), 4, 300, 2);
                // Node 300 is at offset 4, then lap 4, player 9 and position 1 for the first
                // 6-byte entry; byte 15 gives the second entry's position 2.
                nlp[3] = 2; nlp[6] = 4; nlp[8] = 9; nlp[9] = 1; nlp[14] = 3; nlp[15] = 2;
                s.Host.Send(nlp);
                byte[] mci = Packets.Make(32, Enums.ISP.MCI);
                // One car, with player 9 at byte 8 and a YELLOW state at byte 10, which sets
                // HasYellowFlag.
                mci[3] = 1; mci[8] = 9; mci[9] = 1; mci[10] = (byte)Enums.CAR_STATE.YELLOW;
                // X counts 65536 raw units per unit of the result, so 655360 reads as 10.
                Packets.Put(mci, 12, 65536 * 10, 4);
                // 16384 reads as a speed of 50 at offset 24 and as a heading of 90 at offset 28.
                Packets.Put(mci, 24, 16384, 2);
                Packets.Put(mci, 28, 16384, 2);
                s.Host.Send(mci);
                byte[] pt = Packets.Put(Packets.Make(20, Enums.ISP.PIT), 16, (int)(Enums.PIT_WORK.STOP | Enums.PIT_WORK.SETUP), 4);
                // Laps done 3 go at byte 4, pit stop number 1 at 10 and KNOBBLY at 14, read as the
                // front left tyre. The work mask at 16 holds STOP and SETUP but not REFUEL.
                pt[3] = 9; pt[4] = 3; pt[10] = 1; pt[14] = (byte)Enums.TYRE_TYPE.KNOBBLY;
                s.Host.Send(pt);
                // A pit stop time of 25000 ms reads as 25 seconds.
                s.Host.Send(Packets.Put(new byte[] { 8, (byte)Enums.ISP.PSF, 0, 9, 0, 0, 0, 0 }, 4, 25000, 4));
                // The lane reason STOP_AND_GO reads as IsForStopAndGo.
                s.Host.Send(new byte[] { 8, (byte)Enums.ISP.PLA, 0, 9, (byte)Enums.PIT_REASON.STOP_AND_GO, 0, 0, 0 });
                // The old penalty of 0 in byte 4 reads as none, followed by the new penalty and
                // its reason.
                s.Host.Send(new byte[] { 8, (byte)Enums.ISP.PEN, 0, 9, 0, (byte)Enums.PEN_TYPE.STOP_AND_GO, (byte)Enums.PEN_REASON.SPEEDING, 0 });
                // A 1 in byte 4 means the flag is raised; byte 6 is the obstructed player 4.
                s.Host.Send(new byte[] { 8, (byte)Enums.ISP.FLG, 0, 9, 1, (byte)Enums.RACE_FLAG.BLUE, 4, 0 });
                // CRS for player 9 raises onCarReset.
                s.Host.Send(new byte[] { 4, (byte)Enums.ISP.CRS, 0, 9 });

                Event.PlayerLap l = Session.Wait(lap);
                Assert.Equal(TimeSpan.FromMilliseconds(61234), l.LapTime);
                Assert.Equal(TimeSpan.FromMilliseconds(123456), l.ElapsedTime);
                Assert.Equal(2, l.LapsDone);
                Assert.True(l.PlayerPenalty.IsDriveThrought);
                Event.PlayerSplit sp = Session.Wait(split);
                Assert.Equal(2, sp.SplitNumber);
                Assert.True(sp.PlayerPenalty.Is30Seconds);
                Event.PlayerFinish f = Session.Wait(finish);
                Assert.Equal(TimeSpan.FromMinutes(5), f.TotalRaceTime);
                Assert.True(f.ResultConfirmed.IsPositionConfirmed && f.ResultConfirmed.IsPenalty45Seconds && !f.ResultConfirmed.IsDisqualified);
                Assert.Equal(5, f.LapsDone);
                Event.RaceResults r = Session.Wait(result);
                Assert.Equal("eve", r.UserName);
                Assert.Equal("XRT", r.CarName);
                Assert.Equal(TimeSpan.FromMilliseconds(310000), r.TotalRaceTime);
                Assert.True(r.ResultConfirmed.IsDisqualified);
                Assert.Equal(2, r.TotalResults);
                Assert.Equal(45, r.PenaltySeconds);
                Event.RaceReorder o = Session.Wait(order);
                Assert.Equal(2, o.NumPlayers);
                Assert.Equal(new byte[] { 9, 3 }, new[] { o.PlayerIDs[0], o.PlayerIDs[1] });
                Event.NodeLap n = Session.Wait(nodes);
                Assert.Equal(2, n.NumPlayers);
                Assert.Equal(300, n.CarInfo[0].Node);
                Assert.Equal(4, n.CarInfo[0].Lap);
                Assert.Equal(9, n.CarInfo[0].PlayerID);
                Assert.Equal(2, n.CarInfo[1].Position);
                Event.MultiCar m = Session.Wait(cars);
                Assert.Equal(1, m.NumCars);
                Assert.Equal(9, m.CompCars[0].PlayerID);
                Assert.True(m.CompCars[0].CarInfo.HasYellowFlag);
                Assert.Equal(10f, m.CompCars[0].Location.X);
                Assert.Equal(50f, m.CompCars[0].Speed);
                Assert.Equal(90f, m.CompCars[0].Heading);
                Event.PitStart ps = Session.Wait(pit);
                Assert.Equal(3, ps.LapsDone);
                Assert.Equal(1, ps.PitstopNumber);
                Assert.Equal(Enums.TYRE_TYPE.KNOBBLY, ps.CarTyre.FrontLeft);
                Assert.True(ps.PitWork.PitStop && ps.PitWork.SetupChange && !ps.PitWork.CarRefuel);
                Assert.Equal(TimeSpan.FromSeconds(25), Session.Wait(pitDone).PitstopTime);
                Assert.True(Session.Wait(lane).PitlaneReason.IsForStopAndGo);
                Event.PlayerPenalty pen = Session.Wait(penalty);
                Assert.True(pen.OldPenalty.IsNone && pen.NewPenalty.IsStopAndGo && pen.PenaltyReason.IsForSpeedingInPits);
                Event.CarRaceFlag fl = Session.Wait(flag);
                Assert.True(fl.FlagRaised && fl.RaceFlag.IsBlue);
                Assert.Equal(4, fl.ObstructedPlayerID);
                Assert.Equal(9, Session.Wait(reset).PlayerID);
            }
        }

        [Fact]
        public void MessagesAndVotes()
        {
            using (Session s = new Session().Open())
            {
                var message = new TaskCompletionSource<Event.Message>();
                var info = new TaskCompletionSource<Event.InSimInfo>();
                var notify = new TaskCompletionSource<Event.VoteNofify>();
                var action = new TaskCompletionSource<Event.VoteAction>();
                var cancelled = new TaskCompletionSource<bool>();
                s.Conn.onMessage += (c, e) => message.TrySetResult(e);
                s.Conn.onInSimInfo += (c, e) => info.TrySetResult(e);
                s.Conn.onVoteNotify += (c, e) => notify.TrySetResult(e);
                s.Conn.onVoteAction += (c, e) => action.TrySetResult(e);
                s.Conn.onVoteCancelled += c => cancelled.TrySetResult(true);

                // The prefix "^7Ivan : " is 9 characters, so the text start of 9 in byte 7 puts
                // MessageText right after it. Bytes 4 to 6 give connection 3, player 9 and the
                // USER type.
                byte[] mso = Packets.Text(Packets.Make(136, Enums.ISP.MSO), 8, "^7Ivan : ^C\xcf\xf0\xe8\xe2\xe5\xf2");
                mso[4] = 3; mso[5] = 9; mso[6] = (byte)Enums.MES_TYPE.USER; mso[7] = 9;
                s.Host.Send(mso);
                byte[] iii = Packets.Text(Packets.Make(72, Enums.ISP.III), 8, "hidden");
                iii[4] = 3;
                s.Host.Send(iii);
                // Connection 3 raises a RESTART vote.
                s.Host.Send(new byte[] { 8, (byte)Enums.ISP.VTN, 0, 0, 3, (byte)Enums.VOTE_TYPE.RESTART, 0, 0 });
                // The VTA action sits in byte 4 of the SMALL.
                s.Host.Send(new byte[] { 8, (byte)Enums.ISP.SMALL, 0, (byte)Enums.SMALL.VTA, (byte)Enums.VOTE_TYPE.END_RACE, 0, 0, 0 });
                // The bare TINY VTC raises onVoteCancelled with no data.
                s.Host.Send(new byte[] { 4, (byte)Enums.ISP.TINY, 0, (byte)Enums.TINY.VTC });

                Event.Message m = Session.Wait(message);
                Assert.Equal(3, m.ConnectionID);
                Assert.True(m.MessageType.IsUser);
                // MessageFull and MessageText are converted from the escaped code page, while
                // MessageTextRaw keeps the escape and bytes as sent.
                Assert.Equal("^7Ivan : \u041f\u0440\u0438\u0432\u0435\u0442", m.MessageFull);
                Assert.Equal("\u041f\u0440\u0438\u0432\u0435\u0442", m.MessageText);
                Assert.Equal("^C\xcf\xf0\xe8\xe2\xe5\xf2", m.MessageTextRaw);
                Event.InSimInfo i = Session.Wait(info);
                Assert.Equal(3, i.ConnectionID);
                Assert.Equal("hidden", i.InfoMessage);
                Event.VoteNofify vn = Session.Wait(notify);
                Assert.Equal(3, vn.ConnectionID);
                Assert.True(vn.VoteRaised.IsRestart);
                Assert.True(Session.Wait(action).VoteRaised.IsEndRace);
                Session.Wait(cancelled);
            }
        }

        [Fact]
        public void Autocross()
        {
            using (Session s = new Session().Open())
            {
                var axi = new TaskCompletionSource<Event.AutoXInfo>();
                var axo = new TaskCompletionSource<Event.AutoXObject>();
                var cleared = new TaskCompletionSource<bool>();
                s.Conn.onAutoXInfo += (c, e) => axi.TrySetResult(e);
                s.Conn.onAutoXObject += (c, e) => axo.TrySetResult(e);
                s.Conn.onAutoXCleared += c => cleared.TrySetResult(true);

                // GetAutoX asks with a TINY AXI whose request id is non-zero.
                s.Conn.GetAutoX();
                Assert.NotEqual(0, s.Received(Enums.ISP.TINY, (int)Enums.TINY.AXI)[2]);
                // Layout name goes at byte 8, object count 300 at offset 6, and byte 5 holds the 4
                // checkpoints.
                byte[] info = Packets.Put(Packets.Text(Packets.Make(40, Enums.ISP.AXI), 8, "slalom"), 6, 300, 2);
                info[4] = 1; info[5] = 4;
                s.Host.Send(info);
                // AXO for player 9 raises onAutoXObject; a TINY AXC then raises onAutoXCleared.
                s.Host.Send(new byte[] { 4, (byte)Enums.ISP.AXO, 0, 9 });
                s.Host.Send(new byte[] { 4, (byte)Enums.ISP.TINY, 0, (byte)Enums.TINY.AXC });

                Event.AutoXInfo a = Session.Wait(axi);
                Assert.Equal("slalom", a.LayoutName);
                Assert.Equal(4, a.NumCheckPoints);
                Assert.Equal(300, a.NumObjects);
                Assert.Equal(9, Session.Wait(axo).PlayerID);
                Session.Wait(cleared);
            }
        }

        [Fact]
        public void DataOverUdp()
        {
            using (Session s = new Session().Open())
            {
                var cars = new TaskCompletionSource<Event.MultiCar>();
                var nodes = new TaskCompletionSource<Event.NodeLap>();
                var gauge = new TaskCompletionSource<Event.OutGaugeData>();
                var sim = new TaskCompletionSource<Event.OutSimData>();
                s.Conn.onMultiCar += (c, e) => cars.TrySetResult(e);
                s.Conn.onNodeLap += (c, e) => nodes.TrySetResult(e);
                s.Conn.onOutGaugeData += (c, e) => gauge.TrySetResult(e);
                s.Conn.onOutSimData += (c, e) => sim.TrySetResult(e);

                byte[] mci = Packets.Make(60, Enums.ISP.MCI);
                // A 60-byte MCI holds two 28-byte entries from offset 4, which puts the player ids
                // at bytes 8 and 36.
                mci[3] = 2; mci[8] = 9; mci[36] = 3;
                // The MCI and NLP layouts over UDP match those read over TCP in RaceProgress.
                s.Host.SendUdp(mci);
                byte[] nlp = Packets.Make(12, Enums.ISP.NLP);
                nlp[3] = 1; nlp[8] = 9;
                s.Host.SendUdp(nlp);
                // OutGauge has no size and type header; its 96 bytes include the trailing id at
                // byte 92, read as 77.
                byte[] og = Packets.Text(new byte[96], 4, "FZR");
                // Gear byte 3 reads as CarGear 2.
                og[10] = 3;
                // The float bits go in through Put as an Int32. Fuel 0.25 at offset 28 reads as 25
                // percent, and throttle 1 at 48 as 100 percent.
                Packets.Put(og, 28, BitConverter.ToInt32(BitConverter.GetBytes(0.25f), 0), 4);
                Packets.Put(og, 44, (int)(Enums.GAUGE_LIGHTS.HANDBRAKE | Enums.GAUGE_LIGHTS.SIGNAL_LEFT), 4);
                Packets.Put(og, 48, BitConverter.ToInt32(BitConverter.GetBytes(1f), 0), 4);
                Packets.Put(og, 92, 77, 4);
                s.Host.SendUdp(og);
                // OutSim keeps position X at offset 52 in the same 65536-per-unit scale as MCI and
                // its heading float at 16. At 64 bytes it has no id, so PacketID is 0.
                byte[] os = Packets.Put(new byte[64], 52, 65536 * 3, 4);
                Packets.Put(os, 16, BitConverter.ToInt32(BitConverter.GetBytes(1.5f), 0), 4);
                s.Host.SendUdp(os);

                Event.MultiCar m = Session.Wait(cars);
                Assert.Equal(2, m.NumCars);
                Assert.Equal(new byte[] { 9, 3 }, new[] { m.CompCars[0].PlayerID, m.CompCars[1].PlayerID });
                Assert.Equal(9, Session.Wait(nodes).CarInfo[0].PlayerID);
                Event.OutGaugeData g = Session.Wait(gauge);
                Assert.Equal("FZR", g.CarName);
                Assert.Equal(2, g.CarGear);
                Assert.Equal(25f, g.FuelPercentage);
                Assert.Equal(100f, g.ThrottlePercentage);
                Assert.True(g.ShowLights.IsHandbrake && g.ShowLights.IsSignalLeft && !g.ShowLights.IsSignalRight);
                Assert.Equal(77, g.PacketID);
                Event.OutSimData o = Session.Wait(sim);
                Assert.Equal(1.5f, o.Heading);
                Assert.Equal(3f, o.Position.X);
                Assert.Equal(0, o.PacketID);
                // 60 + 12 + 96 + 64 = 232 bytes, with all four datagrams counted as UDP reads.
                Assert.Equal(60 + 12 + 96 + 64, s.Conn.BytesReadUDP);
            }
        }
    }
}
