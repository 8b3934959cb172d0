/*
 * Builds outgoing binary packets as byte arrays, with one static method per packet kind. Each
 * builder writes the total length in byte 0 and the packet type from Enums.ISP in byte 1, zeroes
 * spare bytes, and fills the rest at fixed offsets. Sixteen-bit values are laid out low byte first
 * by splitting with % 256 and / 256; 32-bit values and floats go through BitConverter. Text and
 * name fields are copied from byte arrays the caller has already encoded and are cut to a fixed
 * width. The TINY_ and SMALL_ helpers wrap IS_TINY and IS_SMALL with a fixed subtype, and some
 * builders draw request numbers from the shared ReqI counter.
 */
using System;
using System.Text;

namespace LiveForSpeed.InSim.Garnelin
{
    public class Encoder
    {
        /// <summary>
        /// Backing counter for ReqI. It is static, so every caller of this class shares one
        /// sequence.
        /// </summary>
        static private byte reqI = 0;

        /// <summary>
        /// Each read advances the counter before returning it, so successive reads yield 1, 2, …
        /// 255 and then 1 again, never 0. Two reads never return the same number back to back.
        /// Example: after the counter reaches 255, the next read returns 1.
        /// </summary>
        static private byte ReqI
        {
            get
            {
                if (reqI == 255)
                    reqI = 1;
                else
                    reqI += 1;

                return reqI;
            }
        }

        /// <summary>
        /// Four-byte packet whose request number comes from the caller, so each helper below
        /// chooses between 0 and a fresh value from ReqI.
        /// </summary>
        public static byte[] IS_TINY(byte ReqI, byte SubT)
        {
            Byte[] packet = new Byte[4];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.TINY;
            packet[2] = ReqI;
            packet[3] = SubT;
            return packet;
        }

        /// <summary>
        /// Eight bytes: the same four-byte header as IS_TINY, then Uval in bytes 4 to 7 in
        /// BitConverter's byte order, which is little-endian on the usual platforms.
        /// </summary>
        public static byte[] IS_SMALL(byte ReqI, byte SubT, uint Uval)
        {
            Byte[] packet = new Byte[8];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.SMALL;
            packet[2] = ReqI;
            packet[3] = SubT;
            Array.Copy(BitConverter.GetBytes(Uval), 0, packet, 4, 4);
            return packet;
        }

        public static byte[] IS_ISI(UInt16 UDPPort, UInt16 Flags, byte Prefix, UInt16 Interval, Byte[] Admin, Byte[] IName)
        {
            Byte[] packet = new Byte[44];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.ISI;
            // Draws a new number from the shared counter instead of taking one as a parameter,
            // advancing the sequence seen by every other user.
            packet[2] = ReqI;
            packet[3] = 0; // Spare
            // Splits the value low byte first. Example: UDPPort 29999 gives 29999 % 256 = 47 in
            // byte 4 and 29999 / 256 = 117 in byte 5.
            packet[4] = (Byte)(UDPPort % 256);
            packet[5] = (Byte)(UDPPort / 256);
            packet[6] = (Byte)(Flags % 256);
            packet[7] = (Byte)(Flags / 256);
            packet[8] = 0; // Spare
            packet[9] = Prefix;
            packet[10] = (Byte)(Interval % 256);
            packet[11] = (Byte)(Interval / 256);
            // Admin fills bytes 12 to 27 and IName fills bytes 28 to 43. Longer arrays are cut at
            // 16 bytes, and shorter ones leave the remaining bytes zero, so a full 16-byte value
            // has no zero after it.
            Array.Copy(Admin, 0, packet, 12, Math.Min(16, Admin.Length));
            Array.Copy(IName, 0, packet, 28, Math.Min(16, IName.Length));
            return packet;
        }

        public static byte[] IS_MST(Byte[] Msg)
        {
            Byte[] packet = new Byte[68];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.MST;
            packet[2] = 0;
            packet[3] = 0; // Spare
            // Copies at most 63 bytes into offsets 4 to 66, so byte 67 stays zero and ends the
            // text even when Msg is longer.
            Array.Copy(Msg, 0, packet, 4, Math.Min(63, Msg.Length));
            return packet;
        }

        public static byte[] IS_MSX(Byte[] Msg)
        {
            Byte[] packet = new Byte[100];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.MSX;
            packet[2] = 0;
            packet[3] = 0; // Spare
            // Caps the copy at 95 bytes into offsets 4 to 98, so the last byte, 99, always stays
            // zero.
            Array.Copy(Msg, 0, packet, 4, Math.Min(95, Msg.Length));
            return packet;
        }

        public static byte[] IS_MSL(byte Sound, Byte[] Msg)
        {
            Byte[] packet = new Byte[132];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.MSL;
            packet[2] = 0;
            // Byte 3 carries the sound value rather than a spare byte; the 127-byte cap keeps byte
            // 131 zero.
            packet[3] = Sound;
            Array.Copy(Msg, 0, packet, 4, Math.Min(127, Msg.Length));
            return packet;
        }

        public static byte[] IS_MTC(byte UCID, byte PLID, Byte[] Msg)
        {
            Byte[] packet = new Byte[72];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.MTC;
            packet[2] = 0;
            packet[3] = 0; // Spare
            // Addressing comes first in bytes 4 and 5. The text starts at byte 8, and the 63-byte
            // cap leaves byte 71 zero.
            packet[4] = UCID;
            packet[5] = PLID;
            packet[6] = 0; // Spare
            packet[7] = 0; // Spare
            Array.Copy(Msg, 0, packet, 8, Math.Min(63, Msg.Length));
            return packet;
        }

        public static byte[] IS_SCH(byte CharB, byte Flags)
        {
            Byte[] packet = new Byte[8];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.SCH;
            packet[2] = 0;
            packet[3] = 0; // Spare
            packet[4] = CharB;
            packet[5] = Flags;
            packet[6] = 0; // Spare
            packet[7] = 0; // Spare
            return packet;
        }

        public static byte[] IS_SFP(UInt16 Flag, byte OffOn)
        {
            Byte[] packet = new Byte[8];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.SFP;
            packet[2] = 0;
            packet[3] = 0; // Spare
            // Same low-then-high split as the other 16-bit fields; OffOn then takes byte 6 as a
            // single byte.
            packet[4] = (Byte)(Flag % 256);
            packet[5] = (Byte)(Flag / 256);
            packet[6] = OffOn;
            packet[7] = 0; // Spare
            return packet;
        }

        public static byte[] IS_SCC(byte ViewPLID, byte InGameCam)
        {
            Byte[] packet = new Byte[8];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.SCC;
            packet[2] = 0;
            packet[3] = 0; // Spare
            packet[4] = ViewPLID;
            packet[5] = InGameCam;
            packet[6] = 0; // Spare
            packet[7] = 0; // Spare
            return packet;
        }

        /// <summary>
        /// Pos must hold at least three elements, written as 32-bit ints for x, y and z in bytes 4
        /// to 15. H, P, R, Time and Flags are 16-bit low-high pairs, and FOV is a 4-byte float at
        /// byte 24.
        /// </summary>
        public static byte[] IS_CPP(Int32[] Pos, UInt16 H, UInt16 P, UInt16 R, byte ViewPLID, byte InGameCam, Single FOV, UInt16 Time, UInt16 Flags)
        {
            Byte[] packet = new Byte[32];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.CPP;
            packet[2] = 0;
            packet[3] = 0; // Spare
            Array.Copy(BitConverter.GetBytes(Pos[0]), 0, packet, 4, 4);
            Array.Copy(BitConverter.GetBytes(Pos[1]), 0, packet, 8 /* y */, 4);
            Array.Copy(BitConverter.GetBytes(Pos[2]), 0, packet, 12 /* z */, 4);
            packet[16] = (Byte)(H % 256);
            packet[17] = (Byte)(H / 256);
            packet[18] = (Byte)(P % 256);
            packet[19] = (Byte)(P / 256);
            packet[20] = (Byte)(R % 256);
            packet[21] = (Byte)(R / 256);
            packet[22] = ViewPLID;
            packet[23] = InGameCam;
            Array.Copy(BitConverter.GetBytes(FOV), 0, packet, 24, 4);
            packet[28] = (Byte)(Time % 256);
            packet[29] = (Byte)(Time / 256);
            packet[30] = (Byte)(Flags % 256);
            packet[31] = (Byte)(Flags / 256);
            return packet;
        }

        /// <summary>
        /// Writes four 32-bit ints through BitConverter into bytes 4 to 19 in argument order;
        /// nothing else follows.
        /// </summary>
        public static byte[] IS_MOD(Int32 Bits16, Int32 RR, Int32 Width, Int32 Height)
        {
            Byte[] packet = new Byte[20];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.MOD;
            packet[2] = 0;
            packet[3] = 0; // Spare
            Array.Copy(BitConverter.GetBytes(Bits16), 0, packet, 4, 4);
            Array.Copy(BitConverter.GetBytes(RR), 0, packet, 8, 4);
            Array.Copy(BitConverter.GetBytes(Width), 0, packet, 12, 4);
            Array.Copy(BitConverter.GetBytes(Height), 0, packet, 16, 4);
            return packet;
        }

        public static byte[] IS_REO(byte[] PLID)
        {
            Byte[] packet = new Byte[36];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.REO;
            packet[2] = 0;
            // Byte 3 holds PLID.Length. Up to 32 IDs are copied from byte 4, and any unused slots
            // stay zero.
            packet[3] = (Byte)PLID.Length;
            Array.Copy(PLID, 0, packet, 4, Math.Min(PLID.Length, 32));
            return packet;
        }

        /// <summary>
        /// The request-number slot at byte 2 is left zero, SubT goes in byte 3, and UCID and
        /// ClickID follow.
        /// </summary>
        public static byte[] IS_BFN(byte SubT, byte UCID, byte ClickID)
        {
            Byte[] packet = new Byte[8];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.BFN;
            packet[2] = 0; // Spare
            packet[3] = SubT;
            packet[4] = UCID;
            packet[5] = ClickID;
            packet[6] = 0; // Spare
            packet[7] = 0; // Spare
            return packet;
        }

        public static byte[] IS_BTN(byte UCID, byte ClickID, byte Inst, byte BStyle, byte TypeIn, byte L, byte T, byte W, byte H, Byte[] Text)
        {
            // Rounds the text length up to a multiple of four. Example: 5 bytes gives (5 / 4 + 1)
            // * 4 = 8; 8 stays 8; 0 stays 0, so an empty text produces a bare 12-byte header.
            int TextLength = ((Text.Length) % 4) == 0 ? Text.Length : (Text.Length / 4 + 1) * 4;

            // The header is 12 bytes and the text area is capped at 240, so the packet is 12 to
            // 252 bytes and its length still fits in byte 0. Padding bytes after the text stay
            // zero.
            Byte[] packet = new Byte[12 + Math.Min(240, TextLength)];
            packet[0] = (Byte)packet.Length;
            packet[1] = (Byte)Enums.ISP.BTN;
            // Draws its request number from the shared ReqI counter, as IS_ISI does, so each
            // button sent advances the sequence.
            packet[2] = ReqI;
            packet[3] = UCID;
            packet[4] = ClickID;
            packet[5] = Inst;
            packet[6] = BStyle;
            packet[7] = TypeIn;
            packet[8] = L;
            packet[9] = T;
            packet[10] = W;
            packet[11] = H;
            // Copies the unpadded text, cut at 240 bytes; the rounded length only sized the array.
            Array.Copy(Text, 0, packet, 12, Math.Min(240, Text.Length));
            return packet;
        }

        /// <summary>
        /// NONE, CLOSE and VTC pass 0 as the request number. The other TINY_ helpers each take a
        /// fresh value from ReqI, advancing the shared counter on every call.
        /// </summary>
        public static byte[] TINY_NONE()
        {
            return IS_TINY(0, (Byte)Enums.TINY.NONE);
        }
        public static byte[] TINY_VER()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.VER);
        }
        public static byte[] TINY_CLOSE()
        {
            return IS_TINY(0, (Byte)Enums.TINY.CLOSE);
        }
        public static byte[] TINY_PING()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.PING);
        }
        public static byte[] TINY_SCP()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.SCP);
        }
        public static byte[] TINY_SST()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.SST);
        }
        public static byte[] TINY_GTH()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.GTH);
        }
        public static byte[] TINY_ISM()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.ISM);
        }
        public static byte[] TINY_NCN()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.NCN);
        }
        public static byte[] TINY_NPL()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.NPL);
        }
        public static byte[] TINY_RES()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.RES);
        }
        public static byte[] TINY_NLP()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.NLP);
        }
        public static byte[] TINY_MCI()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.MCI);
        }
        public static byte[] TINY_REO()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.REO);
        }
        public static byte[] TINY_RST()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.RST);
        }
        public static byte[] TINY_AXI()
        {
            return IS_TINY(ReqI, (Byte)Enums.TINY.AXI);
        }
        public static byte[] TINY_VTC()
        {
            return IS_TINY(0, (Byte)Enums.TINY.VTC);
        }
        /// <summary>
        /// Each SMALL_ helper sends request number 0 and puts its argument unchanged in the 32-bit
        /// value field at bytes 4 to 7.
        /// </summary>
        public static byte[] SMALL_SSP(uint interval)
        {
            return IS_SMALL(0, (Byte)Enums.SMALL.SSP, interval);
        }
        public static byte[] SMALL_SSG(uint interval)
        {
            return IS_SMALL(0, (Byte)Enums.SMALL.SSG, interval);
        }
        public static byte[] SMALL_TMS(uint stop)
        {
            return IS_SMALL(0, (Byte)Enums.SMALL.TMS, stop);
        }
        public static byte[] SMALL_STP(uint number)
        {
            return IS_SMALL(0, (Byte)Enums.SMALL.STP, number);
        }
        public static byte[] SMALL_NLI(uint interval)
        {
            return IS_SMALL(0, (Byte)Enums.SMALL.NLI, interval);
        }
    }
}
