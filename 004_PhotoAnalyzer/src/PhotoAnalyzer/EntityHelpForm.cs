/*
 * Shows a borderless, drop-shadowed help popup that describes one processing block of a profile,
 * chosen by entity ID and profile version. The caller passes the version, ID and display name to
 * SetInfo, which skips a repeat of the last request and otherwise dispatches to a describing
 * method for that ID. Each describing method either shows a deprecation notice for profiles older
 * than 1.1.0, or resizes the form and rewrites the rich text box from scratch. The nested
 * TextBuilder wraps the designer-created RichTextBox and appends styled text runs through chained
 * calls. Key presses only raise HideRequestEvent, so the owner decides when the popup is hidden.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PhotoAnalyzer
{
    /// <summary>
    /// Borderless popup form. Its content depends entirely on the last SetInfo call, and its size
    /// is set by whichever describing method ran last.
    /// </summary>
    public class EntityHelpForm : Form
    {
        #region Constants

        /// <summary>
        /// Win32 window class style that asks the system to draw a drop shadow under the window.
        /// CreateParams ORs it in, which gives the borderless form a visible edge against whatever
        /// lies behind it.
        /// </summary>
        static readonly int CS_DROPSHADOW = 0x00020000;
        /// <summary>
        /// Win32 message identifier for painting the non-client area (frame and caption) of a
        /// window.
        /// </summary>
        static readonly int WM_NCPAINT = 0x0085;

        /// <summary>
        /// Threshold for every describing method. A profile version that compares below this value
        /// gets the deprecation notice instead of the full description. Because Version treats an
        /// undefined build as -1, a two-part version such as 1.1 compares below 1.1.0 and is also
        /// shown as deprecated.
        /// </summary>
        static readonly Version Profile_v1_1_0 = new Version(1, 1, 0);

        #endregion

        #region Fields

        /// <summary>
        /// Starts at -1 so that the first SetInfo call is not mistaken for a repeat. The only
        /// exception is a first call with ID -1 and version 0.0, which matches the defaults and
        /// returns early without drawing anything.
        /// </summary>
        int mEntityID = -1;
        /// <summary>
        /// Starts as 0.0 (Version's parameterless constructor). It is replaced on every SetInfo
        /// call that is not skipped.
        /// </summary>
        Version mProfileVersion = new Version();
        /// <summary>
        /// Name shown as the header of the popup. It is only updated when SetInfo is not skipped,
        /// so a call that repeats the ID and version with a different name leaves the old name in
        /// place.
        /// </summary>
        string mEntityName = string.Empty;

        /// <summary>
        /// Styled writer over rtbInfo. It is created in __InitializeComponent, so no describing
        /// method can run before the constructor has finished.
        /// </summary>
        TextBuilder mText;

        #endregion

        #region Events

        /// <summary>
        /// Raised with no arguments. The subscriber decides what hiding means, for example hiding
        /// the form or moving focus away.
        /// </summary>
        public delegate void HideRequest();
        /// <summary>
        /// Raised on each key press that reaches ProcessCmdKey. With no subscriber, nothing happens
        /// and the key is processed normally.
        /// </summary>
        public event HideRequest HideRequestEvent;

        #endregion

        #region Properties

        /// <summary>
        /// Auto-property with no logic. Setting it does not show, hide, focus or redraw the form.
        /// </summary>
        public bool IsActive { get; set; }

        #endregion

        /// <summary>
        /// Static font set with the same sizes and styles as some entries in TextBuilder.Fonts.
        /// Being static readonly, each Font is created once and shared by every instance of the
        /// form.
        /// </summary>
        public class Fonts
        {
            public static readonly Font Header = new Font("Arial", 12, FontStyle.Bold | FontStyle.Italic);
            public static readonly Font Property = new Font("Arial", 9, FontStyle.Bold | FontStyle.Italic);
            public static readonly Font Text = new Font("Arial", 9, FontStyle.Regular);
        }


        /// <summary>
        /// The order matters. The designer method must create rtbInfo before __InitializeComponent
        /// hands it to TextBuilder, whose constructor throws on a null box.
        /// </summary>
        public EntityHelpForm()
        {
            InitializeComponent();
            __InitializeComponent();
        }

        /// <summary>
        /// Updates the popup for one block. If both the ID and the version equal the previous call,
        /// nothing is redrawn and the name is not updated. Otherwise the version and name are
        /// stored first, because every describing method reads them while writing. Example:
        /// SetInfo(1.1.0, UART_INPUT, "In") twice in a row draws once. Changing only the version to
        /// 1.0.0 redraws the block as deprecated.
        /// </summary>
        public void SetInfo(Version profileVersion, int entityID, string entityName)
        {
            // Version overloads == to compare component by component, so an equal version given as
            // a new instance still counts as a repeat.
            if (mEntityID == entityID && mProfileVersion == profileVersion)
            {
                return;
            }

            mProfileVersion = profileVersion;
            mEntityName = entityName;

            // Switch case labels must be compile-time constants, so each EntityIDs member used
            // here is a constant. Two IDs with the same value would not compile.
            switch (entityID)
            {
                case EntityIDs.UART_INPUT:
                    __AboutUartInput();
                    break;

                case EntityIDs.UDP_UNICAST_RECEIVER:
                    __AboutUnicastReceiver();
                    break;

                case EntityIDs.UDP_MULTICAST_RECEIVER:
                    __AboutMulticastReceiver();
                    break;

                case EntityIDs.USB_INPUT:
                    __AboutUsbInput();
                    break;

                case EntityIDs.UART_OUTPUT:
                    __AboutUartOutput();
                    break;

                case EntityIDs.UDP_UNICAST_SENDER:
                    __AboutUnicastSender();
                    break;

                case EntityIDs.UDP_MULTICAST_SENDER:
                    __AboutMulticastSender();
                    break;

                case EntityIDs.USB_OUTPUT:
                    __AboutUsbOutput();
                    break;

                case EntityIDs.NMEA_ID_FILTER:
                    __AboutNmeaIdFilter();
                    break;

                case EntityIDs.MESSAGE_FILTER:
                    __AboutMessageFilter();
                    break;

                case EntityIDs.CUSTOM_FILTER:
                    __AboutCustomFilter();
                    break;

                case EntityIDs.NMEA_ID_CHANGER:
                    __AboutNmeaIdChanger();
                    break;

                case EntityIDs.NMEA_MESSAGE_COMBINER:
                    __AboutNmeaMessageCombiner();
                    break;

                case EntityIDs.NMEA_FREQUENCY_CHANGER:
                    __AboutNmeaFrequencyChanger();
                    break;

                case EntityIDs.NMEA_UDPBC_TAG_CHANGER:
                    __AboutNmeaUdPbCTagChanger();
                    break;

                case EntityIDs.NMEA_VALUE_CONVERTER:
                    __AboutNmeaValueConverter();
                    break;

                case EntityIDs.NMEA_WINDSPEED_UNITS_CONVERTER:
                    __AboutNmeaWindSpeedUnitsConverter();
                    break;

                case EntityIDs.BACKUP_CHANNEL:
                    __AboutBackupChannel();
                    break;

                case EntityIDs.CUSTOM_TO_NMEA_CONVERTER:
                    __AboutCustomToNmeaConverter();
                    break;

                case EntityIDs.CUSTOM_TO_CUSTOM_CONVERTER:
                    __AboutCustomToCustomConverter();
                    break;

                case EntityIDs.NMEA_TO_CUSTOM_CONVERTER:
                    __AboutNmeaToCustomConverter();
                    break;

                case EntityIDs.MULTIPLEXER_X4:
                    __AboutMux_x4();
                    break;

                case EntityIDs.MULTIPLEXER_X8:
                    __AboutMux_x8();
                    break;

                // Any ID not listed falls back to a small popup showing only the name and the
                // version line.
                default:
                    __UnknownEntity();
                    break;
            }

            // Stored only after the describing method returns. If drawing throws, the old ID
            // stays, and the next identical call is not skipped but tries again.
            mEntityID = entityID;
        }

        /// <summary>
        /// Adds the drop-shadow class style on top of whatever the base form requests. Windows
        /// reads these parameters when the window handle is created, so the shadow is applied from
        /// the start.
        /// </summary>
        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                CreateParams param = base.CreateParams;
                param.ClassStyle = param.ClassStyle | CS_DROPSHADOW;
                return param;
            }
        }

        /// <summary>
        /// Every key press that reaches command-key processing, including plain ones such as arrows
        /// or Escape, asks the owner to hide the popup. The key is still passed to the base handler
        /// afterwards, so the rich text box gets its normal handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            HideRequestEvent?.Invoke();
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Private Functions: Show Info about Entities

        /// <summary>
        /// Runs after the designer code. Removing the border leaves only the drop shadow and the
        /// panel's single-line border as the frame. The Info background matches rtbInfo's own Info
        /// background, so the padding around the text blends in. 600x300 is only a starting size,
        /// because every describing method sets its own.
        /// </summary>
        private void __InitializeComponent()
        {
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

            this.BackColor = System.Drawing.SystemColors.Info;
            this.Size = new System.Drawing.Size(600, 300);

            mText = new EntityHelpForm.TextBuilder(rtbInfo);
        }

        /// <summary>
        /// Used for IDs without a description. The form is shrunk to 500x80, which fits the header
        /// and version lines. The box is cleared first, because TextBuilder only appends.
        /// </summary>
        private void __UnknownEntity()
        {
            this.Size = new System.Drawing.Size(500, 80);

            mText.Clear();
            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion);
        }

        /// <summary>
        /// Common notice for profiles below 1.1.0, sized at 500x110 for the header, the version
        /// line and two short lines of text. It uses the same stored name and version as the full
        /// description, so the reader sees which block and which version are being refused.
        /// </summary>
        private void __ShowAsDeprecated()
        {
            this.Size = new System.Drawing.Size(500, 110);

            mText.Clear();
            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion).NewLine();
            // The bold word and the plea share one paragraph, separated by a line break.
            mText.AddBold("Deprecated.").NewLine().Add("Please use the new version of the profile and firmware...");
        }

        /// <summary>
        /// Longest of the input descriptions, covering port, line settings and the raw/NMEA switch.
        /// Every describing method follows the same steps: the version gate, then a fixed size,
        /// then clearing the box, then appending. Skipping Clear would append a second description
        /// below the previous one.
        /// </summary>
        private void __AboutUartInput()
        {
            // Returns straight after the notice, so the size and text below are never applied to
            // an old profile.
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            // Hand-fitted to the amount of text that follows. If lines are added without enlarging
            // the height, the rich text box needs scrolling to show them.
            this.Size = new System.Drawing.Size(800, 390);

            mText.Clear();

            // AddHeader and AddSubheader each end their own line, so this single NewLine leaves
            // one blank line before the paragraph header.
            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
                .NewLine()
                .AddParagraphHeader("Brief description");
            mText.Add("\tThis block uses RS-485/RS-422 universal ports to receive data. Depending on the settings, the output messages are marked as raw or NMEA.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("In::Port")
                .Add("- Any value from: ").AddBold("In1, In2, Ch1, Ch2, Ch3, Ch4.").NewLine();

            mText.AddProperty("In::Baudrate")
                .Add("- Any value from: ").AddBold("2400, 4800, 9600, 19200, 38400, 57600, 115200.").NewLine();

            mText.AddProperty("In::Parity")
                .Add("- Any value from: ").AddBold("None, Even, Odd.").NewLine();

            mText.AddProperty("In::Stopbits")
                .Add("- Any value from: ").AddBold("One, Two.").NewLine().NewLine();

            // The raw/NMEA switch explained here is referred to by later blocks that say 'same
            // meaning as UART Input'. Changes to the wording here therefore also affect how those
            // descriptions read.
            mText.AddProperty("Stream::EnableRawData")
                .Add("- If the property value is '").AddBold("No")
                .Add("', only NMEA messages are transmitted to the block output.");
            mText.Add(" If the value is '").AddBold("Yes").Add("', then any incoming data is transmitted to the block output, and the messages are marked as ").AddBold("'Raw'.").NewLine().NewLine();

            // These three NmeaStream properties are the reference that several other describing
            // methods point back to instead of repeating the text.
            mText.AddProperty("NmeaStream::CrcCheck")
                .Add(" - Any value from: ").AddBold("Yes, No.");
            mText.Add(" If the property value is '").AddBold("Yes")
                .Add("', only NMEA messages with correct checksum are transmitted to the block output.");
            mText.Add(" Otherwise, any NMEA messages are transmitted to the output.");
            mText.Add(" This property is only used if '").AddBold("Stream::EnableRawData").Add("' is set to '").AddBold("No'.").NewLine().NewLine();

            mText.AddProperty("NmeaStream::CrcType")
                .Add(" - Any value from: ").AddBold("NMEA, Yokogawa.").Add(" This property is only used if '").AddBold("Stream::EnableRawData")
                .Add("' is set to '").AddBold("No'.").NewLine();

            mText.AddProperty("NmeaStream::CommaAfterHeader")
                .Add(" - Any value from: ").AddBold("Yes, No.");
            mText.Add(" If the value is '").AddBold("Yes")
                .Add("', the length of the message header is determined after the start character down to the comma.");
            // The help text states the rule that a header other than 5 characters is rejected.
            // This method only displays that rule and does not enforce it.
            mText.Add(" If the header length is not equal to 5 characters, the message is skipped (as invalid).");
            mText.Add(" If the value is '").AddBold("No")
                .Add("', the length of the header is considered to be 5 characters.");
            mText.Add(" This property is only used if '").AddBold("Stream::EnableRawData")
                .Add("' is set to '").AddBold("No'.");
        }

        /// <summary>
        /// Receiver counterpart of the UART input description. The block-specific parts are the UDP
        /// port and the UdPbC header option. Instead of repeating the CRC and header-comma rules,
        /// it refers the reader to the 'UART Input' description.
        /// </summary>
        private void __AboutUnicastReceiver()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            // 225 pixels covers the shorter property list. The multicast receiver needs 240
            // because it has one extra property line.
            this.Size = new System.Drawing.Size(800, 225);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
                .NewLine()
                .AddParagraphHeader("Brief description");
            mText.Add("\tThis block receives NMEA messages over Ethernet, using the UDP protocol.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Eth::Port")
                .Add("- Port number on which messages are received.").NewLine().NewLine();

            mText.AddProperty("NmeaStream::UdPbC_Block")
                .Add("- The property is used to specify whether a 'UdPbC' header will be used in the input messages.").NewLine();

            mText.AddProperty("NmeaStream::CrcCheck")
                .Add("- Has the same meaning as the corresponding property in the '")
                .AddBold("UART Input").Add("' block.").NewLine();

            mText.AddProperty("NmeaStream::CrcType")
                .Add("- Has the same meaning as the corresponding property in the '")
                .AddBold("UART Input").Add("' block.").NewLine();

            mText.AddProperty("NmeaStream::CommaAfterHeader")
                .Add("- Has the same meaning as the corresponding property in the '")
                .AddBold("UART Input").Add("' block.");
        }

        /// <summary>
        /// Same layout as the unicast receiver with one additional property, the receive IP that
        /// selects the multicast group source.
        /// </summary>
        private void __AboutMulticastReceiver()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 240);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
                .NewLine()
                .AddParagraphHeader("Brief description");
            mText.Add("\tThis block joins a multicast group to receive NMEA messages over Ethernet using the UDP protocol.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Eth::ReceiveIP")
                .Add("- IP address from which messages are received.").NewLine();
            mText.AddProperty("Eth::Port")
                .Add("- Port number on which messages are received.").NewLine().NewLine();

            mText.AddProperty("NmeaStream::UdPbC_Block")
                .Add("- The property is used to specify whether a 'UdPbC' header will be used in the input messages.").NewLine();

            mText.AddProperty("NmeaStream::CrcCheck")
                .Add("- Has the same meaning as the corresponding property in the '").AddBold("UART Input").Add("' block.").NewLine();

            mText.AddProperty("NmeaStream::CrcType")
                .Add("- Has the same meaning as the corresponding property in the '").AddBold("UART Input").Add("' block.").NewLine();

            mText.AddProperty("NmeaStream::CommaAfterHeader")
                .Add("- Has the same meaning as the corresponding property in the '").AddBold("UART Input").Add("' block.");
        }

        /// <summary>
        /// USB has no port or line settings, so only the raw-data switch and the three NMEA stream
        /// properties are listed, all referring to the UART input description.
        /// </summary>
        private void __AboutUsbInput()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 210);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
                .NewLine()
                .AddParagraphHeader("Brief description");
            mText.Add("\tThis block uses USB port to receive data. Depending on the settings, the output messages are marked as raw or NMEA.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Stream::EnableRawData")
                .Add("- Has the same meaning as the corresponding property in the '")
                .AddBold("UART Input").Add("' block.").NewLine().NewLine();

            mText.AddProperty("NmeaStream::CrcCheck")
                .Add("- Has the same meaning as the corresponding property in the '").AddBold("UART Input").Add("' block.").NewLine();

            mText.AddProperty("NmeaStream::CrcType")
                .Add("- Has the same meaning as the corresponding property in the '").AddBold("UART Input").Add("' block.").NewLine();

            mText.AddProperty("NmeaStream::CommaAfterHeader")
                .Add("- Has the same meaning as the corresponding property in the '").AddBold("UART Input").Add("' block.");
        }

        /// <summary>
        /// Output side of the UART block. The port list leaves out In1 and In2 (only Ch1 to Ch4),
        /// and there are no CRC-check or raw-data properties, because output messages are always
        /// sent with a checksum.
        /// </summary>
        private void __AboutUartOutput()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 255);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
                .NewLine()
                .AddParagraphHeader("Brief description");
            mText.Add("\tThis block uses RS-485/RS-422 universal ports for data transmission. The block transmits all messages that it receives as input (raw, custom, NMEA).").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Out::Port")
                .Add("- Any value from: ").AddBold("Ch1, Ch2, Ch3, Ch4.").NewLine();
            mText.AddProperty("Out::Baudrate")
                .Add("- Any value from: ").AddBold("2400, 4800, 9600, 19200, 38400, 57600, 115200.").NewLine();
            mText.AddProperty("Out::Parity")
                .Add("- Any value from: ").AddBold("None, Even, Odd.").NewLine();
            mText.AddProperty("Out::Stopbits")
                .Add("- Any value from: ").AddBold("One, Two.").NewLine().NewLine();

            mText.AddProperty("NmeaStream::CrcType")
                .Add(" - Any value from: ").AddBold("NMEA, Yokogawa.").Add(" Output messages always have a checksum (CRC).").NewLine();

            mText.AddProperty("NmeaStream::CommaAfterHeader")
                .Add(" - Any value from: ").AddBold("Yes, No.").Add(" Specifies whether to add a comma after the header or not.");

        }

        /// <summary>
        /// The only sender whose text lists source and target addresses. Three NmeaStream
        /// properties are marked as applying only when raw data is disabled.
        /// </summary>
        private void __AboutUnicastSender()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 325);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
                .NewLine()
                .AddParagraphHeader("Brief description");
            mText.Add("\tThis block transmits data over Ethernet using the UDP protocol.");
            mText.Add(" Depending on the settings, the block transmits either NMEA messages or raw data.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Eth::SourcePort")
                .Add("- Port number from which messages are sent.").NewLine();
            mText.AddProperty("Eth::TargetIP")
                .Add("- IP address to which messages are sent.").NewLine();
            mText.AddProperty("Eth::TargetPort")
                .Add("- Port number to which messages are sent.").NewLine().NewLine();

            mText.AddProperty("Stream::EnableRawData")
                .Add("- If the property value is '").AddBold("No").Add("', only NMEA messages are transmitted.");
            mText.Add(" If the value is '").AddBold("Yes").Add("', then any incoming data is transmitted.").NewLine().NewLine();

            mText.AddProperty("NmeaStream::UdPbC_Block")
                .Add("- The property is used to specify whether a 'UdPbC' header will be used in the output messages.").NewLine();
            // Called on the text builder, not the property chain, so it continues the UdPbC line
            // after the preceding NewLine and starts with a leading space.
            mText.Add(" This property is only used if '").AddBold("Stream::EnableRawData").Add("' is set to '").AddBold("No'.").NewLine().NewLine();

            mText.AddProperty("NmeaStream::CrcType")
                .Add(" - Any value from: ").AddBold("NMEA, Yokogawa.");
            mText.Add(" This property is only used if '").AddBold("Stream::EnableRawData").Add("' is set to '").AddBold("No'.").NewLine();

            mText.AddProperty("NmeaStream::CommaAfterHeader")
                .Add(" - Any value from: ").AddBold("Yes, No.");
            mText.Add(" This property is only used if '").AddBold("Stream::EnableRawData").Add("' is set to '").AddBold("No'.");
        }

        /// <summary>
        /// The shortest description. It refers to the unicast sender and adds an italic note that
        /// only NMEA is sent. The 110-pixel height fits the header, the version line and one
        /// paragraph.
        /// </summary>
        private void __AboutMulticastSender()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 110);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
                .NewLine()
                .AddParagraphHeader("Brief description.");
            mText.Add("\tThe block is similar to '").AddBold("Unicast Sender").Add("', but is used to send multicast messages.");
            // Appended straight after the previous sentence with no space or line break in
            // between.
            mText.AddItalic("This block transmits NMEA messages only.");
        }

        /// <summary>
        /// Output-only USB block with just the CRC type and header-comma properties. The paragraph
        /// headers here end with a period or colon, unlike most other descriptions.
        /// </summary>
        private void __AboutUsbOutput()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 165);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
                .NewLine()
                .AddParagraphHeader("Brief description.");
            mText.Add("\tThis block uses the USB port to transmit data. The block transmits all messages that it receives as input (raw, custom, NMEA).").NewLine().NewLine();

            mText.AddParagraphHeader("Properties:");
            mText.AddProperty("NmeaStream::CrcType")
                .Add(" - Any value from: ").AddBold("NMEA, Yokogawa.").Add(" Output messages always have a checksum (CRC).").NewLine();

            mText.AddProperty("NmeaStream::CommaAfterHeader")
                .Add(" - Any value from: ").AddBold("Yes, No.").Add(" Specifies whether to add a comma after the header or not.");
        }

        /// <summary>
        /// Explains header masks with '?' wildcards and the Filtered/Rejected outputs. It ends with
        /// four example lines in monospace so the message texts line up.
        /// </summary>
        private void __AboutNmeaIdFilter()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 365);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
                .NewLine()
                .AddParagraphHeader("Brief description");
            mText.Add("\tThis block is used to filter NMEA messages by header.");
            mText.Add(" Only NMEA messages matching the mask are transmitted to the '")
                .AddBold("Filtered").Add("' output. All other messages are transmitted to the '").AddBold("Rejected").Add("' output.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Data::ID_Pattern")
                .Add(" - Specifies the filtering criteria.");
            mText.Add(" The '?' sign is used to define that any character can be placed in the appropriate header position,");
            mText.Add(" otherwise the character must be the same as in the pattern.").NewLine().NewLine();

            mText.AddProperty("Data::CaseSensitive")
                .Add(" - If the value is '").AddBold("Yes").Add("',");
            mText.Add(" the characters in the message header must strictly correspond to the characters in the pattern.");
            mText.Add(" Otherwise, the case of the header characters is irrelevant.").NewLine().NewLine();

            mText.AddProperty("Data::CrcCheck")
                .Add("- Has the same meaning as the corresponding property in the '").AddBold("UART Input").Add("' block.").NewLine().NewLine();

            // The example messages and checksums are literal strings. Nothing here parses or
            // checks them, so any edit to a sample needs its checksum worked out by hand.
            mText.AddParagraphHeader("Examples");
            mText.Add("\tSettings: ID_Pattern = '").AddBold("??HDT").Add("', CaseSensitive = '")
                .AddBold("Yes").Add("', CrcCheck = '").AddBold("Yes").Add("'.").NewLine();
            mText.NewLine();
            mText.AddMono("\t\t$INHDT,123,456*58").Add("\t - filtered").NewLine();
            mText.AddMono("\t\t$INHDT,123,456*7C").Add("\t - rejected (invalid CRC)").NewLine();
            mText.AddMono("\t\t$XXHDT,123,456*5F").Add("\t - filtered").NewLine();
            mText.AddMono("\t\t$XXhdt,123,456*7F").Add("\t - rejected (invalid case of 'hdt')");
        }

        /// <summary>
        /// Filters on the message type marker (NMEA, Raw or Custom) rather than on content. It has
        /// a single property, so the form is kept short at 165 pixels.
        /// </summary>
        private void __AboutMessageFilter()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 165);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block is used to filter messages by type. If the input message type corresponds to the specified settings, the message is sent to the '").AddBold("Filtered");
            mText.Add("' output, otherwise to the '").AddBold("Rejected").Add("' output.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Stream::Type")
                .Add(" - Any value from: ").AddBold("NMEA, Raw, Custom.");
        }

        /// <summary>
        /// Describes framing raw bytes into Custom messages by header, size, timeout and CRC, and
        /// is one of the widest popups at 1000 pixels. The example diagram relies on monospace
        /// fonts so that the bars and labels line up with the byte columns.
        /// </summary>
        private void __AboutCustomFilter()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(1000, 440);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block accepts only raw data as input.");
            mText.Add(" If the input data corresponds the specified criteria, it is passed to the output and is marked as Custom.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Frame::Size")
                .Add(" - Value range in bytes [2 .. 100].").NewLine();
            mText.AddProperty("Frame::Timeout (ms)")
                .Add(" - If no packet has received within the specified time, the data starting from the");
            mText.Add(" last found header is discarded and the packet reception starts again.").NewLine().NewLine();

            mText.AddProperty("Header::Size")
                .Add(" - Value range in bytes [1 .. 4].").NewLine();
            mText.AddProperty("Header::Data")
                .Add(" - Data (max. 4 bytes). After receiving the header,");
            mText.Add(" the packet reception timer is started.").NewLine().NewLine();

            mText.AddProperty("CRC::Size")
                .Add(" - Value range in bytes [0 .. 4]. If the property value is '0', CRC is not used.").NewLine();
            mText.AddProperty("CRC::StartPos")
                .Add(" - Start position in the frame for CRC calculation.").NewLine();
            mText.AddProperty("CRC::EndPos")
                .Add(" - End position in the frame for CRC calculation").NewLine();
            mText.AddProperty("CRC::Type")
                .Add(" - Any value from: ").AddBold("ADD, XOR").Add(". CRC calculation method.").NewLine().NewLine();

            mText.AddParagraphHeader("Example");
            mText.Add("\tThe frame to be received:").NewLine();
            // The spacing in this bold monospace line and in the two lines that follow is aligned
            // character by character with the byte row below. Changing the byte string means
            // realigning all four lines.
            mText.AddMonoBold("\t\t| Header  |                                  | CRC |").NewLine();
            mText.AddMono("\t\t57-00-FF-00-9E-8F-00-00-AD-08-00-00-03-00-06-41").NewLine();
            mText.AddMono("\t\t|                                         |").NewLine();
            mText.AddMonoBold("\t\tStartPos for CRC                          EndPos for CRC").NewLine().NewLine();

            mText.Add("\tSettings to receive the frame:").NewLine();
            mText.Add("\t\tFrame::Size = ").AddBold("16");
            mText.Add(",   Frame::Timeout = 200");
            mText.Add(",   Header::Size = ").AddBold("4");
            // The decimal value and its hex form describe the same number. The frame's first four
            // bytes 57-00-FF-00, read low byte first, give 0x00FF0057.
            mText.Add(",   Header::Data = ").AddBold("16711767").Add("(0x00FF0057),").NewLine();
            mText.Add("\t\tCRC::Size = ").AddBold("1");
            mText.Add(",   CRC::StartPos = ").AddBold("0");
            // With CRC::Size 1 on a 16-byte frame, positions 0 to 15 span the whole frame as drawn
            // by the StartPos and EndPos markers above.
            mText.Add(",   CRC::EndPos = ").AddBold("15");
            mText.Add(",   CRC::Type = ").AddBold("ADD.");
        }

        /// <summary>
        /// Explains rewriting NMEA headers with a pattern in which '?' keeps the original
        /// character. In the examples, a changed header letter case changes the shown checksum (58
        /// becomes 78), while '?????' leaves the message unchanged.
        /// </summary>
        private void __AboutNmeaIdChanger()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 270);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block accepts only NMEA messages as input.");
            mText.Add(" The message is sent to the output with a modified header according to the pattern.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Data::ID_Pattern")
                .Add(" - Specifies the header replacement pattern.");
            mText.Add(" The '?' sign is used to define that the character will be placed in the appropriate header position from the header of the original message,");
            mText.Add(" otherwise the character will be the same as in the pattern.").NewLine().NewLine();

            mText.AddParagraphHeader("Examples");
            // Column widths in this header row and the rule line must match the example rows,
            // because monospace alignment is the only thing keeping the table readable.
            mText.AddMonoBold("\t Input message      | ID_Pattern  | Output message").NewLine();
            mText.AddMono("\t-------------------------------------------------------").NewLine();
            mText.AddMono("\t $INHDT,123,456*58  |    ??XXX    | $INXXX,123,456*58").NewLine();
            mText.AddMono("\t $INHDT,123,456*58  |    ??xxx    | $INxxx,123,456*78").NewLine();
            mText.AddMono("\t $INHDT,123,456*58  |    ?????    | $INHDT,123,456*58");
        }

        /// <summary>
        /// The most involved description, at 1000x465. It covers two header wildcards ('?' for the
        /// first message, '!' for the second) and the {X:Y} argument references, including '+'
        /// concatenation and empty arguments.
        /// </summary>
        private void __AboutNmeaMessageCombiner()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(1000, 465);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block is used to create a new NMEA message based on two input NMEA messages according to the specified pattern.");
            mText.Add(" Non-NMEA messages received at the block's input are ignored.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Data::ID_Pattern")
                .Add(" - Specifies the new message header pattern.");
            mText.Add(" The '?' sign is used to define that character of first message header should be used in the appropriate position.");
            mText.Add(" The '!' sign is used to define that character of second message should be used in the appropriate position.");
            mText.Add(" Otherwise the same character will be set to the same position.").NewLine().NewLine();

            mText.AddProperty("Data::MessagePattern")
                .Add(" - Specifies a pattern for creating a new message.");
            mText.Add(" The pattern is assigned according to this rule: ")
                .AddBold("{X:Y},,Arg1,Arg2").Add(". Arguments are listed separated by commas.");
            mText.Add(" It is allowed to use an empty argument. ").AddBold("X")
                .Add(" - message number, possible values: ").AddBold("1")
                .Add(" (first message), ").AddBold("2").Add(" (second message).");
            mText.Add(" ").AddBold("Y").Add(" - argument number inside the corresponding message.")
                .Add(" Use the '").AddBold("+").Add("' sign to concatenate arguments (example: {1:1}+{2:3}).").NewLine().NewLine();

            mText.AddProperty("Data::Delay (ms)")
                .Add(" - Specifies maximum allowed time interval in milliseconds between the first and second messages.").NewLine().NewLine();

            mText.AddParagraphHeader("Examples");
            mText.AddMonoBold("\t Input   | Input message           | ID_Pattern  | MessagePattern             | Output message").NewLine();
            mText.AddMono("\t-------------------------------------------------------------------------------------------------------").NewLine();
            mText.AddMono("\t First   | $FFMSG,1,2,3,4,A*30     |    ??HDT    | {1:1},T                    |  $FFHDT,1,T*3D").NewLine();
            mText.AddMono("\t         |                         |    HEHDT    | {1:1},T                    |  $HEHDT,1,T*30").NewLine();
            mText.AddMono("\t         |                         |    INHDT    | {1:3},T                    |  $INHDT,3,T*38").NewLine();
            mText.AddMono("\t         |                         |    INHDT    | {1:1},{2:3},T              |  $INHDT,1,30,T*15").NewLine();
            mText.AddMono("\t-------------------------------------------------------------------------------------------------------").NewLine();
            // Worked example of '+': {1:1} is 1 from the first message and {2:3} is 30 from the
            // second, so their concatenation gives 130. The reversed order in the row after next
            // gives 301.
            mText.AddMono("\t Second  | $SSMSG,10,20,30,40,T*25 |    !!HDT    | {1:1}+{2:3},32,T           |  $SSHDT,130,32,T*13").NewLine();
            mText.AddMono("\t         |                         |    !!HDT    | {1:1},,{1:1}+{2:3},,{2:3}  |  $SSHDT,1,,130,,30*74").NewLine();
            mText.AddMono("\t         |                         |    !!HDT    | {1:1},,{2:3}+{1:1},,{2:3}  |  $SSHDT,1,,301,,30*74").NewLine();
            mText.AddMono("\t         |                         |    ??HDT    | {1:1},{1:1}                |  $FFHDT,1,1*58");
        }

        /// <summary>
        /// Frequency changer, with input and output rates limited to 1 to 1000 Hz, and a hold-over
        /// delay during which output continues after the input stops.
        /// </summary>
        private void __AboutNmeaFrequencyChanger()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 210);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block accepts only NMEA messages as input");
            mText.Add(" and is used to increase or decrease the message frequency.");
            mText.Add(" If messages are received at a high frequency over Ethernet,");
            mText.Add(" you can reduce the message transmission rate for sending over UART.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Data::InputFrequency (Hz)")
                .Add(" - Input frequency (Hz), value range [1 .. 1000].").NewLine();
            mText.AddProperty("Data::OutputFrequency (Hz)")
                .Add(" - Output frequency (Hz), value range [1 .. 1000]").NewLine();
            mText.AddProperty("Data::Delay (ms)")
                .Add(" - After the input messages disappear,");
            mText.Add(" the output messages will be transmitted for the time period specified in this property.");
        }

        /// <summary>
        /// Single-property description for setting the 's' tag. It uses the 150-pixel height, which
        /// fits one property line.
        /// </summary>
        private void __AboutNmeaUdPbCTagChanger()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 150);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block accepts only NMEA messages as input and is used to add or change the value of 's' tag.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Data::Tag s")
                .Add(" - Specifies the value of tag.");
        }

        /// <summary>
        /// Covers argument selection, the processor type, the pattern and number formatting,
        /// followed by two example tables. At 1000x505 it is the largest popup, because both tables
        /// need their full width.
        /// </summary>
        private void __AboutNmeaValueConverter()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(1000, 505);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block accepts only NMEA messages as input and is used to convert the numerical value of the message argument.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Data::ReplacementField")
                .Add(" - Specifies the number of the message argument to be changed, value range [1 .. 99].").NewLine();
            mText.AddProperty("Data::Processor")
                .Add(" - The property is used to select the type of operation to be performed on the value.").NewLine();
            mText.AddProperty("Data::ProcessorPattern")
                .Add(" - The property is used to specify the value conversion pattern.").NewLine();
            mText.AddProperty("Data::FloatFormatting")
                .Add(" The property is used to specify the representation of the value.");
            mText.NewLine().NewLine();

            mText.AddParagraphHeader("Examples");

            // FloatFormatting reads as total digits before the point and decimals after it. For
            // example, 5.1 applied to 36.1234 gives 00036.1, which is five integer digits and one
            // decimal.
            mText.AddMonoBold("\t FloatFormatting | Original | Converted | Note").NewLine();
            mText.AddMono("\t--------------------------------------------------------------------------------------------------------------------------").NewLine();
            mText.AddMono("\t 0               | 36       | 36        | Integer value").NewLine();
            mText.AddMono("\t 5               | 36       | 00036     | Integer value with a fixed number of digits").NewLine();
            mText.AddMono("\t 0.2             | 36       | 36.00     | Real number with a given number of decimal places").NewLine();
            mText.AddMono("\t 0.2             | 36.1     | 36.10     | -\"-").NewLine();
            mText.AddMono("\t 0.2             | 36.1234  | 36.12     | -\"-").NewLine();
            mText.AddMono("\t 5.1             | 36.1234  | 00036.1   | Real number with a fixed number of digits, and given number of decimal places").NewLine();
            mText.NewLine().NewLine();

            mText.AddMonoBold("\t Processor     | ReplacementField | ProcessorPattern | Input message     | Output message      | Note").NewLine();
            mText.AddMono("\t---------------------------------------------------------------------------------------------------------------------------").NewLine();
            mText.AddMono("\t Change Degree | 2                | 0                | $XXYYY,5,120,5*46 | $XXYYY,5,120,5*46   | Arg2 = 120° + 0° = 120°").NewLine();
            // The degree rows wrap around at 360: 385 + 0 gives 25, 120 + 240 = 360 gives 0, and
            // 385 + 240 = 625 gives 265.
            mText.AddMono("\t -\"-           | 2                | 0                | $XXYYY,5,385,5*4B | $XXYYY,5,25,5*72    | Arg2 = 385° + 0° = 25°").NewLine();
            mText.AddMono("\t -\"-           | 2                | 240              | $XXYYY,5,120,5*46 | $XXYYY,5,0,5*45     | Arg2 = 120° + 240° = 0°").NewLine();
            mText.AddMono("\t -\"-           | 2                | 240              | $XXYYY,5,385,5*4B | $XXYYY,5,265,5*44   | Arg2 = 385° + 240° = 265°").NewLine();
            mText.AddMono("\t Arithm. Calc. | 2                | 0                | $XXYYY,5,120,5*46 | $XXYYY,5,50,5*70    | Arg2 = Arg1 * 10").NewLine();
            mText.AddMono("\t -\"-           | 1                | 0                | $XXYYY,5,120,5*46 | $XXYYY,50,120,5*76  | Arg1 =Arg1 * 10").NewLine();
            mText.AddMono("\t -\"-           | 1                | 0                | $XXYYY,5,120,5*46 | $XXYYY,144,120,5*42 | Arg1 = Arg2/2 + Arg2");
        }

        /// <summary>
        /// Converts only the wind speed in MWV sentences and passes other NMEA messages through
        /// unchanged, as the last example row shows. Formatting refers to the value converter's
        /// description.
        /// </summary>
        private void __AboutNmeaWindSpeedUnitsConverter()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 305);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block accepts only NMEA messages as input and is used to convert wind speed units in the '??MWV' message.");
            mText.Add(" Other NMEA messages are sent to the output as is.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Data::OutputUnits")
                .Add(" - Specifies the measurement units for the output message.").NewLine();
            mText.AddProperty("Data::FloatFormatting")
                .Add(" - Has the same meaning as the corresponding property in the '")
                .AddBold("NMEA Value Converter").Add("' block.").NewLine();

            mText.NewLine();
            mText.AddParagraphHeader("Examples");
            mText.AddMonoBold("\t OutputUnits  | Input message            | Output message            | Note").NewLine();
            mText.AddMono("\t----------------------------------------------------------------------------------------------").NewLine();
            mText.AddMono("\t K (km/h)     | $WIMWV,275,R,5.6,K,A*3B  | $WIMWV,275,R,5.6,K,A*3B   | K (km/h) -> K (km/h)").NewLine();
            // Worked conversions consistent with the text: 5.6 m/s × 3.6 = 20.16, rounded to 20.2
            // km/h, and 5.6 knots × 1.852 ≈ 10.37, rounded to 10.4 km/h.
            mText.AddMono("\t K (km/h)     | $WIMWV,275,R,5.6,M,A*3D  | $WIMWV,275,R,20.2,K,A*08  | M (m/s) -> K (km/h)").NewLine();
            mText.AddMono("\t K (km/h)     | $WIMWV,275,R,5.6,N,A*3E  | $WIMWV,275,R,10.4,K,A*0D  | N (knots) -> K (km/h)").NewLine();
            mText.AddMono("\t K (km/h)     | $HEHDT,123,456,A*3F      | $HEHDT,123,456,A*3F       | Is not '??MWV' message");
        }

        /// <summary>
        /// Failover description. Main is forwarded while it is present, Backup takes over after the
        /// configured delay of silence on Main, and Main returns as soon as it reappears. The
        /// sentence is built from many short runs so that each input name can be bold.
        /// </summary>
        private void __AboutBackupChannel()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 200);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
                .NewLine()
                .AddParagraphHeader("Brief description");
            mText.Add("\tThis block is used for input channel redundancy.");
            mText.Add(" The block has inputs '").AddBold("Main").Add("' (primary), '").AddBold("Backup");
            mText.Add("' (redundant) and one output. The primary signal must be transmitted to input '").AddBold("Main");
            mText.Add("', the redundant signal to input '");
            mText.AddBold("Backup").Add("'. The signal from the '").AddBold("Main").Add("' input is sent to the output.");
            mText.Add(" If there is no signal at the input '").AddBold("Main").Add("' for a specified time,");
            mText.Add(" a signal from the input '").AddBold("Backup").Add("' is sent to the output.");
            mText.Add(" The primary signal will be sent to the output as soon as it appears.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Data::Delay (ms)")
                .Add(" - The property is used to set the switching time in milliseconds from the primary input to the redundant input.");
        }

        /// <summary>
        /// Explains extracting typed fields from Custom byte messages into an NMEA sentence: the
        /// StartPos:[r:]Type syntax, the list of types, pattern examples and a full conversion
        /// example.
        /// </summary>
        private void __AboutCustomToNmeaConverter()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(900, 460);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block accepts only Custom messages as input and is used to extract data from custom messages");
            mText.Add(" for subsequent conversion to an NMEA message. The result NMEA message is sent to the block output.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Data::NmeaHeader")
                .Add(" - Specifies the header for the result message.").NewLine();
            mText.AddProperty("Data::ExtractorPattern")
                .Add(" - Specifies a pattern for data extraction.").NewLine();
            mText.AddProperty("Data::FloatFormatting")
                .Add(" - Has the same meaning as the corresponding property in the '")
                .AddBold("NMEA Value Converter").Add("' block.").NewLine();
            mText.NewLine();
            mText.AddParagraphHeader("Pattern setting rules");
            mText.Add("\tThe pattern is specified in the following form: ")
                .AddBold("StartPos:[r:]Type").Add(", where '").AddBold("StartPos")
                .Add("' is the index of the first byte in the source message, '").AddBold("Type")
                .Add("' is the data type, '").AddBold("r").Add("' specifies the reverse byte order (optional parameter).");
            // Written as a new run with no leading space, so it joins the previous sentence
            // directly.
            mText.Add("If multiple data sources are required, they are listed with a '/' delimiter.");
            mText.NewLine();
            mText.Add("\tPossible data types:").NewLine();
            // Each type name is padded with spaces in monospace so that the descriptions after it
            // start in the same column.
            mText.AddMono("\t\t u8 (u16/u24/u32)     ").Add("- unsigned integer, 8 (16/24/32) bits").NewLine();
            mText.AddMono("\t\t i8 (i16/i24/i32)     ").Add("- signed integer, 8 (16/24/32) bits").NewLine();
            mText.AddMono("\t\t f                    ").Add("- float value, 32 bits").NewLine();
            mText.AddMono("\t\t s1 .. s99            ").Add("- string, min. length is 1, max. length is 99.").NewLine();
            mText.NewLine();
            mText.AddParagraphHeader("Pattern examples");
            mText.AddMono("\t0:u16/0:r:u16/0:s10").NewLine();
            mText.AddMono("\t2:f/2:r:f/4:i24/6:r:i32").NewLine();
            mText.NewLine();
            mText.AddParagraphHeader("Conversion example");
            mText.Add("\tSettings: NmeaHeader = ").AddBold("XXMSG")
                .Add(", ExtractionPattern = ").AddBold("0:u16/2:r:u16/0:f")
                .Add(", FloatFormatting = ").AddBold("0.2").NewLine();
            mText.Add("\tInput message: ").AddMonoBold("57 00 ff 00 9e 8f 00 00 ad 08 00 00 03 00 06 41").NewLine();
            // In the example output, 87 is bytes 57 00 read low byte first (0x0057), and 65280 is
            // ff 00 with 'r' reversing the order to 0xFF00.
            mText.Add("\tOutput message: ").AddMonoBold("$XXMSG,87,65280,0.00*5D");
        }

        /// <summary>
        /// Refers to the Custom to NMEA description for the extraction pattern, and adds only the
        /// header size and data of the custom message that is produced.
        /// </summary>
        private void __AboutCustomToCustomConverter()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 180);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block is similar to the '")
                .AddBold("Custom to NMEA Converter").Add("', but the output of the block generates a custom message.").NewLine().NewLine();

            mText.AddParagraphHeader("Properties");
            mText.AddProperty("Header::Size")
                .Add(" - Specifies the size of the result message header.").NewLine();
            mText.AddProperty("Header::Data")
                .Add(" - Specifies the header of the result message, if the size is not 0.").NewLine();
            mText.AddProperty("Data::ExtractorPattern")
                .Add(" - Has the same meaning as the corresponding property in the '")
                .AddBold("Custom to NMEA Converter").Add("' block.");
        }

        /// <summary>
        /// Two-sentence description pointing to the Custom to Custom converter. Its 110-pixel
        /// height fits only the header lines and one paragraph.
        /// </summary>
        private void __AboutNmeaToCustomConverter()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 110);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block is similar to the '")
                .AddBold("Custom to Custom Converter").Add("', but the block accepts NMEA messages as input data.");
        }

        /// <summary>
        /// Multiplexer description. It shares its text with the 8-input variant apart from the
        /// input count.
        /// </summary>
        private void __AboutMux_x4()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 110);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block is designed to redirect messages from different inputs to a single output.");
            mText.Add(" The block has 4 inputs.");
        }

        /// <summary>
        /// Same as the 4-input multiplexer except for the stated number of inputs. Both use the
        /// same 800x110 size.
        /// </summary>
        private void __AboutMux_x8()
        {
            if (mProfileVersion < Profile_v1_1_0)
            {
                __ShowAsDeprecated();
                return;
            }

            this.Size = new System.Drawing.Size(800, 110);

            mText.Clear();

            mText.AddHeader(mEntityName).AddSubheader(mProfileVersion)
            .NewLine()
            .AddParagraphHeader("Brief description");
            mText.Add("\tThis block is designed to redirect messages from different inputs to a single output.");
            mText.Add(" The block has 8 inputs.");
        }
        #endregion

        /// <summary>
        /// Fluent writer that appends styled runs to one RichTextBox. Each styled method sets the
        /// font and color at the insertion point before appending, so the appended run takes that
        /// style. Clear and NewLine set no style. A NewLine therefore takes on the style of the run
        /// before it.
        /// </summary>
        private class TextBuilder
        {
            /// <summary>
            /// Style table for the runs. Header and body text use Arial, and examples use Courier
            /// New so that table columns and diagrams line up.
            /// </summary>
            public class Fonts
            {
                public static readonly Font Header = new Font("Arial", 12, FontStyle.Bold | FontStyle.Italic);
                public static readonly Font Subheader = new Font("Arial", 8, FontStyle.Italic);
                public static readonly Font Property = new Font("Arial", 9, FontStyle.Bold | FontStyle.Italic);
                public static readonly Font ParagraphHeader = new Font("Arial", 9, FontStyle.Bold | FontStyle.Italic);
                public static readonly Font Text = new Font("Arial", 9, FontStyle.Regular);
                public static readonly Font TextBold = new Font("Arial", 9, FontStyle.Bold);
                public static readonly Font TextItalic = new Font("Arial", 9, FontStyle.Italic);
                public static readonly Font TextMono = new Font("Courier New", 9, FontStyle.Regular);
                public static readonly Font TextMonoBold = new Font("Courier New", 9, FontStyle.Bold);
            }

            /// <summary>
            /// Colors paired with the fonts above. Property names use the header's blue-gray so
            /// they stand out from black body text.
            /// </summary>
            public class Colors
            {
                public static readonly Color Header = Color.FromArgb(0, 54, 95, 145);
                public static readonly Color Subheader = Color.Black;
                public static readonly Color ParagraphHeader = Color.Black;
                /// <summary>
                /// Copies the Header color when the class is initialized. The order of these static
                /// fields matters, because Header must be declared first or this field would read
                /// it before it is set.
                /// </summary>
                public static readonly Color Property = Header;
                public static readonly Color Text = Color.Black;
            }

            /// <summary>
            /// Set once in the constructor. Every method writes to this box, so the builder never
            /// holds text of its own.
            /// </summary>
            private RichTextBox mRTB;

            /// <summary>
            /// Rejects a null box up front with an ArgumentException, so the later methods can use
            /// mRTB without checking it.
            /// </summary>
            public TextBuilder(RichTextBox rtb)
            {
                if (rtb == null)
                    throw new System.ArgumentException("Invalid argument!");

                mRTB = rtb;
            }

            /// <summary>
            /// Removes all text, and with it the formatting. Every describing method calls this
            /// before writing.
            /// </summary>
            public TextBuilder Clear()
            {
                mRTB.Clear();
                return this;
            }

            public TextBuilder NewLine()
            {
                mRTB.AppendText(Environment.NewLine);
                return this;
            }

            /// <summary>
            /// Writes the entity name in the large header style and ends the line, so the next call
            /// starts on a new line.
            /// </summary>
            public TextBuilder AddHeader(string value)
            {
                mRTB.SelectionFont = TextBuilder.Fonts.Header;
                mRTB.SelectionColor = TextBuilder.Colors.Header;
                mRTB.AppendText(value);
                mRTB.AppendText(Environment.NewLine);

                return this;
            }

            /// <summary>
            /// Writes the same version twice, once as the profile requirement and once as the
            /// firmware requirement. For example, 1.1.0 produces '[ profile version 1.1.0, …
            /// firmware version 1.1.0 or higher is required ]' on its own line.
            /// </summary>
            public TextBuilder AddSubheader(Version profileVersion)
            {
                mRTB.SelectionFont = TextBuilder.Fonts.Subheader;
                mRTB.SelectionColor = TextBuilder.Colors.Subheader;
                mRTB.AppendText("[ profile version ");
                mRTB.AppendText(profileVersion.ToString());
                mRTB.AppendText(", MFC firmware version ");
                mRTB.AppendText(profileVersion.ToString());
                mRTB.AppendText(" or higher is required ]");
                mRTB.AppendText(Environment.NewLine);

                return this;
            }

            /// <summary>
            /// Starts a property entry with a tab, then the name in the property style, then four
            /// spaces. The following Add call supplies the description in body style on the same
            /// line.
            /// </summary>
            public TextBuilder AddProperty(string value)
            {
                mRTB.SelectionFont = TextBuilder.Fonts.Property;
                mRTB.SelectionColor = TextBuilder.Colors.Property;
                mRTB.AppendText("\t");
                mRTB.AppendText(value);
                mRTB.AppendText("    ");

                return this;
            }

            /// <summary>
            /// Plain body-text run. Because it resets the font and color, it ends any bold or mono
            /// styling left by the previous call.
            /// </summary>
            public TextBuilder Add(string value)
            {
                mRTB.SelectionFont = TextBuilder.Fonts.Text;
                mRTB.SelectionColor = TextBuilder.Colors.Text;
                mRTB.AppendText(value);

                return this;
            }

            public TextBuilder AddBold(string value)
            {
                mRTB.SelectionFont = TextBuilder.Fonts.TextBold;
                mRTB.SelectionColor = TextBuilder.Colors.Text;
                mRTB.AppendText(value);

                return this;
            }

            public TextBuilder AddItalic(string value)
            {
                mRTB.SelectionFont = TextBuilder.Fonts.TextItalic;
                mRTB.SelectionColor = TextBuilder.Colors.Text;
                mRTB.AppendText(value);

                return this;
            }

            /// <summary>
            /// Bold-italic section title that ends its own line, like AddHeader but in body size
            /// and black.
            /// </summary>
            public TextBuilder AddParagraphHeader(string value)
            {
                mRTB.SelectionFont = TextBuilder.Fonts.ParagraphHeader;
                mRTB.SelectionColor = TextBuilder.Colors.ParagraphHeader;
                mRTB.AppendText(value);
                mRTB.AppendText(Environment.NewLine);

                return this;
            }

            /// <summary>
            /// Builds a new Font from the body font with the requested style on each call. This
            /// overload is not used by the describing methods in this file.
            /// </summary>
            public TextBuilder Add(string value, FontStyle style)
            {
                mRTB.SelectionFont = new Font(TextBuilder.Fonts.Text, style);
                mRTB.SelectionColor = TextBuilder.Colors.Text;
                mRTB.AppendText(value);

                return this;
            }

            /// <summary>
            /// Courier New run for examples. Describing methods put tabs inside these strings to
            /// indent the examples.
            /// </summary>
            public TextBuilder AddMono(string value)
            {
                mRTB.SelectionFont = TextBuilder.Fonts.TextMono;
                mRTB.SelectionColor = TextBuilder.Colors.Text;
                mRTB.AppendText(value);

                return this;
            }

            public TextBuilder AddMonoBold(string value)
            {
                mRTB.SelectionFont = TextBuilder.Fonts.TextMonoBold;
                mRTB.SelectionColor = TextBuilder.Colors.Text;
                mRTB.AppendText(value);

                return this;
            }
        }

        /// <summary>
        /// Standard designer disposal. InitializeComponent never assigns components, so the guard
        /// skips it and only the base disposal runs, which disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: a single-bordered panel with 5-pixel padding fills the form, and the
        /// rich text box fills the panel, so the size set by each describing method determines the
        /// text area directly. The panel and box sizes written here are overridden once docking
        /// lays them out.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.rtbInfo = new System.Windows.Forms.RichTextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();

            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.rtbInfo);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(5);
            this.panel1.Size = new System.Drawing.Size(499, 269);
            this.panel1.TabIndex = 0;

            this.rtbInfo.BackColor = System.Drawing.SystemColors.Info;
            this.rtbInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbInfo.Location = new System.Drawing.Point(5, 5);
            this.rtbInfo.Name = "rtbInfo";
            this.rtbInfo.Size = new System.Drawing.Size(487, 257);
            this.rtbInfo.TabIndex = 0;
            this.rtbInfo.Text = "";

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(499, 269);
            this.Controls.Add(this.panel1);
            this.Name = "EntityHelpForm";
            this.Text = "EntityHelpForm";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Designer container. It stays null here, so Dispose has nothing extra to release.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Target of the TextBuilder. It must exist before __InitializeComponent runs.
        /// </summary>
        private System.Windows.Forms.RichTextBox rtbInfo;
    }
}
