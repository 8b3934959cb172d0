using System;
using System.Text;
using System.Collections;

namespace LiveForSpeed.InSim.Garnelin
{
	///	<summary>
	///	String library modified for use with InSim - supports all kinds of languages...
	///	</summary>
	public static class Strings
	{
		///	<summary>
		///	Private variable to hold encodings hashtable.
		///	</summary>
		private static Hashtable encs = new Hashtable();
		///	<summary>
		///	Encodings to check.
		///	</summary>
		private static string pages = "LEBGCTJSKH";
	
		///	<summary>
		///	Fills the encodings table once, before any thread can use it.
		///	</summary>
		static Strings()
		{
			InitEncodings();
		}

		///	<summary>
		///	Initializes all encodings.
		///	</summary>
		private static void InitEncodings()
		{
			// Each codepage is built with exception fallbacks, so a byte or char it can't map
			// throws instead of turning silently into '?'. GetString and GetBytes rely on that
			// throw to resync decoding or to try the next page.
			encs.Add( 'L', System.Text.Encoding.GetEncoding( 1252, new EncoderExceptionFallback(), new DecoderExceptionFallback() ) );
			encs.Add( 'E', System.Text.Encoding.GetEncoding( 1250, new EncoderExceptionFallback(), new DecoderExceptionFallback() ) );
			try
			{
				// Codepage 28603 may not exist on every machine. Its Add throws before the key
				// goes in, so the catch can add 'B' with 1257 without a duplicate-key error.
				encs.Add( 'B', System.Text.Encoding.GetEncoding( 28603, new EncoderExceptionFallback(), new DecoderExceptionFallback() ) );
			}
			catch
			{
				encs.Add( 'B', System.Text.Encoding.GetEncoding( 1257, new EncoderExceptionFallback(), new DecoderExceptionFallback() ) );
				Helpers.OnGarnelinStaticMessage( "GARNELIN INFO : Using CP01257 instead of CP28603" );
			}
			encs.Add( 'G', System.Text.Encoding.GetEncoding( 28597, new EncoderExceptionFallback(), new DecoderExceptionFallback() ) );
			encs.Add( 'C', System.Text.Encoding.GetEncoding( 1251, new EncoderExceptionFallback(), new DecoderExceptionFallback() ) );
			encs.Add( 'T', System.Text.Encoding.GetEncoding( 28599, new EncoderExceptionFallback(), new DecoderExceptionFallback() ) );
			encs.Add( 'J', System.Text.Encoding.GetEncoding( 932, new EncoderExceptionFallback(), new DecoderExceptionFallback() ) );
			encs.Add( 'S', System.Text.Encoding.GetEncoding( 936, new EncoderExceptionFallback(), new DecoderExceptionFallback() ) );
			encs.Add( 'K', System.Text.Encoding.GetEncoding( 949, new EncoderExceptionFallback(), new DecoderExceptionFallback() ) );
			encs.Add( 'H', System.Text.Encoding.GetEncoding( 950, new EncoderExceptionFallback(), new DecoderExceptionFallback() ) );
		}

		///	<summary>
		///	Strips raw LFS bytes (directly avoiding encodings).
		///	</summary>
		///	<param name="pack">Byte array to be stripped.</param>
		///	<returns>String containing 1-byte based string.</returns>
		public static string GetRawString( byte[] pack )
		{
			// The static constructor has filled the table already, so two first calls on
			// different threads cannot both run InitEncodings.
			if( encs.Count == 0 )
			{
				InitEncodings();
			}

			// Each byte widens to the char with the same code (0-255), so GetRawBytes gets the
			// same bytes back. Output stops at the first zero byte.
			StringBuilder sb = new StringBuilder( "" );
			for( int i = 0; i < pack.Length; i++ )
			{
				//	Stop at 0
				if( pack[i] == 0 )
				{
					break;
				}
				//	Add character if it isn't 0
				sb.Append( (char)pack[i] );
			}

			return sb.ToString();
		}
	
		///	<summary>
		///	Strips bytes from LFS into UTF-16 string output.
		///	</summary>
		///	<param name="pack">Byte array to get the string from.</param>
		///	<returns>UTF-16 encoded string.</returns>
		public static string GetString( byte[] pack )
		{
			if( encs.Count == 0 )
			{
				InitEncodings();
			}
		
			//	Setup vars
			StringBuilder str = new StringBuilder( "" );
			// curenc starts on 'E' while nxtlenc is 'L'. The first pass sees them differ and sets
			// the heading to 'L' at position 0, so a string with no codes decodes as codepage
			// 1252.
			Encoding curenc = (Encoding)encs['E'];
			Encoding nxtlenc	= (Encoding)encs['L'];
			int curpos = 0;
			bool forcing = false;
			for( int i = 0; i < pack.Length; i++ )
			{
				//	Heading change
				if( curenc != nxtlenc || forcing )
				{
					// The segment start moves to the current index, which is a caret when a switch
					// was forced. Each decode call below passes i++ and so skips the page letter
					// that came after the caret.
					curpos = i;
					curenc = nxtlenc;
					forcing = false;
				}
			
				//	Encoding change
				if( pack[i] == '^' && i < pack.Length - 1 )
				{
					// Only a caret followed by one of the ten page letters switches codepage. Any
					// other caret code stays in the text and is decoded as normal bytes.
					if( encs.ContainsKey( (char)pack[i + 1] ) )
					{
						nxtlenc = (Encoding)encs[(char)pack[i + 1]];
						forcing = true;
					}
					//	Always change to standard LFS encoding if it's there!
					if( pack[i + 1] == '8' )
					{
						nxtlenc = (Encoding)encs['L'];
					}
				}
			
				//	Get decoded characters
				if( curenc != nxtlenc || pack[i] == 0 || i == pack.Length - 1 || forcing )
				{
					try
					{
						if( curenc != nxtlenc || forcing )
						{
							// Decodes from the segment start up to the switching caret. The
							// post-increment moves i onto the page letter, and the loop's own i++
							// then steps past it. For "ab^Jx" this decodes "ab", and the next
							// segment starts at the caret.
							str.Append( curenc.GetChars( pack, curpos, i++ - curpos ) );
						}
						else
						{
							if( pack[i] == 0 )
							{
								// A zero byte ends the string. Only the bytes before it are
								// decoded, and anything after the terminator is dropped.
								str.Append( nxtlenc.GetChars( pack, curpos, i - curpos ) );
								break;
							}
							else
							{
								// On the last byte with no terminator, the rest of the buffer from
								// the segment start is decoded.
								str.Append( nxtlenc.GetChars( pack, curpos, pack.Length - curpos ) );
							}
						}
					}
					catch( DecoderFallbackException e )
					{
						// Exception fallback reports the unknown bytes. At most four are printed,
						// and the checks on Length keep the indexes in range.
						Helpers.OnGarnelinStaticMessage( "GARNELIN WARNING : Unknown bytes to decode - " + e.BytesUnknown[0] + ( ( e.BytesUnknown.Length > 1 ) ? " " + e.BytesUnknown[1] : "" ) + ( ( e.BytesUnknown.Length > 2 ) ? " " + e.BytesUnknown[2] : "" ) + ( ( e.BytesUnknown.Length > 3 ) ? " " + e.BytesUnknown[3] : "" ) );
						// The valid text before the bad bytes is kept, one '?' stands in for them,
						// and decoding resumes just after them inside the same segment.
						str.Append( curenc.GetChars( pack, curpos, e.Index ) );
						str.Append( '?' );
						curpos += e.Index + e.BytesUnknown.Length;
						i = curpos - 1;
					}
				}
			}
		
			//	Return
			return str.ToString();
		}
	
		///	<summary>
		///	Encodes normal bytes into LFS ready bytes.
		///	</summary>
		///	<param name="str">String to be encoded.</param>
		///	<returns>LFS ready bytes.</returns>
		public static byte[] GetRawBytes( string str )
		{
			if( encs.Count == 0 )
			{
				InitEncodings();
			}

			// Four bytes per char is room enough: two bytes for a "^X" switch plus two bytes at
			// most from a DBCS page.
			byte[] outp = new byte[str.Length * 4];
			int outpos = 0;
			for( int i = 0; i < str.Length; i++ )
			{
				// A plain cast keeps only the low byte of each char, which reverses GetRawString
				// for chars up to 255.
				outp[outpos++] = (byte)str[i];
			}
			Array.Resize<byte>( ref outp, outpos );
			return outp;
		}
	
		///	<summary>
		///	Encodes UTF-16 strings into bytes.
		///	</summary>
		///	<param name="str">String to be encoded.</param>
		///	<returns>LFS ready bytes.</returns>
		public static byte[] GetBytes( string str )
		{
			if( encs.Count == 0 )
			{
				InitEncodings();
			}
		
			//	Setup vars
			byte[] outp = new byte[str.Length * 4], cur = new byte[0];
			char curpage = 'L';
			Encoding enc = (Encoding)encs[curpage];
		
			//	Prepare position
			int outpos = 0;
			bool forcing = false;
			int page = -1;
			// page indexes into pages during a failed encode and goes back to -1 after each char
			// that is written out. So each char tries the pages in the order "LEBGCTJSKH",
			// starting from 'L'.
			char[] cs = str.ToCharArray();

			//	Run through the string
			for( int i = 0; i < cs.Length; i++ )
			{
				//	Force ^8
				if( cs[i] == '^' && i < cs.Length - 1 && cs[i + 1] == '8' )
				{
					// "^8" is copied as-is and resets the page to 'L', matching GetString, which
					// also treats ^8 as a return to codepage 1252.
					outp[outpos++] = (byte)cs[i++];
					outp[outpos++] = (byte)cs[i];
					curpage = 'L';
					enc = (Encoding)encs[curpage];
				}
				else
				{
					//	A MORE CLEVER attempt to add support for more charsets
					//	I don't even know if it works correctly, but most
					//	European chars should be OK
					try
					{
						//	Try to encode
						cur = enc.GetBytes( cs, i, 1 );
					}
					catch( EncoderFallbackException e )
					{
						//	Found one
						if( ( ++page ) < pages.Length )
						{
							curpage = pages[page];
							enc = (Encoding)encs[curpage];
							forcing = true;
							// Retries the same char with the next page. forcing makes the "^X"
							// switch go out just before the first char that encodes.
							i--;
							continue;
						}
						else
						{
							Helpers.OnGarnelinStaticMessage( "GARNELIN WARNING : Unknown character to encode - " + e.CharUnknown );
							// When no page can encode the char, its low byte is written, and the
							// later Array.Copy adds nothing.
							outp[outpos++] = (byte)cs[i];
							cur = new byte[0];
						}
					}
					// The switch marker is written only when the page changed because of a
					// failure. Later chars stay on that page until one fails again or "^8"
					// appears.
					if( forcing )
					{
						outp[outpos++] = (byte)'^';
						outp[outpos++] = (byte)curpage;
						forcing = false;
					}
					Array.Copy( cur, 0, outp, outpos, cur.Length );
					outpos += cur.Length;
					page = -1;
				}
			}
		
			//	Return the valid part of the array
			Array.Resize<byte>( ref outp, outpos );
			return outp;
		}

		///	<summary>
		///	Catches and outputs valid UTF-16 from raw LFS bytestring.
		///	</summary>
		///	<param name="raw">Raw data from string.</param>
		///	<returns>UTF-16 encoded string.</returns>
		public static string RawToUTF( string raw )
		{
			byte[] asbyte = Strings.GetRawBytes( raw );

			// The result is trimmed, so leading and trailing whitespace from the game is dropped.
			return Strings.GetString( asbyte ).Trim();
		}
	
		///	<summary>
		///	Catches and outputs raw LFS bytestring from UTF-16.
		///	</summary>
		///	<param name="utf">UTF-16 encoded string.</param>
		///	<returns>LFS ready bytes.</returns>
		public static string UTFToRaw( string utf )
		{
			// The input is trimmed before encoding. The bytes are then widened one to one into
			// chars so the result can travel as a string.
			byte[] asbyte = Strings.GetBytes( utf.Trim() );

			return Strings.GetRawString( asbyte );
		}

		///	<summary>
		///	Replaces LFS color codes to a standard format.
		///	</summary>
		///	<param name="lts">String to be replaced.</param>
		///	<returns>Replaced string.</returns>
		public static string CharsLFSToStandard( string lts )
		{
			if( String.IsNullOrEmpty( lts ) )
			{
				return "";
			}

			//	No need to replace ^9/x?/c? since they don't interfere with regular chars in a string
			StringBuilder sb = new StringBuilder( lts );
			// "^^" is set aside first and turned into "^" last, so an escaped caret followed by a
			// code letter (for example "^^l") becomes "^l". This is the reverse of
			// CharsStandardToLFS, which doubles carets first.
			sb = sb.Replace( "^^", "\0" ).
					Replace( "^l", "<" ).
					Replace( "^r", ">" ).
					Replace( "^v", "|" ).
					Replace( "^s", "/" ).
					Replace( "^d", "\\" ).
					Replace( "^a", "*" ).
					Replace( "^q", "?" ).
					Replace( "^c", ":" ).
					Replace( "^t", "\"" ).
					Replace( "^h", "#" ).
					Replace( "\0", "^" );
			return sb.ToString();
		}

		///	<summary>
		///	Replaces standard color codes to LFS-readable.
		///	</summary>
		///	<param name="stl">String to be replaced.</param>
		///	<returns>Replaced string.</returns>
		public static string CharsStandardToLFS( string stl )
		{
			if( String.IsNullOrEmpty( stl ) )
			{
				return "";
			}

			//	Replace stuff
			StringBuilder sb = new StringBuilder( stl );
			// Carets are doubled first so the carets added by the later escapes are not doubled
			// again.
			sb = sb.Replace( "^", "^^" ).
					Replace( "<", "^l" ).
					Replace( ">", "^r" ).
					Replace( "|", "^v" ).
					Replace( "/", "^s" ).
					Replace( "\\", "^d" ).
					Replace( "*", "^a" ).
					Replace( "?", "^q" ).
					Replace( ":", "^c" ).
					Replace( "\"", "^t" ).
					Replace( "#", "^h" );
			return sb.ToString();
		}

		///	<summary>
		///	Removes LFS colors.
		///	</summary>
		///	<param name="ncl">String to be replaced.</param>
		///	<returns>Replaced string.</returns>
		public static string RemoveColor( string ncl )
		{
			if( String.IsNullOrEmpty( ncl ) )
			{
				return "";
			}

			StringBuilder sb = new StringBuilder( ncl );
			// Only ^0 to ^9 are removed. Other caret codes stay, so escaped symbols need
			// CharsLFSToStandard as a separate step.
			sb = sb.Replace( "^0", "" ).
					Replace( "^1", "" ).
					Replace( "^2", "" ).
					Replace( "^3", "" ).
					Replace( "^4", "" ).
					Replace( "^5", "" ).
					Replace( "^6", "" ).
					Replace( "^7", "" ).
					Replace( "^8", "" ).
					Replace( "^9", "" );

			return sb.ToString();
		}
	
		///	<summary>
		///	Encodes a raw string to be URL safe.
		///	</summary>
		///	<param name="url">String to be encoded.</param>
		///	<returns>URL safe string.</returns>
		public static string RawToEncoded( string url )
		{
			StringBuilder sb = new StringBuilder( "" );
			for( int i = 0; i < url.Length; i++ )
			{
				//	Encode unknown characters!
				if( (byte)(url[i]) > 127 )
				{
					// Chars above 127 are percent-encoded from their low byte in hexadecimal. The
					// "X" format gives no zero padding, but any value above 127 already has two
					// hex digits.
					sb.Append( "%" + ( (byte)(url[i]) ).ToString( "X" ) );
				}
				else
				{
					sb.Append( System.Uri.EscapeDataString( url[i].ToString() ) );
				}
			}

			return sb.ToString();
		}
	}
}
