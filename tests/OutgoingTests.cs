/*
 * Drives a connected Session's Connection through each outgoing command and checks the raw InSim
 * packets the host side of the Session received, byte by byte at fixed offsets. Session.Open
 * yields a Connection (s.Conn) and a host (s.Host); Received(type[, subtype]) returns a packet of
 * that type, while Host.WaitFor picks a packet by predicate when several of one type were sent.
 * The camera and button tests also push packets back through Host.Send and wait on
 * TaskCompletionSource objects completed by Connection events, so they check both encoding and
 * decoding.
 */
using System;
using System.Threading.Tasks;
using LiveForSpeed.InSim.Garnelin;
using Xunit;

namespace LiveForSpeed.InSim.Garnelin.Tests
{
    /// <summary>
    /// Commands sent through Connection, checked as the bytes that the host stand-in received.
    /// </summary>
    public class OutgoingTests
    {
        /// <summary>
        /// Copies length bytes from offset so a packet region can be compared with Assert.Equal as
        /// one array.
        /// </summary>
        static byte[] Slice(byte[] p, int offset, int length)
        {
            return Decoder.GetBytes(p, offset, length);
        }

        [Fact]
        public void MessagesAndKeys()
        {
            using (Session s = new Session().Open())
            {
                // Completed from onConnectionClose, so the test can wait for the close that
                // InSimClose causes instead of ending before it.
                TaskCompletionSource<bool> closed = new TaskCompletionSource<bool>();
                s.Conn.onConnectionClose += c => closed.TrySetResult(true);
                s.Conn.SendTyped("/msg");
                // A byte array is sent as it stands, and the MST check below expects these exact
                // three bytes at offset 4.
                s.Conn.SendTyped(new byte[] { 0x5E, 0x45, 0x9A });
                s.Conn.SendExtended("long text");
                s.Conn.SendToLocal("local");
                s.Conn.SendToLocal(Enums.MSG_SOUND.ERROR, "error");
                s.Conn.SendToConnection(5, "to connection");
                s.Conn.SendToPlayer(9, "to player");
                s.Conn.SendCharacter('V', Enums.EXT_MODIF.CTRL);
                s.Conn.SetStateFlag(Enums.GAME_SET.SOUND_MUTE, true);
                s.Conn.SetScreenMode(32, 60, 1024, 768);
                s.Conn.SetReorder(new byte[] { 9, 3, 5 });
                s.Conn.InSimOpen("pw", "other", Enums.HOST_INIT.KEEP_COLOURS, '#', TimeSpan.FromMilliseconds(200), 1234);
                s.Conn.InSimClose();

                // InSimClose must show up as a TINY packet whose subtype is CLOSE.
                s.Received(Enums.ISP.TINY, (int)Enums.TINY.CLOSE);
                // MST is 68 bytes long, and the text starts at offset 4 with a zero after it:
                // "/msg" becomes 47, 109, 115, 103, 0.
                Assert.Equal(new byte[] { 68, (byte)Enums.ISP.MST, 0, 0, 47, 109, 115, 103, 0 }, Slice(s.Received(Enums.ISP.MST), 0, 9));
                // Two MST packets were sent, so this one is found by its payload bytes rather than
                // by type alone.
                Assert.NotNull(s.Host.WaitFor(p => p[1] == (byte)Enums.ISP.MST && p[4] == 0x5E && p[5] == 0x45 && p[6] == 0x9A, 0));
                byte[] msx = s.Received(Enums.ISP.MSX);
                // MSX is 100 bytes: a 4-byte header and a 96-byte text field.
                Assert.Equal(100, msx[0]);
                Assert.Equal("long text", Strings.GetString(Slice(msx, 4, 96)));
                byte[] local = s.Received(Enums.ISP.MSL);
                // MSL is 132 bytes, with 128 bytes of text from offset 4, and byte 3 holds the
                // sound, which is zero for the plain SendToLocal.
                Assert.Equal(new byte[] { 132, (byte)Enums.ISP.MSL, 0, 0 }, Slice(local, 0, 4));
                Assert.Equal("local", Strings.GetString(Slice(local, 4, 128)));
                Assert.NotNull(s.Host.WaitFor(p => p[1] == (byte)Enums.ISP.MSL && p[3] == (byte)Enums.MSG_SOUND.ERROR, 0));
                byte[] toConnection = s.Received(Enums.ISP.MTC);
                // MTC is 72 bytes; SendToConnection puts connection 5 in byte 4 and zero in byte
                // 5, and the text occupies 64 bytes from offset 8.
                Assert.Equal(new byte[] { 72, (byte)Enums.ISP.MTC, 0, 0, 5, 0 }, Slice(toConnection, 0, 6));
                Assert.Equal("to connection", Strings.GetString(Slice(toConnection, 8, 64)));
                // SendToPlayer fills the other slot: byte 4 is zero and byte 5 is player 9.
                Assert.NotNull(s.Host.WaitFor(p => p[1] == (byte)Enums.ISP.MTC && p[4] == 0 && p[5] == 9, 0));
                // SCH carries the character 'V' (86) in byte 4 and the modifier flag in byte 5.
                Assert.Equal(new byte[] { 8, (byte)Enums.ISP.SCH, 0, 0, 86, 2, 0, 0 }, s.Received(Enums.ISP.SCH));
                // The flag goes into a little-endian word at offsets 4 and 5, and byte 6 is 1
                // because the state is set on.
                Assert.Equal(new byte[] { 8, (byte)Enums.ISP.SFP, 0, 0, 0, 16, 1, 0 }, s.Received(Enums.ISP.SFP));
                byte[] mode = s.Received(Enums.ISP.MOD);
                Assert.Equal(20, mode[0]);
                // MOD is 20 bytes: four little-endian ints from offset 4, holding the arguments in
                // call order.
                Assert.Equal(new[] { 32, 60, 1024, 768 }, new[] { BitConverter.ToInt32(mode, 4), BitConverter.ToInt32(mode, 8), BitConverter.ToInt32(mode, 12), BitConverter.ToInt32(mode, 16) });
                // REO is 36 bytes; byte 3 holds the count (3), then the player IDs in the given
                // order, followed by zero padding.
                Assert.Equal(new byte[] { 36, (byte)Enums.ISP.REO, 0, 3, 9, 3, 5, 0 }, Slice(s.Received(Enums.ISP.REO), 0, 8));
                // Selected by the first character of the name "other" at offset 28, to tell this
                // ISI apart from any other ISI the host received.
                byte[] isi = s.Host.WaitFor(p => p[1] == (byte)Enums.ISP.ISI && p[28] == (byte)'o', 0);
                Assert.Equal(new byte[] { 44, (byte)Enums.ISP.ISI }, Slice(isi, 0, 2));
                // Offsets 4 to 11 hold the port 1234 as little-endian 210, 4 (4 × 256 + 210), the
                // KEEP_COLOURS flag, a zero byte, the prefix '#' (35) and the interval of 200 ms
                // as 200, 0.
                Assert.Equal(new byte[] { 210, 4, 8, 0, 0, 35, 200, 0 }, Slice(isi, 4, 8));
                Assert.Equal("pw", Strings.GetString(Slice(isi, 12, 16)));
                Assert.Equal("other", Strings.GetString(Slice(isi, 28, 16)));
                // Blocks until onConnectionClose has fired.
                Session.Wait(closed);
            }
        }

        [Fact]
        public void Camera()
        {
            using (Session s = new Session().Open())
            {
                // Each event source is completed only once through TrySetResult, so any later
                // events of the same kind are ignored.
                var position = new TaskCompletionSource<Event.CameraPosition>();
                var changed = new TaskCompletionSource<Event.CameraChanged>();
                s.Conn.onCameraPosition += (c, e) => position.TrySetResult(e);
                s.Conn.onCameraChanged += (c, e) => changed.TrySetResult(e);

                s.Conn.SetCarCamera(9, Enums.CAM_VIEW.DRIVER_VIEW);
                // SCC carries player 9 in byte 4 and the view in byte 5.
                Assert.Equal(new byte[] { 8, (byte)Enums.ISP.SCC, 0, 0, 9, 3, 0, 0 }, s.Received(Enums.ISP.SCC));

                Camera cam = new Camera(1, new Vector(1.5f, -2f, 10f));
                cam.GoToNormalMode(9, Enums.CAM_VIEW.HELICOPTER);
                cam.GoToShiftMode();
                cam.UseViewOverride(90f, 45f, 0f);
                cam.FieldOfVision = 70f;
                cam.MoveTime = TimeSpan.FromMilliseconds(500);
                s.Conn.SetCameraPosition(cam);
                byte[] cpp = s.Received(Enums.ISP.CPP);
                Assert.Equal(32, cpp[0]);
                // Positions are scaled by 65536: 1.5 → 98304, -2 → -131072, 10 → 655360.
                Assert.Equal(new[] { 98304, -131072, 655360 }, new[] { BitConverter.ToInt32(cpp, 4), BitConverter.ToInt32(cpp, 8), BitConverter.ToInt32(cpp, 12) });
                // Angles map 360 degrees onto 65536: a heading of 90 gives 16384 and a pitch of 45
                // gives 8192.
                Assert.Equal(new[] { 16384, 8192, 0 }, new int[] { BitConverter.ToUInt16(cpp, 16), BitConverter.ToUInt16(cpp, 18), BitConverter.ToUInt16(cpp, 20) });
                Assert.Equal(new byte[] { 9, (byte)Enums.CAM_VIEW.HELICOPTER }, Slice(cpp, 22, 2));
                // Field of view is a raw float, while the move time is whole milliseconds in a
                // ushort at offset 28.
                Assert.Equal(70f, BitConverter.ToSingle(cpp, 24));
                Assert.Equal(500, BitConverter.ToUInt16(cpp, 28));
                // The two flag bits set by GoToShiftMode and UseViewOverride are combined in the
                // state word at offset 30.
                Assert.Equal(8 | 8192, BitConverter.ToUInt16(cpp, 30));

                s.Conn.SetCameraPosition(new Vector(0f, 0f, 1f), 180f, 0f, 0f, 4, Enums.CAM_VIEW.TV_CAMERA, 60f, TimeSpan.FromSeconds(1), Enums.CAM_STATE.SHIFTU_FOLLOW);
                // Identified by the TV_CAMERA view byte, because an earlier CPP packet is also on
                // the wire.
                byte[] explicitCpp = s.Host.WaitFor(p => p[1] == (byte)Enums.ISP.CPP && p[23] == (byte)Enums.CAM_VIEW.TV_CAMERA, Session.Timeout);
                // Z = 1 becomes 65536, and a heading of 180 becomes 32768.
                Assert.Equal(65536, BitConverter.ToInt32(explicitCpp, 12));
                Assert.Equal(32768, BitConverter.ToUInt16(explicitCpp, 16));
                Assert.Equal(4, explicitCpp[22]);
                Assert.Equal(1000, BitConverter.ToUInt16(explicitCpp, 28));
                // One second is stored as 1000 ms, and the state word holds only the explicitly
                // passed SHIFTU_FOLLOW value.
                Assert.Equal(32, BitConverter.ToUInt16(explicitCpp, 30));

                // The packet just encoded is sent back, so the decoded event must reproduce the
                // Camera values it came from.
                s.Host.Send(cpp);
                // CCH carries player 9 in byte 3 and the view in byte 4.
                s.Host.Send(new byte[] { 8, (byte)Enums.ISP.CCH, 0, 9, (byte)Enums.CAM_VIEW.CUSTOM_VIEW, 0, 0, 0 });
                Event.CameraPosition p1 = Session.Wait(position);
                Assert.Equal(1.5f, p1.Position.X);
                Assert.Equal(-2f, p1.Position.Y);
                Assert.Equal(90f, p1.Heading);
                Assert.Equal(45f, p1.Pitch);
                Assert.Equal(9, p1.ViewedPlayerID);
                Assert.True(p1.CameraView.IsFromHelicopter);
                Assert.Equal(70f, p1.FieldOfVision);
                Assert.Equal(TimeSpan.FromMilliseconds(500), p1.MoveTime);
                // These flags come from the echoed state word 8 | 8192, which has no follow bit
                // set.
                Assert.True(p1.CameraState.IsShiftUNormal && p1.CameraState.IsViewOverride && !p1.CameraState.IsShiftUFollow);
                Event.CameraChanged cc = Session.Wait(changed);
                Assert.Equal(9, cc.PlayerID);
                Assert.True(cc.CameraView.IsCustomView);
            }
        }

        [Fact]
        public void Buttons()
        {
            using (Session s = new Session().Open())
            {
                var click = new TaskCompletionSource<Event.ButtonClick>();
                var typed = new TaskCompletionSource<Event.ButtonType>();
                var function = new TaskCompletionSource<Event.ButtonFunction>();
                s.Conn.onButtonClick += (c, e) => click.TrySetResult(e);
                s.Conn.onButtonType += (c, e) => typed.TrySetResult(e);
                s.Conn.onButtonFunction += (c, e) => function.TrySetResult(e);

                Button plain = new Button(7, "Go", 10, 20, 30, 8, true, Enums.BTN_BACK_COL.DARK, Enums.BTN_TEXT_ALI.LEFT);
                plain.TextColour = Enums.BTN_TEXT_COL.OK;
                plain.AlwaysVisible = true;
                plain.NumChars = 12;
                plain.Initialize = true;
                s.Conn.ButtonShow(5, plain);
                byte[] btn = s.Received(Enums.ISP.BTN);
                // A ReqI of zero would make the host ignore the button, so the request byte must
                // be set.
                Assert.NotEqual(0, btn[2]);
                Assert.Equal(new byte[] { 16, (byte)Enums.ISP.BTN }, Slice(btn, 0, 2));
                // Offsets 3 to 15 hold connection 5, ClickID 7, 128 for AlwaysVisible, the
                // combined style bits, NumChars 12 plus 128 for Initialize, then left, top, width
                // and height and "Go" (71, 111) padded with zeros to a total of 16 bytes.
                Assert.Equal(new byte[] { 5, 7, 128, 4 + 64 + 32 + 8, 12 + 128, 10, 20, 30, 8, 71, 111, 0, 0 }, Slice(btn, 3, 13));

                Button captioned = new Button(8);
                captioned.Text = "text";
                captioned.Caption = "Cap";
                // Passing true addresses every connection, so byte 3 becomes 255.
                s.Conn.ButtonShow(true, captioned);
                byte[] withCaption = s.Host.WaitFor(p => p[1] == (byte)Enums.ISP.BTN && p[4] == 8, Session.Timeout);
                Assert.Equal(24, withCaption[0]);
                // With only a ClickID given, the button takes a position of 90, 98 and a size of
                // 20 × 5.
                Assert.Equal(new byte[] { 255, 8, 0, 0, 0, 90, 98, 20, 5 }, Slice(withCaption, 3, 9));
                // The caption is framed by zero bytes in front of the text, and the 9 bytes are
                // padded to 12, giving a packet of 24.
                Assert.Equal(new byte[] { 0, 67, 97, 112, 0, 116, 101, 120, 116, 0, 0, 0 }, Slice(withCaption, 12, 12));

                s.Conn.ButtonShow(5, 9, false, Enums.BTN_STYLE.TEXT_TITLE | Enums.BTN_STYLE.BACK_LIGHT, 0, 1, 2, 3, 4, "abcd");
                byte[] explicitBtn = s.Host.WaitFor(p => p[1] == (byte)Enums.ISP.BTN && p[4] == 9, Session.Timeout);
                Assert.Equal(new byte[] { 16, (byte)Enums.ISP.BTN }, Slice(explicitBtn, 0, 2));
                // The style flags combine to 17, and "abcd" fills the four text bytes with no
                // terminator, so the packet stays 16 bytes.
                Assert.Equal(new byte[] { 5, 9, 0, 17, 0, 1, 2, 3, 4, 97, 98, 99, 100 }, Slice(explicitBtn, 3, 13));

                s.Conn.ButtonDelete(5, 7);
                Assert.Equal(new byte[] { 8, (byte)Enums.ISP.BFN, 0, 0, 5, 7, 0, 0 }, s.Received(Enums.ISP.BFN));
                s.Conn.ButtonsClear(true);
                // ButtonsClear(true) sends BFN with subtype 1 to connection 255.
                Assert.NotNull(s.Host.WaitFor(p => p[1] == (byte)Enums.ISP.BFN && p[3] == 1 && p[4] == 255, Session.Timeout));

                s.Host.Send(new byte[] { 8, (byte)Enums.ISP.BTC, 0, 5, 7, 0, (byte)(Enums.EXT_CLICK.LEFT | Enums.EXT_CLICK.CTRL), 0 });
                // BTT is built as 104 bytes with "typed" at offset 8, and then connection 5,
                // ClickID 7 and a limit of 12 characters are patched into their header bytes.
                byte[] btt = Packets.Text(Packets.Make(104, Enums.ISP.BTT), 8, "typed");
                btt[3] = 5; btt[4] = 7; btt[6] = 12;
                s.Host.Send(btt);
                s.Host.Send(new byte[] { 8, (byte)Enums.ISP.BFN, 0, (byte)Enums.BTN_FUNC.SHOW_BUTTONS, 5, 0, 0, 0 });

                Event.ButtonClick bc = Session.Wait(click);
                // Values come from BTC bytes 3 and 4, and the click flags come from byte 6.
                Assert.Equal(new byte[] { 5, 7 }, new[] { bc.ConnectionID, bc.ClickID });
                Assert.True(bc.ClickFlag.IsLeftClick && bc.ClickFlag.IsCtrlClick && !bc.ClickFlag.IsRightClick);
                Event.ButtonType bt = Session.Wait(typed);
                Assert.Equal(7, bt.ClickID);
                Assert.Equal(12, bt.MaxCharacters);
                Assert.Equal("typed", bt.TypedText);
                Event.ButtonFunction bf = Session.Wait(function);
                Assert.Equal(5, bf.ConnectionID);
                Assert.True(bf.ButtonFunctions.IsShowing);
            }
        }

        [Fact]
        public void RequestsSendTheirTinyPackets()
        {
            using (Session s = new Session().Open())
            {
                s.Conn.GetVersion();
                s.Conn.GetState();
                s.Conn.GetCamera();
                s.Conn.GetRaceTime();
                s.Conn.GetMultiInfo();
                s.Conn.GetConnections();
                s.Conn.GetPlayers();
                s.Conn.GetResults();
                s.Conn.GetNodeLap();
                s.Conn.GetMutiCar();
                s.Conn.GetOrder();
                s.Conn.GetRaceStart();
                s.Conn.CancelVote();

                // Listed in the same order as the Get calls above, one TINY subtype per call.
                foreach (Enums.TINY request in new[] { Enums.TINY.VER, Enums.TINY.SST, Enums.TINY.SCP, Enums.TINY.GTH, Enums.TINY.ISM, Enums.TINY.NCN,
                    Enums.TINY.NPL, Enums.TINY.RES, Enums.TINY.NLP, Enums.TINY.MCI, Enums.TINY.REO, Enums.TINY.RST })
                {
                    byte[] tiny = s.Received(Enums.ISP.TINY, (int)request);
                    Assert.Equal(4, tiny[0]);
                    // Requests carry a non-zero ReqI so replies can be matched, but CancelVote's
                    // VTC below is sent with ReqI 0.
                    Assert.NotEqual(0, tiny[2]);
                }
                Assert.Equal(0, s.Received(Enums.ISP.TINY, (int)Enums.TINY.VTC)[2]);
            }
        }

        [Fact]
        public void TelemetryAndTimingControl()
        {
            using (Session s = new Session().Open())
            {
                s.Conn.StartOutSim(TimeSpan.FromMilliseconds(100));
                s.Conn.StartOutGauge(TimeSpan.FromMilliseconds(200));
                s.Conn.TimeStop();
                s.Conn.TimeStart();
                s.Conn.TimeStep(TimeSpan.FromMilliseconds(50));
                s.Conn.SetInterval(TimeSpan.FromSeconds(1));

                // The OutSim interval of 100 ms appears as 100 in the value field at offset 4.
                Assert.Equal(new byte[] { 8, (byte)Enums.ISP.SMALL, 0, (byte)Enums.SMALL.SSP, 100, 0, 0, 0 }, s.Received(Enums.ISP.SMALL, (int)Enums.SMALL.SSP));
                Assert.Equal(200u, BitConverter.ToUInt32(s.Received(Enums.ISP.SMALL, (int)Enums.SMALL.SSG), 4));
                // TimeStop sends TMS with value 1, and TimeStart sends another TMS with value 0,
                // which is found by WaitFor.
                Assert.Equal(1u, BitConverter.ToUInt32(s.Received(Enums.ISP.SMALL, (int)Enums.SMALL.TMS), 4));
                Assert.NotNull(s.Host.WaitFor(p => p[1] == (byte)Enums.ISP.SMALL && p[3] == (byte)Enums.SMALL.TMS && p[4] == 0, Session.Timeout));
                // TimeStep is in hundredths of a second: 50 ms gives 5.
                Assert.Equal(5u, BitConverter.ToUInt32(s.Received(Enums.ISP.SMALL, (int)Enums.SMALL.STP), 4));
                // SetInterval stores milliseconds: 1 s gives 1000.
                Assert.Equal(1000u, BitConverter.ToUInt32(s.Received(Enums.ISP.SMALL, (int)Enums.SMALL.NLI), 4));
            }
        }
    }
}
