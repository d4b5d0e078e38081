/*
 * Static helpers that build NMEA-style sentences as text. Each Make method concatenates a
 * caller-supplied prefix, a sentence identifier and comma-separated fields, then hands the body to
 * AddCrc, which wraps it in '$', '*', a two-digit hex XOR checksum and a newline. Numbers are
 * formatted through fts and positions through PrepPosition. Speeds pass through WindUnitsToMPS and
 * MPStoUnits, with metres per second as the common unit. Several sentences read the local clock,
 * and some carry fixed placeholder fields.
 */
using System;

namespace _151_MFC_Emulator.Controls
{
	public class nmMessageMaker
	{
		/// <summary>
		/// XORs the low byte of every character into crc, starting from 0, or from '$' (0x24) when
		/// useYokogavaCrc is set. Example: "AB" gives 0x41^0x42 = 0x03, so "$AB*03"; with the flag,
		/// 0x03^0x24 = 0x27, so "$AB*27". source is the body only, since '$' and '*' are added
		/// here.
		/// </summary>
		public static String AddCrc(String source, bool useYokogavaCrc)
		{
			Byte crc = (Byte)(useYokogavaCrc ? '$' : '\0');
			for (int i = 0; i < source.Length; i++)
			{
				crc ^= (Byte)source[i];
			}
			return '$' + source + '*' + crc.ToString("X2", System.Globalization.CultureInfo.InvariantCulture) + Environment.NewLine;
		}





		/// <summary>
		/// Metres to feet: 10 gives 32.81.
		/// </summary>
		public static float MetersToFeets(float val)
		{
			return val / 0.3048f;
		}
		
		/// <summary>
		/// Unit letter for a speed field; any unlisted enum value gives an empty string.
		/// </summary>
		public static String WindUnits(MarineSpeedUnits wind_units)
		{
			switch (wind_units)
			{
				case MarineSpeedUnits.Kilometers: return "K";
				case MarineSpeedUnits.Meters: return "M";
				case MarineSpeedUnits.NauticalMiles: return "N";
			}
			return "";
		}

		/// <summary>
		/// Normalises to m/s by dividing km/h by 3.6 and converting knots with 1.852/3.6, so 10
		/// knots gives about 5.14; unlisted units give 0.
		/// </summary>
		public static float WindUnitsToMPS(float value, MarineSpeedUnits wind_untis)
		{
			switch (wind_untis)
			{
				case MarineSpeedUnits.Kilometers: return value/3.6f;
				case MarineSpeedUnits.Meters: return value;
				case MarineSpeedUnits.NauticalMiles: return value*1.852f/3.6f;
			}
			return 0;
		}

		/// <summary>
		/// Inverse of WindUnitsToMPS: 5.14 m/s gives 18.52 km/h or about 10 knots; unlisted units
		/// give 0.
		/// </summary>
		public static float MPStoUnits(float val, MarineSpeedUnits units)
		{
			switch (units)
			{
				case MarineSpeedUnits.Kilometers: return val * 3.6f;
				case MarineSpeedUnits.NauticalMiles: return val*3.6f/1.852f;
				case MarineSpeedUnits.Meters: return val;
			}
			return 0;
		}

		/// <summary>
		/// Metres to fathoms: 10 gives 5.47.
		/// </summary>
		public static float MetersToFathoms(float val)
		{
			return val/1.8288f;
		}

		/// <summary>
		/// Rounds to two decimals with a '.' separator regardless of machine culture, so no value
		/// introduces an extra comma into a sentence: 3.14159 gives "3.14".
		/// </summary>
		public static String fts(float value)
		{
			return value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		}


		public static String MakeHDG(
			  String exHeader
			, float heading
			, float variation
			, String v_EW
			, float deviation
			, String d_EW
			, bool useYokogavaCrc
			)
		{
			return AddCrc(exHeader + "HDG," + fts(heading) + "," + fts(variation) + "," + v_EW + "," + fts(deviation) + "," + d_EW, useYokogavaCrc);
		}

		public static String MakeHDT(String exHeader, float heading, bool useYokogavaCrc)
		{
			return AddCrc(exHeader + "HDT," + fts(heading) + ",T", useYokogavaCrc);
		}

		/// <summary>
		/// depth is taken in metres and written as feet, metres and fathoms: 10 gives
		/// "32.81,f,10.00,M,5.47,F".
		/// </summary>
		public static String MakeDBT(String exHeader, float depth, bool useYokogavaCrc)
		{
			return AddCrc(
				  exHeader + "DBT,"
								  + fts(MetersToFeets(depth)) + ",f,"
								  + fts(depth) + ",M,"
								  + fts(MetersToFathoms(depth)) + ",F", useYokogavaCrc);
		}

		public static String MakeDPT(String exHeader, float depth, float offset, bool useYokogavaCrc)
		{
			return AddCrc(exHeader + "DPT," + fts(depth) + "," + fts(offset), useYokogavaCrc);
		}

		public static String MakeDTM(String exHeader, String wgs, String country, bool useYokogavaCrc)
		{
			return AddCrc(exHeader + "DTM," + wgs + "," + country, useYokogavaCrc);
		}


		/// <summary>
		/// Keeps only digits and dots, so "12°34.567" becomes "1234.567"; signs and the degree mark
		/// are dropped, and the hemisphere travels in the separate side field.
		/// </summary>
		public static String PrepPosition(String src)
		{
			String dst = "";
			foreach (char ch in src)
			{
				if ((ch == '.') || ((ch >= '0') && (ch <= '9')))
				{
					dst += (ch);
				}
			}
			return dst;
		}

		public static String MakeGGA(
			  String exHeader
			, String latitude
			, String latitude_side
			, String longitude
			, String longitude_side
			, int number_of_sattelites
			, float antenna_altitude
			, float geoseparation
			, float age_of_dgps
			, int diff_station_id
			, bool useYokogavaCrc
			)
		{
			// Time comes from the local clock as HHmmss.ff. Two fields are fixed at 1 and 0.0. The
			// satellite count is padded to two digits and the station id to four, so 7 becomes
			// "0007".
			return AddCrc(
				  exHeader + "GGA,"
					  + DateTime.Now.ToString("HHmmss.ff") + ","
					  + PrepPosition(latitude) + "," + latitude_side + ","
					  + PrepPosition(longitude) + "," + longitude_side + ",1,"
					  + number_of_sattelites.ToString("00") + ",0.0,"
					  + fts(antenna_altitude) + ",M,"
					  + fts(geoseparation) + ",M,"
					  + fts(age_of_dgps) + ","
					  + diff_station_id.ToString("0000"), useYokogavaCrc);
		}

		/// <summary>
		/// "A" for modes A or D, "V" for anything else, including null.
		/// </summary>
		public static String MakeValid(String mode)
		{
			if ((mode == "A") || (mode == "D"))
			{
				return "A";
			}
			return "V";
		}

		public static String MakeGLL(
			  String exHeader
			, String latitude
			, String latitude_side
			, String longitude
			, String longitude_side
			, String mode
			, bool useYokogavaCrc
			)
		{
			return AddCrc(exHeader + "GLL," + PrepPosition(latitude) + "," + latitude_side + "," + PrepPosition(longitude) + "," + longitude_side + "," + DateTime.Now.ToString("HHmmss.ff") + "," + MakeValid(mode) + "," + mode, useYokogavaCrc);
		}
		
		public static String MakeGSA(String exHeader, int number_of_sattelites, float hdop, bool useYokogavaCrc)
		{
           // Lists satellite numbers 01 through the count, each followed by a comma (3 gives
           // "01,02,03,"); zero or a negative count lists none. The trailing three fields are 0.0,
           // the HDOP and 0.0.
           String str = exHeader + "GSA,M,2,,";
			for (int i = 1; i <= number_of_sattelites; i++)
			{
				str += (i.ToString("00") + ",");
			}
			str += ("0.0," + fts(hdop) + ",0.0");
			return AddCrc(str, useYokogavaCrc);
		}

		/// <summary>
		/// Writes the identifier only, with no data fields; MakeTLL does the same.
		/// </summary>
		public static String MakeGSV(String exHeader, bool useYokogavaCrc)
		{
			return AddCrc(exHeader + "GSV", useYokogavaCrc);
		}

		public static String MakeMTW(String exHeader, float temperature, bool useYokogavaCrc)
		{
			return AddCrc(exHeader + "MTW," + fts(temperature) + ",C", useYokogavaCrc);
		}

		public static String MakeMWD(
			  String exHeader
			, float wind_dir_true
			, float wind_dir_magnetic
			, float wind_speed
			, MarineSpeedUnits wind_units
			, bool useYokogavaCrc
			)
		{
			// Speed is normalised to m/s and then written as knots and as m/s: 36 with Kilometers
			// gives 10 m/s, so "19.44,N,10.00,M". An unlisted unit writes 0.00 for both.
			return AddCrc(exHeader + "MWD," + fts(wind_dir_true) + ",T," + fts(wind_dir_magnetic) + ",M," + fts(MPStoUnits(WindUnitsToMPS(wind_speed, wind_units), MarineSpeedUnits.NauticalMiles)) + ",N," + fts(WindUnitsToMPS(wind_speed, wind_units)) + ",M", useYokogavaCrc);
		}


		public static String MakeMWV(
			  String exHeader
			, float wind_angle
			, String wind_reference
			, float wind_speed
			, MarineSpeedUnits wind_units
			, bool useYokogavaCrc
			)
		{
			// Unlike MakeMWD, the speed is written as given with its unit letter, and the trailing
			// status is fixed at A.
			return AddCrc(exHeader + "MWV," + fts(wind_angle) + "," + wind_reference + "," + fts(wind_speed) + "," + WindUnits(wind_units) + ",A", useYokogavaCrc);
		}

		public static String MakeOSD(String exHeader, float heading_true, float cog, float sog, float set, float drift, bool useYokogavaCrc)
		{
			return AddCrc(exHeader + "OSD," + fts(heading_true) + ",A," + fts(cog) + ",M," + fts(sog) + ",M," + fts(set) + "," + fts(drift) + ",N", useYokogavaCrc);
		}


		public static String MakeRMC(
			  String exHeader
			, String latitude
			, String latitude_side
			, String longitude
			, String longitude_side
			, float sog
			, float cog
			, float mag_var
			, String mag_var_side
			, String mode
			, bool useYokogavaCrc
			)
		{
			// Status follows the same A/D rule as MakeValid; time and date come from two separate
			// reads of the local clock.
			return AddCrc(
				  exHeader + "RMC,"
					  + DateTime.Now.ToString("HHmmss.ff") + ","
					  + (((mode == "A") || (mode == "D")) ? "A" : "V") + ","
					  + PrepPosition(latitude) + "," + latitude_side + ","
					  + PrepPosition(longitude) + "," + longitude_side + ","
					  + fts(sog) + ","
					  + fts(cog) + ","
					  + DateTime.Now.ToString("ddMMyy") + ","
					  + fts(mag_var) + "," + mag_var_side + "," + mode, useYokogavaCrc);
		}

		public static String MakeROT(String exHeader, float rot, bool useYokogavaCrc)
		{
			return AddCrc(exHeader + "ROT," + fts(rot) + ",A", useYokogavaCrc);
		}

		public static String MakeTLL(String exHeader, bool useYokogavaCrc)
		{
			return AddCrc(exHeader + "TLL", useYokogavaCrc);
		}

		public static String MakeTTM(String exHeader, bool useYokogavaCrc)
		{
			// Every target field is fixed text; only the header and the checksum flag affect the
			// output.
			return AddCrc(exHeader + "TTM,00,100.0,10.2,T,0.0,0.0,T,10.0,2.0,12,name1,T,R", useYokogavaCrc);
		}

		public static String MakeVBW(
			  String exHeader
			, float long_water_speed
			, float trans_water_speed
			, float long_ground_speed
			, float trans_ground_speed
			, String mode
			, bool useYokogavaCrc
			)
		{
			return AddCrc(
				  exHeader + "VBW,"
					  + fts(long_water_speed) + ","
					  + fts(trans_water_speed) + "," + MakeValid(mode) + ","
					  + fts(long_ground_speed) + ","
					  + fts(trans_ground_speed) + "," + MakeValid(mode), useYokogavaCrc);

		}

		public static String MakeVDR(String exHeader, float set, float drift, bool useYokogavaCrc)
		{
			// set fills both the true and the magnetic direction fields.
			return AddCrc(
				  exHeader + "VDR,"
								  + fts(set) + ",T,"
									  + fts(set) + ",M,"
									  + fts(drift) + ",N", useYokogavaCrc);
		}

		public static String MakeVHW(String exHeader, float heading, float speed, bool useYokogavaCrc)
		{
			// heading fills both the true and magnetic fields; speed is treated as knots and also
			// written as km/h by multiplying by 1.852, so 10 gives "18.52,K".
			return AddCrc(
				  exHeader + "VHW,"
								  + fts(heading) + ",T,"
									  + fts(heading) + ",M,"
									  + fts(speed) + ",N,"
									  + fts(speed * 1.852f) + ",K", useYokogavaCrc);
		}

		public static String MakeVLW(String exHeader, float distance, bool useYokogavaCrc)
		{
			// The same distance fills both distance fields, each marked N.
			return AddCrc(
				  exHeader + "VLW,"
								  + fts(distance) + ",N,"
									  + fts(distance) + ",N", useYokogavaCrc);
		}

		public static String MakeVTG(String exHeader, float cog, float sog, String mode, bool useYokogavaCrc)
		{
			// Same pattern as VHW: cog appears twice, sog in knots and km/h, then mode as given.
			return AddCrc(
				  exHeader + "VTG,"
					  + fts(cog) + ",T,"
					  + fts(cog) + ",M,"
					  + fts(sog) + ",N,"
					  + fts(sog * 1.852f) + ",K,"
					  + mode, useYokogavaCrc);
		}


		public static String MakeXTE(String exHeader, float cte, String cte_side, bool useYokogavaCrc)
		{
			// Both status fields are fixed at A.
			return AddCrc(exHeader + "XTE,A,A," + fts(cte) + "," + cte_side, useYokogavaCrc);
		}

		public static String MakeZDA(String exHeader, int local_time_zone, bool useYokogavaCrc)
		{
			// A single clock snapshot feeds time, day, month and year, so these fields agree; zone
			// hours use two digits ("-03" for -3), and zone minutes are fixed at 00.
			DateTime dt = DateTime.Now;
			return AddCrc(
				exHeader + "ZDA,"
									 + dt.ToString("HHmmss.ff") + ","
									 + dt.ToString("dd") + ","
									 + dt.ToString("MM") + ","
									 + dt.ToString("yyyy") + ","
									 + local_time_zone.ToString("00") + ",00", useYokogavaCrc);
		}


		public static String MakeVWT(
			  String exHeader
			, float wind_angle_relative
			, String wind_angle_relative_side
			, float wind_speed
			, MarineSpeedUnits wind_units
			, bool useYokogavaCrc
			)
		{
			// Converted once to m/s, then written as knots, m/s and km/h: 10 knots gives
			// "10.00,N,5.14,M,18.52,K".
			float mps = WindUnitsToMPS(wind_speed, wind_units);
			return AddCrc(
				  exHeader + "VWT,"
					  + fts(wind_angle_relative) + "," + wind_angle_relative_side + ","
					  + fts(MPStoUnits(mps, MarineSpeedUnits.NauticalMiles)) + ",N,"
					  + fts(MPStoUnits(mps, MarineSpeedUnits.Meters)) + ",M,"
					  + fts(MPStoUnits(mps, MarineSpeedUnits.Kilometers)) + ",K", useYokogavaCrc);
		}

		public static String MakeVWR(
			  String exHeader
			, float wind_angle_relative
			, String wind_angle_relative_side
			, float wind_speed
			, MarineSpeedUnits wind_units
			, bool useYokogavaCrc
			)
		{
			// Same conversion and field layout as MakeVWT; only the identifier differs.
			float mps = WindUnitsToMPS(wind_speed, wind_units);
			return AddCrc(
				 exHeader + "VWR,"
					  + fts(wind_angle_relative) + "," + wind_angle_relative_side + ","
					  + fts(MPStoUnits(mps, MarineSpeedUnits.NauticalMiles)) + ",N,"
					  + fts(MPStoUnits(mps, MarineSpeedUnits.Meters)) + ",M,"
					  + fts(MPStoUnits(mps, MarineSpeedUnits.Kilometers)) + ",K", useYokogavaCrc);

		}
	}
}
