/*
 * Shared text encodings: code page 1251 by default, ASCII for NMEA, and the CR LF terminator as
 * bytes and as a string.
 */
using System.Text;

namespace _151_MFC_Emulator
{
	public class Encoder
	{
		public static readonly Encoding Default = Encoding.GetEncoding(1251);
		public static readonly Encoding NMEA = Encoding.ASCII;
		public static readonly byte[] NmeaCrLf = new byte[2] { (byte)'\r', (byte)'\n' };
		public static readonly string NmeaNewLine = NMEA.GetString(NmeaCrLf);
	}
}
