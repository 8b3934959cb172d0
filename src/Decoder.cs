/*
 * Decodes raw byte buffers into read-only structs: one for each InSim packet layout, plus separate
 * layouts for OutGauge and OutSim. Each struct's constructor takes the whole received packet and
 * reads every field from a fixed offset through the static helpers. The helpers read single bytes,
 * copy byte ranges into new arrays, or convert two or four bytes with BitConverter in the host's
 * byte order. Nothing is shared between calls, and no call order is required. A buffer shorter
 * than the highest offset a constructor reads makes that constructor throw. IS_NLP and IS_MCI cap
 * their counts by the actual length, and the two OUT structs read a trailing ID only at one exact
 * length.
 */
using System;

namespace LiveForSpeed.InSim.Garnelin {
    /// <summary>
    /// Holds only static helpers and nested structs and keeps no state of its own, so each decode
    /// depends only on the buffer passed in.
    /// </summary>
    public class Decoder {
        // Gets a variable number of bytes
        public static byte[] GetBytes(byte[] pak, int fir, int len) {
            byte[] b = new byte[len];
            Array.Copy(pak, fir, b, 0, len);
            return b;
        }
        // Gets a single byte
        public static byte GetByte(byte[] pak, int fir) { 
            // Plain indexing; an offset at or beyond pak.Length throws IndexOutOfRangeException,
            // which is how a too-short packet fails on a byte field.
            return pak[fir];
        }
        // Converts the appropiate bytes to a word
        public static UInt16 GetWord(byte[] pak, int fir) { 
            // Reads pak[fir] and pak[fir + 1] in the host byte order; on a little-endian host the
            // bytes 0x34, 0x12 give 0x1234. Needs fir + 2 <= pak.Length, otherwise BitConverter
            // throws.
            return BitConverter.ToUInt16(pak, fir);
        }
        // Converts the appropiate bytes to a signed word
        public static Int16 GetShort(byte[] pak, int fir) { 
            // Same two bytes as GetWord but read as two's complement, so 0xFF, 0xFF gives -1 here
            // rather than 65535.
            return BitConverter.ToInt16(pak, fir);
        }
        // Converts the appropiate bytes to a 4 byte unsigned integer
        public static UInt32 GetUnsig(byte[] pak, int fir) { 
            // Four bytes from fir in host byte order; needs fir + 4 <= pak.Length.
            return BitConverter.ToUInt32(pak, fir);
        }
        // Converts the appropiate bytes to a 4 byte signed integer
        public static Int32 GetInt(byte[] pak, int fir) { 
            // Signed counterpart of GetUnsig: the bytes 0xFF 0xFF 0xFF 0xFF give -1 here and
            // 4294967295 there.
            return BitConverter.ToInt32(pak, fir);
        }
        // Converts the appropriate bytes to a 4 byte float
        public static float GetFloat(byte[] pak, int fir) { 
            // Reinterprets four bytes as an IEEE single-precision float with no range check, so
            // NaN or infinity pass straight through.
            return BitConverter.ToSingle(pak, fir);
        }

        /* For each packet structure defined in the InSim.txt documentation, create 
         * a corresponding struct within Decoder that is capable of decoding the 
         * type.
         */

        // IS_VER
        public struct IS_VER {
            public readonly byte ReqI;
            /// <summary>
            /// Array fields throughout are fresh copies made by GetBytes, so readonly fixes the
            /// reference but callers can still change the contents.
            /// </summary>
            public readonly byte[] Version;
            public readonly byte[] Product;
            public readonly UInt16 InSimVer;

            /// <summary>
            /// Reads offsets 2 through 19, so the packet needs at least 20 bytes; byte 3 is not
            /// read. Version and Product are raw byte copies with no text decoding or trimming of
            /// padding.
            /// </summary>
            public IS_VER(byte[] packet) {
                ReqI    = Decoder.GetByte(packet, 2);
                Version = Decoder.GetBytes(packet, 4, 8);
                Product = Decoder.GetBytes(packet, 12, 6);
                InSimVer = Decoder.GetWord(packet, 18);
            }
        }

        // SMALL_VTA
        public struct SMALL_VTA {
            public readonly byte ReqI;
            public readonly UInt32 Action;

            /// <summary>
            /// Needs at least 8 bytes; byte 3 is not read, and Action is the unsigned four bytes at
            /// 4 to 7.
            /// </summary>
            public SMALL_VTA(byte[] packet) {
                ReqI   = Decoder.GetByte(packet, 2);
                Action = Decoder.GetUnsig(packet, 4);
            }
        }

        // SMALL_RTP
        public struct SMALL_RTP {
            public readonly byte ReqI;
            public readonly UInt32 Time;

            /// <summary>
            /// Same layout as SMALL_VTA, with the four bytes at 4 read as an unsigned Time.
            /// </summary>
            public SMALL_RTP(byte[] packet) {
                ReqI  = Decoder.GetByte(packet, 2);
                Time  = Decoder.GetUnsig(packet, 4);
            }
        }

        // IS_STA
        public struct IS_STA {
            public readonly byte ReqI;
            public readonly float ReplaySpeed;
            public readonly UInt16 Flags;
            public readonly byte InGameCam;
            public readonly byte ViewPLID;
            /// <summary>
            /// These count fields are declared int but filled from single bytes, so each holds
            /// 0..255.
            /// </summary>
            public readonly int NumP;
            public readonly int NumConns;
            public readonly int NumFinished;
            public readonly byte RaceInProg;
            public readonly int QualMins;
            public readonly int RaceLaps;
            public readonly byte[] Track;
            public readonly byte Weather;
            public readonly byte Wind;

            /// <summary>
            /// Needs 28 bytes. ReplaySpeed is the float at 4 to 7 and Flags the word at 8 and 9.
            /// Bytes 3, 18 and 19 are not read, and Track is the six raw bytes at 20 to 25.
            /// </summary>
            public IS_STA(byte[] packet) {
                ReqI             = Decoder.GetByte(packet, 2);
                ReplaySpeed      = Decoder.GetFloat(packet, 4);
                Flags            = Decoder.GetWord(packet, 8);
                InGameCam        = Decoder.GetByte(packet, 10);
                ViewPLID         = Decoder.GetByte(packet, 11);
                NumP             = Decoder.GetByte(packet, 12);
                NumConns         = Decoder.GetByte(packet, 13);
                NumFinished      = Decoder.GetByte(packet, 14);
                RaceInProg       = Decoder.GetByte(packet, 15);
                QualMins         = Decoder.GetByte(packet, 16);
                RaceLaps         = Decoder.GetByte(packet, 17);
                Track            = Decoder.GetBytes(packet, 20, 6);
                Weather          = Decoder.GetByte(packet, 26);
                Wind             = Decoder.GetByte(packet, 27);
            }
        }

        // IS_CPP - SEND ONLY
        public struct IS_CPP {
            public readonly byte ReqI;
            public readonly Int32 VecX;
            public readonly Int32 VecY;
            public readonly Int32 VecZ;
            /// <summary>
            /// H, P and R are Int32 but filled from unsigned words, so they lie in 0..65535 and are
            /// never negative.
            /// </summary>
            public readonly Int32 H;
            public readonly Int32 P;
            public readonly Int32 R;
            public readonly byte ViewPLID;
            public readonly byte InGameCam;
            public readonly float FOV;
            public readonly Int32 Time;
            public readonly UInt16 Flags;

            /// <summary>
            /// Needs 32 bytes. VecX, VecY and VecZ are full signed four-byte values at 4, 8 and 12,
            /// and FOV is the float at 24. Time is read as an unsigned word at 28, so only 0..65535
            /// reaches the Int32 field.
            /// </summary>
            public IS_CPP(byte[] packet) {
                ReqI         = Decoder.GetByte(packet, 2);
                VecX         = Decoder.GetInt(packet, 4);
                VecY         = Decoder.GetInt(packet, 8);
                VecZ         = Decoder.GetInt(packet, 12);
                H            = Decoder.GetWord(packet, 16);
                P            = Decoder.GetWord(packet, 18);
                R            = Decoder.GetWord(packet, 20);
                ViewPLID     = Decoder.GetByte(packet, 22);
                InGameCam    = Decoder.GetByte(packet, 23);
                FOV          = Decoder.GetFloat(packet, 24);
                Time         = Decoder.GetWord(packet, 28);
                Flags        = Decoder.GetWord(packet, 30);
            }
        }

        // IS_ISM
        public struct IS_ISM {
            public readonly byte ReqI;
            public readonly byte Host;
            public readonly byte[] HName;

            /// <summary>
            /// Needs 40 bytes. Bytes 3 and 5 to 7 are not read, and HName is a fixed 32-byte raw
            /// copy with its padding included.
            /// </summary>
            public IS_ISM(byte[] packet) {
                ReqI   = Decoder.GetByte(packet, 2);
                Host   = Decoder.GetByte(packet, 4);
                HName  = Decoder.GetBytes(packet, 8, 32);
            }
        }

        // IS_MSO
        public struct IS_MSO {
            public readonly byte ReqI;
            public readonly byte UCID;
            public readonly byte PLID;
            public readonly byte UserType;
            /// <summary>
            /// Offset of Txt within Msg, kept in 0..128 by the clamp in the constructor.
            /// </summary>
            public readonly int TextStart;
            public readonly byte[] Msg;
            public readonly byte[] Txt;

            public IS_MSO(byte[] packet) {
                ReqI      = Decoder.GetByte(packet, 2);
                UCID      = Decoder.GetByte(packet, 4);
                PLID      = Decoder.GetByte(packet, 5);
                UserType  = Decoder.GetByte(packet, 6);
                // Clamping to 128 keeps the Txt copy inside the 128-byte message area. With byte 7
                // = 10, Txt is bytes 18 through 135 (118 bytes). With byte 7 = 200, TextStart
                // becomes 128 and Txt is an empty array, instead of a negative length making
                // Array.Copy throw.
                TextStart = Math.Min((int)Decoder.GetByte(packet, 7), 128);
                // Msg always copies the full 128 bytes from 8, so the packet needs at least 136
                // bytes whatever TextStart is; Txt is a second copy of the tail of the same
                // region.
                Msg       = Decoder.GetBytes(packet, 8, 128);
                Txt       = Decoder.GetBytes(packet, 8 + TextStart, 
                                ( 128 - TextStart ));
            }
        }

        // IS_III
        public struct IS_III {
            public readonly byte ReqI;
            public readonly byte UCID;
            public readonly byte PLID;
            public readonly byte[] Msg;

            /// <summary>
            /// Needs 72 bytes. Msg is the fixed 64 bytes at 8 to 71, and bytes 3, 6 and 7 are not
            /// read.
            /// </summary>
            public IS_III(byte[] packet) {
                ReqI     = Decoder.GetByte(packet, 2);
                UCID     = Decoder.GetByte(packet, 4);
                PLID     = Decoder.GetByte(packet, 5);
                Msg      = Decoder.GetBytes(packet, 8, 64);            
            }
        }

        // IS_VTN
        public struct IS_VTN {
            public readonly byte ReqI;
            public readonly byte UCID;
            public readonly byte Action;

            /// <summary>
            /// Needs 6 bytes. Action here is one byte at 5, unlike the four-byte Action of
            /// SMALL_VTA.
            /// </summary>
            public IS_VTN(byte[] packet) {
                ReqI    = Decoder.GetByte(packet, 2);
                UCID    = Decoder.GetByte(packet, 4);
                Action  = Decoder.GetByte(packet, 5);
            }
        }

        // IS_RST
        public struct IS_RST {
            public readonly byte ReqI;
            public readonly int RaceLaps;
            public readonly int QualMins;
            public readonly int NumPlys;
            public readonly byte[] Track;
            public readonly byte Weather;
            public readonly byte Wind;
            public readonly UInt16 Flags;
            public readonly int NumNodes;
            public readonly int Finish;
            public readonly int Split1;
            public readonly int Split2;
            public readonly int Split3;

            /// <summary>
            /// NumNodes, Finish and the three splits are unsigned words widened to int, so each
            /// lies in 0..65535. Byte 7 is skipped, and Flags is the word at 16 and 17.
            /// </summary>
            public IS_RST(byte[] packet) {
                // Needs at least 28 bytes, since Split3 ends at bytes 26 and 27.
                ReqI       = Decoder.GetByte(packet, 2);
                // RaceLaps, QualMins and NumPlys are single bytes widened to int, so each is
                // 0..255. Laps come before minutes here, while IS_STA reads QualMins at 16 before
                // RaceLaps at 17.
                RaceLaps   = Decoder.GetByte(packet, 4);
                QualMins   = Decoder.GetByte(packet, 5);
                NumPlys    = Decoder.GetByte(packet, 6);
                Track      = Decoder.GetBytes(packet, 8, 6);
                Weather    = Decoder.GetByte(packet, 14);
                Wind       = Decoder.GetByte(packet, 15);
                Flags      = Decoder.GetWord(packet, 16);
                NumNodes   = Decoder.GetWord(packet, 18);
                Finish     = Decoder.GetWord(packet, 20);
                Split1     = Decoder.GetWord(packet, 22);
                Split2     = Decoder.GetWord(packet, 24);
                Split3     = Decoder.GetWord(packet, 26);
            }
        }

        // IS_NCN
        public struct IS_NCN {
            public readonly byte ReqI;
            public readonly byte UCID;
            public readonly byte[] UName;
            public readonly byte[] PName;
            public readonly byte Admin;
            public readonly int Total;
            public readonly byte Flags;

            /// <summary>
            /// UCID comes from byte 3 here, while IS_MSO, IS_III and IS_VTN take it from byte 4.
            /// The packet needs 55 bytes, and UName and PName are 24-byte raw copies at 4 and 28.
            /// </summary>
            public IS_NCN(byte[] packet) {
                ReqI   = Decoder.GetByte(packet, 2);
                UCID   = Decoder.GetByte(packet, 3);
                UName  = Decoder.GetBytes(packet, 4, 24);
                PName  = Decoder.GetBytes(packet, 28, 24);
                Admin  = Decoder.GetByte(packet, 52);
                Total  = Decoder.GetByte(packet, 53);
                Flags  = Decoder.GetByte(packet, 54);
            }
        }

        // IS_CNL
        public struct IS_CNL {
            public readonly byte ReqI;
            public readonly byte UCID;
            public readonly byte Reason;
            public readonly int Total;
 
            /// <summary>
            /// Needs 6 bytes; Total is a byte widened to int, so it is 0..255.
            /// </summary>
            public IS_CNL(byte[] packet) {
                ReqI     = Decoder.GetByte(packet, 2);
                UCID     = Decoder.GetByte(packet, 3);
                Reason   = Decoder.GetByte(packet, 4);
                Total    = Decoder.GetByte(packet, 5);
            }
        }

        // IS_CPR
        public struct IS_CPR {
            public readonly byte ReqI;
            public readonly byte UCID;
            public readonly byte[] PName;
            public readonly byte[] Plate;
 
            /// <summary>
            /// Needs 36 bytes. PName is bytes 4 to 27 and Plate the eight bytes 28 to 35, both
            /// copied raw.
            /// </summary>
            public IS_CPR(byte[] packet) {
                ReqI    = Decoder.GetByte(packet, 2);
                UCID    = Decoder.GetByte(packet, 3);
                PName   = Decoder.GetBytes(packet, 4, 24);
                Plate   = Decoder.GetBytes(packet, 28, 8);
            }
        }

        // IS_NPL
        public struct IS_NPL {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly byte UCID;
            public readonly byte PType;
            public readonly UInt16 Flags;
            public readonly byte[] PName;
            public readonly byte[] Plate;
            public readonly byte[] CName;
            public readonly byte[] SName;
            public readonly byte TyreRL;
            public readonly byte TyreRR;
            public readonly byte TyreFL;
            public readonly byte TyreFR;
            public readonly int H_Mass;
            public readonly int H_TRes;
            public readonly int Model;
            public readonly byte Pass;
            public readonly byte SetF;
            public readonly int NumP;

            /// <summary>
            /// Needs 74 bytes. Flags is the word at 6 and 7, CName is four raw bytes at 40 and
            /// SName sixteen at 44. Bytes 68 to 71 are not read, so SetF comes from 72 and NumP
            /// from 73. H_Mass, H_TRes, Model and NumP are bytes widened to int, in 0..255.
            /// </summary>
            public IS_NPL(byte[] packet) {
                ReqI    = Decoder.GetByte(packet, 2);
                PLID    = Decoder.GetByte(packet, 3);
                UCID    = Decoder.GetByte(packet, 4);
                PType   = Decoder.GetByte(packet, 5);
                Flags   = Decoder.GetWord(packet, 6);
                PName   = Decoder.GetBytes(packet, 8, 24);
                Plate   = Decoder.GetBytes(packet, 32, 8);
                CName   = Decoder.GetBytes(packet, 40, 4);
                SName   = Decoder.GetBytes(packet, 44, 16);
                TyreRL  = Decoder.GetByte(packet, 60);
                TyreRR  = Decoder.GetByte(packet, 61);
                TyreFL  = Decoder.GetByte(packet, 62);
                TyreFR  = Decoder.GetByte(packet, 63);
                H_Mass  = Decoder.GetByte(packet, 64);
                H_TRes  = Decoder.GetByte(packet, 65);
                Model   = Decoder.GetByte(packet, 66);
                Pass    = Decoder.GetByte(packet, 67);
                SetF    = Decoder.GetByte(packet, 72);
                NumP    = Decoder.GetByte(packet, 73);                
            }
        }

        // IS_PLP
        public struct IS_PLP {
            public readonly byte ReqI;
            public readonly byte PLID;

            /// <summary>
            /// Needs 4 bytes; only ReqI and PLID are kept.
            /// </summary>
            public IS_PLP(byte[] packet) {
                ReqI   = Decoder.GetByte(packet, 2);
                PLID   = Decoder.GetByte(packet, 3);
            }
        }

        // IS_PLL
        public struct IS_PLL {
            public readonly byte ReqI;
            public readonly byte PLID;
 
            /// <summary>
            /// Same two-field layout as IS_PLP, needing 4 bytes.
            /// </summary>
            public IS_PLL(byte[] packet) {
                ReqI   = Decoder.GetByte(packet, 2);
                PLID   = Decoder.GetByte(packet, 3);
            }
        }

        // IS_LAP
        public struct IS_LAP {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly UInt32 LTime;
            public readonly UInt32 ETime;
            public readonly int LapsDone;
            public readonly UInt16 Flags;
            public readonly byte Penalty;
            public readonly int NumStops;

            /// <summary>
            /// Needs 19 bytes. LTime and ETime are unsigned four-byte values at 4 and 8, and
            /// LapsDone is the word at 12 widened to int (0..65535). Byte 16 is not read before
            /// Penalty at 17 and NumStops at 18.
            /// </summary>
            public IS_LAP(byte[] packet) {
                ReqI     = Decoder.GetByte(packet, 2);
                PLID     = Decoder.GetByte(packet, 3);
                LTime    = Decoder.GetUnsig(packet, 4);
                ETime    = Decoder.GetUnsig(packet, 8);
                LapsDone = Decoder.GetWord(packet, 12);
                Flags    = Decoder.GetWord(packet, 14);
                Penalty  = Decoder.GetByte(packet, 17);
                NumStops = Decoder.GetByte(packet, 18);
            }
        }

        // IS_SPX
        public struct IS_SPX {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly UInt32 STime;
            public readonly UInt32 ETime;
            public readonly int Split;
            public readonly byte Penalty;
            public readonly int NumStops;

            /// <summary>
            /// Needs 15 bytes. Split is the single byte at 12, so it stays in 0..255, and Penalty
            /// and NumStops follow in the next two bytes.
            /// </summary>
            public IS_SPX(byte[] packet) {     
                ReqI      = Decoder.GetByte(packet, 2);
                PLID      = Decoder.GetByte(packet, 3);
                STime     = Decoder.GetUnsig(packet, 4);
                ETime     = Decoder.GetUnsig(packet, 8);
                Split     = Decoder.GetByte(packet, 12);
                Penalty   = Decoder.GetByte(packet, 13);
                NumStops  = Decoder.GetByte(packet, 14);
            }
        }

        // IS_PIT
        public struct IS_PIT {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly int LapsDone;
            public readonly UInt16 Flags;
            public readonly byte Penalty;
            public readonly int NumStop;
            public readonly byte TyreRL;
            public readonly byte TyreRR;
            public readonly byte TyreFL;
            public readonly byte TyreFR;
            public readonly UInt32 Work;

            /// <summary>
            /// Needs 20 bytes. Bytes 8 and 11 are not read. The four tyre bytes come in rear-left,
            /// rear-right, front-left, front-right order at 12 to 15, and Work is the unsigned four
            /// bytes at 16.
            /// </summary>
            public IS_PIT(byte[] packet) {
                ReqI      = Decoder.GetByte(packet, 2);
                PLID      = Decoder.GetByte(packet, 3);
                LapsDone  = Decoder.GetWord(packet, 4);
                Flags     = Decoder.GetWord(packet, 6);
                Penalty   = Decoder.GetByte(packet, 9);
                NumStop   = Decoder.GetByte(packet, 10);
                TyreRL    = Decoder.GetByte(packet, 12);
                TyreRR    = Decoder.GetByte(packet, 13);
                TyreFL    = Decoder.GetByte(packet, 14);
                TyreFR    = Decoder.GetByte(packet, 15);
                Work      = Decoder.GetUnsig(packet, 16);
            }
        }

        // IS_PSF
        public struct IS_PSF {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly UInt32 STime;

            /// <summary>
            /// Needs 8 bytes; STime is the unsigned four bytes at 4.
            /// </summary>
            public IS_PSF(byte[] packet) {
                ReqI    = Decoder.GetByte(packet, 2);
                PLID    = Decoder.GetByte(packet, 3);
                STime   = Decoder.GetUnsig(packet, 4);
            }
        }

        // IS_PLA
        public struct IS_PLA {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly byte Fact;

            /// <summary>
            /// Needs 5 bytes; Fact is the raw byte at 4.
            /// </summary>
            public IS_PLA(byte[] packet) {
                ReqI    = Decoder.GetByte(packet, 2);
                PLID    = Decoder.GetByte(packet, 3);
                Fact    = Decoder.GetByte(packet, 4);
            }
        }

        // IS_CCH
        public struct IS_CCH {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly byte Camera;

            /// <summary>
            /// Same shape as IS_PLA, with Camera as the raw byte at 4.
            /// </summary>
            public IS_CCH(byte[] packet) {
                ReqI     = Decoder.GetByte(packet, 2);
                PLID     = Decoder.GetByte(packet, 3);
                Camera   = Decoder.GetByte(packet, 4);
            }
        }

        // IS_PEN
        public struct IS_PEN {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly byte OldPen;
            public readonly byte NewPen;
            public readonly byte Reason;

            /// <summary>
            /// Needs 7 bytes. OldPen, NewPen and Reason are the consecutive bytes at 4, 5 and 6,
            /// kept as raw byte codes.
            /// </summary>
            public IS_PEN(byte[] packet) {
                ReqI     = Decoder.GetByte(packet, 2);
                PLID     = Decoder.GetByte(packet, 3);
                OldPen   = Decoder.GetByte(packet, 4);
                NewPen   = Decoder.GetByte(packet, 5);
                Reason   = Decoder.GetByte(packet, 6);
            }
        }

        // IS_TOC
        public struct IS_TOC {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly byte OldUCID;
            public readonly byte NewUCID;

            /// <summary>
            /// Needs 6 bytes; the old and new connection IDs are the bytes at 4 and 5.
            /// </summary>
            public IS_TOC(byte[] packet) {
                ReqI     = Decoder.GetByte(packet, 2);
                PLID     = Decoder.GetByte(packet, 3);
                OldUCID   = Decoder.GetByte(packet, 4);
                NewUCID   = Decoder.GetByte(packet, 5);
            }
        }

        // IS_FLG
        public struct IS_FLG {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly byte OffOn;
            public readonly byte Flag;
            public readonly byte CarBehind;

            /// <summary>
            /// Needs 7 bytes. OffOn, Flag and CarBehind are the consecutive raw bytes at 4, 5 and
            /// 6.
            /// </summary>
            public IS_FLG(byte[] packet) {
                ReqI       = Decoder.GetByte(packet, 2);
                PLID       = Decoder.GetByte(packet, 3);
                OffOn      = Decoder.GetByte(packet, 4);
                Flag       = Decoder.GetByte(packet, 5);
                CarBehind  = Decoder.GetByte(packet, 6);
            }
        }

        // IS_PFL
        public struct IS_PFL {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly UInt16 Flags;

            /// <summary>
            /// Needs 6 bytes; Flags is the word at 4 and 5.
            /// </summary>
            public IS_PFL(byte[] packet) {
                ReqI     = Decoder.GetByte(packet, 2);
                PLID     = Decoder.GetByte(packet, 3);
                Flags    = Decoder.GetWord(packet, 4);
            }
        }

        // IS_FIN
        public struct IS_FIN {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly UInt32 TTime;
            public readonly UInt32 BTime;
            public readonly int NumStops;
            public readonly byte Confirm;
            public readonly int LapsDone;
            public readonly UInt16 Flags;

            /// <summary>
            /// Needs 20 bytes. TTime and BTime are unsigned at 4 and 8. Bytes 12 and 15 are not
            /// read, so NumStops is byte 13 and Confirm byte 14, and LapsDone is the word at 16
            /// widened to int.
            /// </summary>
            public IS_FIN(byte[] packet) {
                ReqI      = Decoder.GetByte(packet, 2);
                PLID      = Decoder.GetByte(packet, 3);
                TTime     = Decoder.GetUnsig(packet, 4);
                BTime     = Decoder.GetUnsig(packet, 8);
                NumStops  = Decoder.GetByte(packet, 13);
                Confirm   = Decoder.GetByte(packet, 14);
                LapsDone  = Decoder.GetWord(packet, 16);
                Flags     = Decoder.GetWord(packet, 18);
            }
        }

        // IS_RES
        public struct IS_RES {
            public readonly byte ReqI;
            public readonly byte PLID;
            public readonly byte[] UName;
            public readonly byte[] PName;
            public readonly byte[] Plate;
            public readonly byte[] CName;
            public readonly UInt32 TTime;
            public readonly UInt32 BTime;
            public readonly int NumStops;
            public readonly byte Confirm;
            public readonly int LapsDone;
            public readonly UInt16 Flags;
            public readonly int ResultNum;
            public readonly int NumRes;
            public readonly int PSeconds;

            /// <summary>
            /// Needs 84 bytes. Four fixed-width name fields (24, 24, 8 and 4 bytes at 4, 28, 52 and
            /// 60) come first. They are followed by a block that mirrors IS_FIN shifted by 60:
            /// TTime at 64, BTime at 68, NumStops at 73, Confirm at 74, LapsDone at 76 and Flags at
            /// 78. PSeconds is an unsigned word widened to int.
            /// </summary>
            public IS_RES(byte[] packet) {
                ReqI       = Decoder.GetByte(packet, 2);
                PLID       = Decoder.GetByte(packet, 3);
                UName      = Decoder.GetBytes(packet, 4, 24);
                PName      = Decoder.GetBytes(packet, 28, 24);
                Plate      = Decoder.GetBytes(packet, 52, 8);
                CName      = Decoder.GetBytes(packet, 60, 4);
                TTime      = Decoder.GetUnsig(packet, 64);
                BTime      = Decoder.GetUnsig(packet, 68);
                NumStops   = Decoder.GetByte(packet, 73);
                Confirm    = Decoder.GetByte(packet, 74);
                LapsDone   = Decoder.GetWord(packet, 76);
                Flags      = Decoder.GetWord(packet, 78);
                ResultNum  = Decoder.GetByte(packet, 80);
                NumRes     = Decoder.GetByte(packet, 81);
                PSeconds   = Decoder.GetWord(packet, 82);
            }
        }

        // IS_REO
        public struct IS_REO {
            public readonly byte ReqI;
            public readonly int NumP;
            public readonly byte[] PLIDs;

            /// <summary>
            /// Always copies exactly 32 bytes from offset 4, so the packet needs 36 bytes whatever
            /// NumP says. NumP is stored as read and does not limit the copy, so entries past it
            /// are whatever bytes follow in the buffer.
            /// </summary>
            public IS_REO(byte[] packet) {
                ReqI    = Decoder.GetByte(packet, 2);
                NumP    = Decoder.GetByte(packet, 3);
                PLIDs   = new Byte[32];
                Array.Copy(packet, 4, PLIDs, 0, 32);
            }
        }

        // IS_NLP
        public struct IS_NLP {
            public readonly byte ReqI;
            public readonly int NumP;
            public readonly byte[] Info;
 
            public IS_NLP(byte[] packet) {
                ReqI    = Decoder.GetByte(packet, 2);
                // The count is the smaller of byte 3 and the number of whole 6-byte entries after
                // the 4-byte header. For a 28-byte packet claiming 5 entries, (28 - 4) / 6 = 4, so
                // NumP is 4 and Info holds 24 bytes; a trailing partial entry is dropped.
                NumP    = Math.Min(Decoder.GetByte(packet, 3), (packet.Length - 4) / 6);
                // Info is one flat array of NumP entries of six bytes each, with entry i starting
                // at i * 6; it is not split into fields here.
                Info    = new Byte[(NumP * 6)];
                Array.Copy(packet, 4, Info, 0, (NumP * 6));
            }
        }

        // IS_MCI
        public struct IS_MCI {
            public readonly byte ReqI;
            public readonly int NumC;
            public readonly byte[] Info;

            public IS_MCI(byte[] packet) {
                ReqI    = Decoder.GetByte(packet, 2);
                // Same capping as IS_NLP with 28-byte entries. A 116-byte packet allows (116 - 4)
                // / 28 = 4 entries, so a count byte of 8 becomes 4 and Info holds 112 bytes.
                NumC    = Math.Min(Decoder.GetByte(packet, 3), (packet.Length - 4) / 28);
                Info    = new Byte[(NumC * 28)];
                Array.Copy(packet, 4, Info, 0, (NumC * 28));
            }
        }

        // IS_CRS
        public struct IS_CRS {
            public readonly byte ReqI;
            public readonly byte PLID;

            public IS_CRS(byte[] packet) {
                // Needs 4 bytes; like IS_PLP, only ReqI and PLID are kept.
                ReqI     = Decoder.GetByte(packet, 2);
                PLID     = Decoder.GetByte(packet, 3);
            }
        }

        // IS_BFN
        public struct IS_BFN {
            public readonly byte ReqI;
            public readonly byte SubT;
            public readonly byte UCID;
            public readonly byte ClickID;

            /// <summary>
            /// Needs 6 bytes. SubT is the byte at 3, UCID the byte at 4 and ClickID the byte at 5,
            /// all kept raw.
            /// </summary>
            public IS_BFN(byte[] packet) {
                ReqI   = Decoder.GetByte(packet, 2);
                SubT   = Decoder.GetByte(packet, 3);
                UCID   = Decoder.GetByte(packet, 4);
                ClickID   = Decoder.GetByte(packet, 5);
            }
        }
        
        // IS_AXI
        public struct IS_AXI {
            public readonly byte ReqI;
            public readonly int AXStart;
            public readonly int NumCP;
            public readonly int NumO;
            public readonly byte[] LName;

            /// <summary>
            /// Needs 40 bytes and does not read byte 3. AXStart and NumCP are bytes widened to int,
            /// NumO is the unsigned word at 6 and 7, and LName is a fixed 32-byte raw copy at 8.
            /// </summary>
            public IS_AXI(byte[] packet) {
                ReqI     = Decoder.GetByte(packet, 2);
                AXStart  = Decoder.GetByte(packet, 4);
                NumCP    = Decoder.GetByte(packet, 5);
                NumO     = Decoder.GetWord(packet, 6);
                LName    = Decoder.GetBytes(packet, 8, 32);
            }
        }

        // IS_AXO
        public struct IS_AXO {
            public readonly byte ReqI;
            public readonly byte PLID;

            public IS_AXO(byte[] packet) {
                // Needs 4 bytes; same two-field layout as IS_PLP.
                ReqI   = Decoder.GetByte(packet, 2);
                PLID   = Decoder.GetByte(packet, 3);
            }
        }
        
        // IS_BTC
        public struct IS_BTC {
            public readonly byte ReqI;
            public readonly byte UCID;
            public readonly byte ClickID;
            public readonly byte CFlags;

            /// <summary>
            /// Needs 7 bytes; byte 5 is not read, so CFlags comes from byte 6.
            /// </summary>
            public IS_BTC(byte[] packet) {
                ReqI       = Decoder.GetByte(packet, 2);
                UCID       = Decoder.GetByte(packet, 3);
                ClickID    = Decoder.GetByte(packet, 4);
                CFlags     = Decoder.GetByte(packet, 6);
            }
        }

        // IS_BTT
        public struct IS_BTT {
            public readonly byte ReqI;
            public readonly byte UCID;
            public readonly byte ClickID;
            public readonly Int32 TypeIn;
            public readonly byte[] Text;
 
            /// <summary>
            /// Needs 104 bytes. TypeIn is the single byte at 6 widened to Int32 (0..255), and Text
            /// is the 96 bytes at 8 to 103 copied raw, padding included.
            /// </summary>
            public IS_BTT(byte[] packet) {
                ReqI       = Decoder.GetByte(packet, 2);
                UCID       = Decoder.GetByte(packet, 3);
                ClickID    = Decoder.GetByte(packet, 4);
                TypeIn     = Decoder.GetByte(packet, 6);
                Text       = Decoder.GetBytes(packet, 8, 96);
            }
        }

        /* OUT_GAUGE is nested within the main Decoder class even though 
         * the OutGauge is not sent within an InSim, but instead is an 
         * independent UDP packet with it's own header.
         */
        // OUT_GAUGE
        public struct OUT_GAUGE {
            public readonly UInt32 Time;
            public readonly byte[] Car;
            public readonly UInt16 Flags;
            public readonly int Gear;
            public readonly float Speed;
            public readonly float RPM;
            public readonly float Turbo;
            public readonly float EngTemp;
            public readonly float Fuel;
            public readonly float OilPress;
            public readonly float OilTemp;
            public readonly UInt32 DashLights;
            public readonly UInt32 ShowLights;
            public readonly float Throttle;
            public readonly float Brake;
            public readonly float Clutch;
            public readonly byte[] Display1;
            public readonly byte[] Display2;
            public readonly Int32 ID;

            /// <summary>
            /// Reads from offset 0, with no InSim header skipped, and needs at least 92 bytes. Gear
            /// is byte 10 widened to int and byte 11 is not read. The remaining fields are
            /// four-byte floats and unsigned light masks, up to the two 16-byte display copies at
            /// 60 and 76.
            /// </summary>
            public OUT_GAUGE(byte[] packet) {
                Time = Decoder.GetUnsig(packet, 0);
                Car = Decoder.GetBytes(packet, 4, 4);
                Flags = Decoder.GetWord(packet, 8);
                Gear = Decoder.GetByte(packet, 10);
                Speed = Decoder.GetFloat(packet, 12);
                RPM = Decoder.GetFloat(packet, 16);
                Turbo = Decoder.GetFloat(packet, 20);
                EngTemp = Decoder.GetFloat(packet, 24);
                Fuel = Decoder.GetFloat(packet, 28);
                OilPress = Decoder.GetFloat(packet, 32);
                OilTemp = Decoder.GetFloat(packet, 36);
                DashLights = Decoder.GetUnsig(packet, 40);
                ShowLights = Decoder.GetUnsig(packet, 44);
                Throttle = Decoder.GetFloat(packet, 48);
                Brake = Decoder.GetFloat(packet, 52);
                Clutch = Decoder.GetFloat(packet, 56);
                Display1 = Decoder.GetBytes(packet, 60, 16);
                Display2 = Decoder.GetBytes(packet, 76, 16);

                // determine length of packet
                if (packet.Length == 96) {
                    ID = Decoder.GetInt(packet, 92);
                } else {
                    ID = 0;
                }
            }
        }

        // OUT_SIM
        public struct OUT_SIM {
            public readonly UInt32 Time;
            public readonly float AngVelX;
            public readonly float AngVelY;
            public readonly float AngVelZ;
            public readonly float Heading;
            public readonly float Pitch;
            public readonly float Roll;
            public readonly float AccelX;
            public readonly float AccelY;
            public readonly float AccelZ;
            public readonly float VelX;
            public readonly float VelY;
            public readonly float VelZ;
            public readonly Int32 PosX;
            public readonly Int32 PosY;
            public readonly Int32 PosZ;
            public readonly Int32 ID;

            /// <summary>
            /// Also starts at offset 0 and needs 64 bytes. Twelve floats fill bytes 4 to 51, and
            /// PosX, PosY and PosZ are signed four-byte integers at 52, 56 and 60.
            /// </summary>
            public OUT_SIM(byte[] packet) {
                Time = Decoder.GetUnsig(packet, 0);
                AngVelX = Decoder.GetFloat(packet, 4);
                AngVelY = Decoder.GetFloat(packet, 8);
                AngVelZ = Decoder.GetFloat(packet, 12);
                Heading = Decoder.GetFloat(packet, 16);
                Pitch = Decoder.GetFloat(packet, 20);
                Roll = Decoder.GetFloat(packet, 24);
                AccelX = Decoder.GetFloat(packet, 28);
                AccelY = Decoder.GetFloat(packet, 32);
                AccelZ = Decoder.GetFloat(packet, 36);
                VelX = Decoder.GetFloat(packet, 40);
                VelY = Decoder.GetFloat(packet, 44);
                VelZ = Decoder.GetFloat(packet, 48);
                PosX = Decoder.GetInt(packet, 52);
                PosY = Decoder.GetInt(packet, 56);
                PosZ = Decoder.GetInt(packet, 60);

                // determine length of packet
                if (packet.Length == 68) {
                    ID = Decoder.GetInt(packet, 64);
                } else {
                    ID = 0;
                }
            }
        }
    }
}
