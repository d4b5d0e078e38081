/*
 * Holds the values and sentence selections for one simulated NMEA writer channel, and converts
 * them to and from a WriterSettings XML element. LoadFromNode first points the shared tempNode at
 * the element. It then reads each attribute through small helpers that leave a field unchanged
 * when the read throws, so field initializers act as defaults for missing attributes. Selected
 * sentence names come from two sources: bits of a legacy MessageMask attribute mapped through
 * oldNmeaMessages, then NmeaMessage child elements. SaveInNode writes the same attribute names
 * back plus UserMessage, ExHeader and NmeaMessage children, but writes no mask.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace _151_MFC_Emulator.Controls
{
	/// <summary>
	/// Pairs a sentence identifier with a custom header string; it is read from and written to an
	/// ExHeader element's Message and Header attributes.
	/// </summary>
	public struct nmNmeaMessageHeader
	{
		public nmNmeaMessageHeader(String newMessage, String newHeader)
		{
			Message = newMessage;
			Header = newHeader;
		}
		public String Message;
		public String Header;
	};

	public class nmChannelWriterSettings
	{
		/// <summary>
		/// Bit i of the MessageMask attribute selects the name at index i, so mask 0x9 (bits 0 and
		/// 3) selects DBT and GGA; reordering or inserting entries changes what every saved mask
		/// means.
		/// </summary>
		static String[] oldNmeaMessages = new String[]
		{
			      "DBT"
				, "DPT"
				, "DTM"
				, "GGA"
				, "GLL"
				, "GSA"
				, "GSV"  // Satellites in view
				, "HDG"  // Heading - deviation and variation
				, "HDT"  // Heading – true
				, "MTW"
				, "MWD"  // Wind direction and speed
				, "MWV"  // Wind speed and angle
				, "OSD"	 // Own ship data
				, "RMC"
				, "ROT"
				, "TLL"
				, "TTM"
				, "VBW"
				, "VDR"
				, "VHW"
				, "VLW"
				, "VTG"
				, "XTE"
				, "ZDA"
				, "VWT"
				, "VWR"
			};

		public float Heading;
		public float Cog;
		public float Sog;
		public float Log;
		public float Set;
		public float Drift;

		/// <summary>
		/// These initial values survive a load unless the matching attribute is read without an
		/// exception.
		/// </summary>
		public String Latitude = "12°34.567";
		public String Longitude = "123°45.678";
		public String LatitudeSide = "N"; 
		public String LongitudeSide = "W";

		public float MagneticVariation;
		public String MagneticVariationSide = "E";
		public float MagneticDeviation;
		public String MagneticDeviationSide = "E";
		public float CrossTrackErrorMagnitude;
		public String CrossTrackErrorMagnitudeSide = "L";
		
		
		public float WaterTemperature = 10;
		public float WaterDepthRelativeTransducer = 100;
		public float OffsetFromTransducer = 10;
		public float DistanceTraveledThroughWater = 123.4f;

		public float WindAngleMagnetic;
		public float WindAngle;
		public String WindAngleSide  = "T";
		public float WindSpeed = 5;
		public MarineSpeedUnits WindSpeedUnits;

		public float WindAngleRelativeToVessel;
		public String WindAngleRelativeToVesselSide = "L";

		public int LocalTimeZone;

		public float GeoidalSeparation;
		public float AntennaAltitude;
		public float HDOP;
		public int SattelitesInUse = 5;
		public float AgeOfDifferentialGPSData;
		public int DifferentialStationId;

		public float ROT;
		public RotSide ROTside;

		public float AngleHDGandShipsLongitude;

		public String WGS = "W84";
		public String Country = "a";

		public float LongitudalWaterSpeed;
		public float TransverseWaterSpeed;
		public float LogitudalGroundSpeed;
		public float TransverseGroundSpeed;

		public String GPSMode = "S";

		/// <summary>
		/// Rebuilt wholesale by LoadFromNode; they start empty so SaveInNode can iterate them
		/// before any load.
		/// </summary>
		public String[] NmeaMessages = new String[] { };
		public String[] Messages = new String[] { };
		public nmNmeaMessageHeader[] ExHeaders = new nmNmeaMessageHeader[] { };

		public bool AddCrcToUserMessage;
		public bool OutByRowUserMessages = true;
		public bool YokogawaCrcForNMEA;
		public bool YokogawaCrcForCustomMsg;


		/// <summary>
		/// Element the Get helpers read from; LoadFromNode must set it before calling them, and it
		/// stays referenced after loading.
		/// </summary>
		XmlNode tempNode = null;

		/// <summary>
		/// Assigns val only when the read succeeds; any exception is swallowed and the caller's
		/// field keeps its prior value, and GetFloat and GetString behave the same way.
		/// </summary>
		void GetInt(String p, ref int val)
		{
			try
			{
				val = nmXML.GetIntAttr(tempNode, p);
			}
			catch (Exception)
			{
			}
		}

		void GetFloat(String p, ref float val)
		{
			try
			{
				val = nmXML.GetFloatAttr(tempNode, p);
			}
			catch (Exception)
			{
			}
		}

		void GetString(String p, ref String val)
		{
			try
			{
				val = nmXML.GetStringAttr(tempNode, p);
			}
			catch (Exception)
			{
			}
		}


		/// <summary>
		/// Expects the WriterSettings element itself, not its parent. Scalar attributes that are
		/// missing or fail to parse leave fields unchanged, while Messages, ExHeaders and
		/// NmeaMessages are replaced, discarding whatever they held before.
		/// </summary>
		public void LoadFromNode(XmlNode wsNode)
		{
			tempNode = wsNode;
			List<String> NMEAmsg = new List<String>();
			try
			{
				// A missing or unreadable mask lands in the empty catch and contributes no names;
				// the child-element loop below still runs.
				uint messageMask = nmXML.GetHexAttr(wsNode, "MessageMask");
				for (int i =0; i < oldNmeaMessages.Length;i++)
				{
					if ((messageMask & (1<<i)) != 0)
					{
						NMEAmsg.Add(oldNmeaMessages[i]);
					}
				}

			}
			catch (Exception e)
			{
			}
			
			GetFloat("Heading", ref Heading);
			GetFloat("Cog", ref Cog);
			GetFloat("Sog", ref Sog);
			GetFloat("Log", ref Log);
			GetFloat("Set", ref Set);
			GetFloat("Drift", ref Drift);

			GetString("Latitude", ref Latitude);
			GetString("Longitude", ref Longitude);
			GetString("LatitudeSide", ref LatitudeSide);
			GetString("LongitudeSide", ref LongitudeSide);

			GetFloat("MagneticVariation", ref MagneticVariation);
			GetString("MagneticVariationSide", ref MagneticVariationSide);

			GetFloat("MagneticDeviation", ref MagneticDeviation);
			GetString("MagneticDeviationSide", ref MagneticDeviationSide);

			GetFloat("CTEMagnitude", ref CrossTrackErrorMagnitude);
			GetString("CTEMagnitudeSide", ref CrossTrackErrorMagnitudeSide);

			GetFloat("WaterTemperature", ref WaterTemperature);
			GetFloat("WaterDepthRelativeTransducer", ref WaterDepthRelativeTransducer);
			GetFloat("OffsetFromTransducer", ref OffsetFromTransducer);
			GetFloat("DistanceTraveledThroughWater", ref DistanceTraveledThroughWater);

			GetFloat("WindAngleMagnetic", ref WindAngleMagnetic);

			GetFloat("WindAngle", ref WindAngle);
			GetString("WindAngleSide", ref WindAngleSide);
			GetFloat("WindSpeed", ref WindSpeed);
			// The integer is cast without range checking, so a value with no named member is
			// accepted; the nmMessageMaker unit helpers return an empty string or 0 for such
			// values.
			try
			{
				WindSpeedUnits = (MarineSpeedUnits)nmXML.GetIntAttr(wsNode, "WindSpeedUnits");
			}
			catch (Exception e)
			{
			}

			GetFloat("WindAngleRelativeToVessel", ref WindAngleRelativeToVessel);
			GetString("WindAngleRelativeToVesselSide", ref WindAngleRelativeToVesselSide);


			GetInt("LocalTimeZone", ref LocalTimeZone);

			GetFloat("GeoidalSeparation", ref GeoidalSeparation);
			GetFloat("AntennaAltitude", ref AntennaAltitude);
			GetFloat("HDOP", ref HDOP);
			GetInt("SattelitesInUse", ref SattelitesInUse);
			GetFloat("AgeOfDifferentialGPSData", ref AgeOfDifferentialGPSData);
			GetInt("DifferentialStationId", ref DifferentialStationId);


			GetFloat("ROT", ref ROT);

			try
			{
				ROTside = (RotSide)nmXML.GetIntAttr(wsNode, "ROTside");
			}
			catch (Exception)
			{
			}

			GetFloat("AngleHDGandShipsLongitude", ref AngleHDGandShipsLongitude);
			
			GetString("WGS", ref WGS);
			GetString("Country", ref Country);

			GetFloat("LongitudalWaterSpeed", ref LongitudalWaterSpeed);
			GetFloat("TransverseWaterSpeed", ref TransverseWaterSpeed);
			
			GetFloat("LogitudalGroundSpeed", ref LogitudalGroundSpeed);
			GetFloat("TransverseGroundSpeed", ref TransverseGroundSpeed);

			GetString("GPSMode", ref GPSMode);

			try
			{
				// The attribute key is plural while the field name is singular; SaveInNode writes
				// the same key, so both must change together. Any nonzero integer reads as true.
				AddCrcToUserMessage = nmXML.GetIntAttr(wsNode, "AddCrcToUserMessages") != 0;
			}
			catch (Exception e)
			{
			}
			try
			{
				OutByRowUserMessages = nmXML.GetIntAttr(wsNode, "OutByRowUserMessages") != 0;
			}
			catch (Exception)
			{
			}

			List<String> ms = new List<String>();
			List<nmNmeaMessageHeader> ehd = new List<nmNmeaMessageHeader>();
			// Only children named UserMessage, ExHeader or NmeaMessage are used. If an element
			// lacks a needed attribute, the indexer returns null, the .Value access throws, and
			// only that child is skipped.
			foreach (XmlNode n in wsNode.ChildNodes)
			{
				if (n.Name == "UserMessage")
				{
					try
					{
						ms.Add(n.Attributes["Content"].Value);
					}
					catch (Exception e)
					{
					}
				}
				if (n.Name == "ExHeader")
				{
					try
					{
						ehd.Add(new nmNmeaMessageHeader(n.Attributes["Message"].Value, n.Attributes["Header"].Value));
					}
					catch (Exception)
					{
					}
				}
				// Appended after the mask-derived names without deduplication, so a name selected
				// both ways appears twice.
				if (n.Name == "NmeaMessage")
				{
					try
					{
						NMEAmsg.Add(n.Attributes["Message"].Value);
					}
					catch (Exception e)
					{
					}
				}

			}
			Messages = ms.ToArray();
			ExHeaders = ehd.ToArray();
			NmeaMessages = NMEAmsg.ToArray();
		}

		/// <summary>
		/// Appends a new WriterSettings element under node without removing an existing one, so
		/// saving twice into the same node leaves two; node must belong to a document, since its
		/// OwnerDocument creates every element.
		/// </summary>
		public void SaveInNode(XmlNode node)
		{
			XmlElement wsNode = node.OwnerDocument.CreateElement("WriterSettings");
			nmXML.AddAttribute(wsNode, "Heading", Heading);
			nmXML.AddAttribute(wsNode, "Cog", Cog);
			nmXML.AddAttribute(wsNode, "Log", Log);
			nmXML.AddAttribute(wsNode, "Sog", Sog);
			nmXML.AddAttribute(wsNode, "Set", Set);
			nmXML.AddAttribute(wsNode, "Drift", Drift);
			
			nmXML.AddAttribute(wsNode, "Latitude", Latitude);
			nmXML.AddAttribute(wsNode, "Longitude", Longitude);
			nmXML.AddAttribute(wsNode, "LatitudeSide", LatitudeSide);
			nmXML.AddAttribute(wsNode, "LongitudeSide", LongitudeSide);

			nmXML.AddAttribute(wsNode, "MagneticVariation", MagneticVariation);
			nmXML.AddAttribute(wsNode, "MagneticVariationSide", MagneticVariationSide);

			nmXML.AddAttribute(wsNode, "MagneticDeviation", MagneticDeviation);
			nmXML.AddAttribute(wsNode, "MagneticDeviationSide", MagneticDeviationSide);

			nmXML.AddAttribute(wsNode, "CTEMagnitude", CrossTrackErrorMagnitude);
			nmXML.AddAttribute(wsNode, "CTEMagnitudeSide", CrossTrackErrorMagnitudeSide);

			nmXML.AddAttribute(wsNode, "WaterTemperature", WaterTemperature);
			nmXML.AddAttribute(wsNode, "WaterDepthRelativeTransducer", WaterDepthRelativeTransducer);
			nmXML.AddAttribute(wsNode, "OffsetFromTransducer", OffsetFromTransducer);
			nmXML.AddAttribute(wsNode, "DistanceTraveledThroughWater", DistanceTraveledThroughWater);

			nmXML.AddAttribute(wsNode, "WindAngleMagnetic", WindAngleMagnetic);

			nmXML.AddAttribute(wsNode, "WindAngle", WindAngle);
			nmXML.AddAttribute(wsNode, "WindAngleSide", WindAngleSide);
			nmXML.AddAttribute(wsNode, "WindSpeed", WindSpeed);
			// Enums and bools are stored as integers (bools as 1/0) to match the integer reads in
			// LoadFromNode.
			nmXML.AddAttribute(wsNode, "WindSpeedUnits", (int)WindSpeedUnits);

			nmXML.AddAttribute(wsNode, "WindAngleRelativeToVessel", WindAngleRelativeToVessel);
			nmXML.AddAttribute(wsNode, "WindAngleRelativeToVesselSide", WindAngleRelativeToVesselSide);

			nmXML.AddAttribute(wsNode, "LocalTimeZone", LocalTimeZone);

			nmXML.AddAttribute(wsNode, "GeoidalSeparation", GeoidalSeparation);
			nmXML.AddAttribute(wsNode, "AntennaAltitude", AntennaAltitude);
			nmXML.AddAttribute(wsNode, "HDOP", HDOP);
			nmXML.AddAttribute(wsNode, "SattelitesInUse", SattelitesInUse);
			nmXML.AddAttribute(wsNode, "AgeOfDifferentialGPSData", AgeOfDifferentialGPSData);
			nmXML.AddAttribute(wsNode, "DifferentialStationId", DifferentialStationId);

			nmXML.AddAttribute(wsNode, "ROT", ROT);
			nmXML.AddAttribute(wsNode, "ROTside", (int)ROTside);

			nmXML.AddAttribute(wsNode, "AngleHDGandShipsLongitude", AngleHDGandShipsLongitude);

			nmXML.AddAttribute(wsNode, "WGS", WGS);
			nmXML.AddAttribute(wsNode, "Country", Country);

			nmXML.AddAttribute(wsNode, "LongitudalWaterSpeed", LongitudalWaterSpeed);
			nmXML.AddAttribute(wsNode, "TransverseWaterSpeed", TransverseWaterSpeed);

			nmXML.AddAttribute(wsNode, "LogitudalGroundSpeed", LogitudalGroundSpeed);
			nmXML.AddAttribute(wsNode, "TransverseGroundSpeed", TransverseGroundSpeed);

			nmXML.AddAttribute(wsNode, "AddCrcToUserMessages", AddCrcToUserMessage?1:0);
			nmXML.AddAttribute(wsNode, "OutByRowUserMessages", OutByRowUserMessages?1:0);
			nmXML.AddAttribute(wsNode, "GPSMode", GPSMode);

			// Children go out grouped as UserMessage, then ExHeader, then NmeaMessage; loading
			// matches by name, so only the order within each group matters.
			foreach (String m in Messages)
			{
				XmlElement m1 = node.OwnerDocument.CreateElement("UserMessage");
				nmXML.AddAttribute(m1, "Content", m);
				wsNode.AppendChild(m1);
			}
			foreach (nmNmeaMessageHeader h in ExHeaders)
			{
				XmlElement h1 = node.OwnerDocument.CreateElement("ExHeader");
				nmXML.AddAttribute(h1, "Header", h.Header);
				nmXML.AddAttribute(h1, "Message", h.Message);
				wsNode.AppendChild(h1);
			}
			// Selections are saved only as NmeaMessage children, so a reload restores them through
			// the child path rather than the mask.
			foreach (String m in NmeaMessages)
			{
				XmlElement m1 = node.OwnerDocument.CreateElement("NmeaMessage");
				nmXML.AddAttribute(m1, "Message", m);
				wsNode.AppendChild(m1);
			}

			node.AppendChild(wsNode);
		}
	}
}
