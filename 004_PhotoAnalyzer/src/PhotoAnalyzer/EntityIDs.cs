/*
 * Gathers the integer ids, numbered 1 to 23 without gaps, that name each entity kind: inputs,
 * outputs, filters, changers, converters, a backup channel and multiplexers. Being const, the
 * values are compiled into the code that reads them, so renumbering one needs a rebuild of every
 * user.
 */
namespace PhotoAnalyzer
{
    /// <summary>
    /// Entity type ids of the profile (EntityType Id in last_profile_description.xml).
    /// </summary>
    public static class EntityIDs
    {
        /// <summary>
        /// Ids 1 to 4 are inputs and 5 to 8 the outputs in the same order, so each output id is its
        /// input id plus 4, e.g. USB_INPUT 4 and USB_OUTPUT 8.
        /// </summary>
        public const int UART_INPUT = 1;
        public const int UDP_UNICAST_RECEIVER = 2;
        public const int UDP_MULTICAST_RECEIVER = 3;
        public const int USB_INPUT = 4;
        public const int UART_OUTPUT = 5;
        public const int UDP_UNICAST_SENDER = 6;
        public const int UDP_MULTICAST_SENDER = 7;
        public const int USB_OUTPUT = 8;
        public const int NMEA_ID_FILTER = 9;
        public const int MESSAGE_FILTER = 10;
        public const int CUSTOM_FILTER = 11;
        public const int NMEA_ID_CHANGER = 12;
        public const int NMEA_MESSAGE_COMBINER = 13;
        public const int NMEA_FREQUENCY_CHANGER = 14;
        public const int NMEA_UDPBC_TAG_CHANGER = 15;
        public const int NMEA_VALUE_CONVERTER = 16;
        public const int NMEA_WINDSPEED_UNITS_CONVERTER = 17;
        public const int BACKUP_CHANNEL = 18;
        /// <summary>
        /// Ids 19 to 21 cover the three converter directions between custom and NMEA.
        /// </summary>
        public const int CUSTOM_TO_NMEA_CONVERTER = 19;
        public const int CUSTOM_TO_CUSTOM_CONVERTER = 20;
        public const int NMEA_TO_CUSTOM_CONVERTER = 21;
        public const int MULTIPLEXER_X4 = 22;
        public const int MULTIPLEXER_X8 = 23;
    }
}
