/*
 * Shows rich-text help popups in a borderless, drop-shadowed form, filled from XML description
 * files. Initialize deserializes every file in a folder that matches a mask into HelpDescription
 * objects, each holding a version and a list of items keyed by ID. SetActiveItem looks an item up
 * by version and ID, and __SetItem rebuilds the read-only rich text box from that item's element
 * list and sizes the form to it. SetAlternativeDescription shows a caller-supplied item instead.
 * The last shown version and ID are kept, so repeating the same request skips the rebuild.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

public class TooltipXml : Form
{
    #region Helper class
    /// <summary>
    /// Extending RichTextBox for Mouse and Key Event Handling.
    /// </summary>
    private class NoCaretRichTextBox : RichTextBox
    {
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SETFOCUS = 0x0007;

        [DllImport("user32.dll")]
        static extern bool HideCaret(IntPtr hWnd);

        public void HideCaret()
        {
            HideCaret(Handle);
        }

        /// <summary>
        /// The four listed messages are swallowed: base.WndProc is not called for them, so the
        /// control gets no default focus, key, mouse-move or click handling, and the caret is
        /// hidden instead.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_SETFOCUS:
                case WM_KEYDOWN:
                case WM_MOUSEMOVE:
                case WM_LBUTTONDOWN:
                    HideCaret(Handle);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }
    }
    #endregion

    #region Constants
    private static readonly int CS_DROPSHADOW = 0x00020000;
    private static readonly int WM_NCPAINT = 0x0085;

    /// <summary>
    /// Used when the form is built and whenever __SetItem is given a null item.
    /// </summary>
    private static readonly Size DefaultSize = new Size(400, 50);
    #endregion

    #region Serializable classes
    /// <summary>
    /// Root of each description file. Files in one folder are told apart by their Major, Minor and
    /// Build attributes.
    /// </summary>
    public class HelpDescription
    {
        public HelpDescription()
        {
            Version = new Version(0, 0, 0);
        }

        [XmlAttribute("Major")]
        public int VersionMajor
        {
            get;
            set;
        }

        [XmlAttribute("Minor")]
        public int VersionMinor
        {
            get;
            set;
        }

        [XmlAttribute("Build")]
        public int VersionBuild
        {
            get;
            set;
        }

        [XmlIgnore()]
        public Version Version
        {
            // The Version is assembled from the three XML attributes, e.g. Major="1" Minor="2"
            // Build="3" gives 1.2.3. Missing attributes stay 0, because the constructor sets
            // 0.0.0.
            get { return new Version(VersionMajor, VersionMinor, VersionBuild); }
            set 
            { 
                VersionMajor = value.Major;
                VersionMinor = value.Minor;
                VersionBuild = value.Build;
            }
        }

        public List<Item> Items = new List<Item>();

        /// <summary>
        /// XmlInclude lets XmlSerializer handle these derived types wherever ItemBase is declared.
        /// </summary>
        [XmlInclude(typeof(NewLine))]
        [XmlInclude(typeof(Tab))]
        [XmlInclude(typeof(Indent))]
        [XmlInclude(typeof(Header))]
        [XmlInclude(typeof(Subheader))]
        [XmlInclude(typeof(ParagraphHeader))]
        [XmlInclude(typeof(TextHighlighted))]
        [XmlInclude(typeof(Text))]
        [XmlInclude(typeof(TextBold))]
        [XmlInclude(typeof(TextItalic))]
        [XmlInclude(typeof(TextMono))]
        [XmlInclude(typeof(TextMonoBold))]
        [XmlInclude(typeof(TextMonoItalic))]
        public class ItemBase
        {
        }

        /// <summary>
        /// ID, Width and Height keep the defaults below (-1, 300, 150) when the XML omits those
        /// attributes. Width and Height become the form size when the item is shown.
        /// </summary>
        public class Item
        {
            public Item()
            {
            }

            [XmlAttribute("ID")]
            public int ID
            {
                get;
                set;
            } = -1;

            [XmlAttribute("Width")]
            public int Width
            {
                get;
                set;
            } = 300;

            [XmlAttribute("Height")]
            public int Height
            {
                get;
                set;
            } = 150;

            /// <summary>
            /// Each element name maps to its own ItemBase subclass, so the list keeps the mixed
            /// elements in document order. __SetItem renders them in that same order.
            /// </summary>
            [XmlElement("NewLine", typeof(NewLine))]
            [XmlElement("Tab", typeof(Tab))]
            [XmlElement("Indent", typeof(Indent))]
            [XmlElement("Header", typeof(Header))]
            [XmlElement("Subheader", typeof(Subheader))]
            [XmlElement("ParagraphHeader", typeof(ParagraphHeader))]
            [XmlElement("TextHighlighted", typeof(TextHighlighted))]
            [XmlElement("Text", typeof(Text))]
            [XmlElement("TextBold", typeof(TextBold))]
            [XmlElement("TextItalic", typeof(TextItalic))]
            [XmlElement("TextMono", typeof(TextMono))]
            [XmlElement("TextMonoBold", typeof(TextMonoBold))]
            [XmlElement("TextMonoItalic", typeof(TextMonoItalic))]
            public List<ItemBase> Data
            {
                get;
                set;
            } = new List<ItemBase>();
        }

        #region Text grouping classes
        public class NewLine : ItemBase
        {
            public NewLine()
            {
            }
        }

        public class Tab : ItemBase
        {
            public Tab()
            {
            }
        }

        public class Indent : ItemBase
        {
            public Indent()
            {
            }

            /// <summary>
            /// Number of spaces __AddIndent appends. It is 5 when the attribute is absent.
            /// </summary>
            [XmlAttribute("Value")]
            public int Value
            {
                get;
                set;
            } = 5;
        }

        public class TextBase : ItemBase
        {
            /// <summary>
            /// XmlSerializer needs parameterless constructors, so each subclass passes its style
            /// defaults here, and any Font, Size, Style or Color attributes in the XML then
            /// overwrite them.
            /// </summary>
            public TextBase(string fontName, float fontSize, FontStyle fontStyle, Color color)
            {
                FontName = fontName;
                FontSize = fontSize;
                FontStyle = fontStyle;
                // ToArgb packs alpha, red, green and blue into one int, and "X2" writes it as hex
                // with at least two digits. Color.Black gives "FF000000"; the header colour with
                // alpha 0 gives "365F91".
                ColorArgb = color.ToArgb().ToString("X2");

                Data = string.Empty;
            }

            [XmlAttribute("Font")]
            public string FontName
            {
                get;
                set;
            }

            [XmlAttribute("Size")]
            public float FontSize
            {
                get;
                set;
            }

            [XmlAttribute("Style")]
            public FontStyle FontStyle
            {
                get;
                set;
            }

            [XmlAttribute("Color")]
            public string ColorArgb
            {
                get;
                set;
            }

            [XmlText()]
            public string Data
            {
                get;
                set;
            }

            public bool IsEmpty
            {
                get { return Data == null || Data == string.Empty; }
            }

            public Color Color
            {
                // Parses the hex string back with base 16. "FF000000" becomes -16777216, which
                // FromArgb turns back into opaque black, and "365F91" keeps alpha 0. A non-hex
                // string makes Convert.ToInt32 throw.
                get { return Color.FromArgb(Convert.ToInt32(ColorArgb, 16)); }
            }
        }

        public class Header : TextBase
        {
            /// <summary>
            /// Alpha 0 here means the stored colour string has no alpha digits.
            /// </summary>
            public Header()
                : base("Arial", 12, FontStyle.Bold | FontStyle.Italic, Color.FromArgb(0, 54, 95, 145))
            {

            }
        }

        public class Subheader : TextBase
        {
            public Subheader()
                : base("Arial", 8, FontStyle.Italic, Color.Black)
            {

            }
        }

        public class ParagraphHeader : TextBase
        {
            public ParagraphHeader()
                : base("Arial", 9, FontStyle.Bold | FontStyle.Italic, Color.Black)
            {

            }
        }

        public class TextHighlighted : TextBase
        {
            public TextHighlighted()
                : base("Arial", 9, FontStyle.Bold | FontStyle.Italic, Color.FromArgb(0, 54, 95, 145))
            {

            }
        }

        public class Text : TextBase
        {
            public Text()
                : base("Arial", 9, FontStyle.Regular, Color.Black)
            {

            }
        }

        public class TextBold : TextBase
        {
            public TextBold()
                : base("Arial", 9, FontStyle.Bold, Color.Black)
            {

            }
        }

        public class TextItalic : TextBase
        {
            public TextItalic()
                : base("Arial", 9, FontStyle.Italic, Color.Black)
            {

            }
        }
        public class TextMono : TextBase
        {
            public TextMono()
                : base("Courier New", 9, FontStyle.Regular, Color.Black)
            {

            }
        }

        public class TextMonoBold : TextBase
        {
            public TextMonoBold()
                : base("Courier New", 9, FontStyle.Bold, Color.Black)
            {

            }
        }

        public class TextMonoItalic : TextBase
        {
            public TextMonoItalic()
                : base("Courier New", 9, FontStyle.Italic, Color.Black)
            {

            }
        }
        #endregion
    }
    #endregion

    #region Events declarations
    /// <summary>
    /// Raised from ProcessCmdKey with every command key the form sees, whether or not the base
    /// class handled it.
    /// </summary>
    public delegate void OnKeyDownHandlerSh(Keys keyData);

    public event OnKeyDownHandlerSh OnKeyDownEventSh;
    #endregion

    #region Properties
    public bool IsInitialized
    {
        get;
        private set;
    }
    #endregion

    #region Members
    private XmlSerializer mSerializer;

    /// <summary>
    /// Cache of fonts created so far, matched on name, size and style, so repeated text runs reuse
    /// one Font object.
    /// </summary>
    private List<Font> mFontCollection = new List<Font>();

    private Panel mPanel;

    private NoCaretRichTextBox mRichTextBox;

    /// <summary>
    /// Reused buffer for building indent strings, cleared before each use.
    /// </summary>
    private StringBuilder mSB = new StringBuilder(1024);

    /// <summary>
    /// The last version and ID shown through SetActiveItem. -1 and an empty Version mean nothing is
    /// stored, which is set at start and by SetAlternativeDescription.
    /// </summary>
    private Version mActiveItemVersion = new Version();
    private int mActiveItemID = -1;

    private List<HelpDescription> mHelpSystem = new List<HelpDescription>();
    #endregion

    public TooltipXml()
    {
        __InitializeComponent();
    }

    #region Public methods
    /// <summary>
    /// A second call throws. If the serializer cannot be built, the method returns false and stays
    /// uninitialized. If the folder is missing or unreadable, no files are loaded but the method
    /// still reports success. Each file that fails to open or deserialize is skipped on its own.
    /// </summary>
    public bool Initialize(string folder, string descriptionFilesMask)
    {
        if (IsInitialized)
        {
            throw new InvalidOperationException("The help system has already been initialized!");
        }

        try
        {
            mSerializer = new XmlSerializer(typeof(HelpDescription));
        }
        catch
        {
            return false;
        }

        var filesList = __LoadFilesList(folder, descriptionFilesMask);
        if (filesList != null)
        {
            foreach (var fileName in filesList)
            {
                try
                {
                    // FileMode.Open throws for a file removed after listing, and the catch below
                    // then skips that file.
                    using (var fStream = new FileStream(fileName, FileMode.Open))
                    {
                        mHelpSystem.Add(mSerializer.Deserialize(fStream) as HelpDescription);
                    }
                }
                catch
                {
                    // The content can not be represented by using xml, skipped.
                }
            }
        }

        IsInitialized = true;
        return true;
    }

    public new void Show()
    {
        // The caret is hidden after showing, since the control only has a handle and visible caret
        // once shown.
        base.Show();
        mRichTextBox.HideCaret();
    }

    /// <summary>
    /// Clears the stored version and ID so that a later SetActiveItem always rebuilds, even for the
    /// item that was active before this call.
    /// </summary>
    public void SetAlternativeDescription(HelpDescription.Item description)
    {
        mActiveItemVersion = new Version();
        mActiveItemID = -1;
        __SetItem(description);
    }

    /// <summary>
    /// Returns true without redrawing when the version and ID match the last shown pair (Version's
    /// == compares values). The pair is stored only after a successful lookup, so on false the
    /// previous content and pair stay in place.
    /// </summary>
    public bool SetActiveItem(Version version, int id)
    {
        if (__IsSameItemID(version, id))
        {
            return true;
        }
        if (__SetActiveItem(version, id))
        {
            __StoreItemID(version, id);
            return true;
        }
        return false;
    }
    #endregion

    #region Static methods
    #endregion

    #region Events handling
    protected override CreateParams CreateParams
    {
        get
        {
            var csParams = base.CreateParams;
            // Adds the drop-shadow window class style to the form's creation parameters.
            csParams.ClassStyle |= CS_DROPSHADOW;
            return csParams;
        }
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        var ret = base.ProcessCmdKey(ref msg, keyData);
        // Copying the event into a local means an unsubscribe between the null check and the call
        // cannot leave a null delegate.
        var handler = OnKeyDownEventSh;
        if (handler == null)
        {
            return ret;
        }

        handler(keyData);
        return ret;
    }

    /// <summary>
    /// Implements the manual disposing of objects. It's called by both: managed and unmanaged code.
    /// Informs other objects to free expensive resources.
    /// Built-in GDI+ components will be released as well.
    /// </summary>
    /// <param name="disposing">'true' when called from Dispose() and 'false' when called from the finalizer.</param>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
    #endregion

    #region Private methods

    #region SetupUi
    private void __InitializeComponent()
    {
        mPanel = new Panel();
        mRichTextBox = new NoCaretRichTextBox();

        mPanel.SuspendLayout();
        SuspendLayout();
        //
        // mPanel
        //
        mPanel.BorderStyle = BorderStyle.FixedSingle;
        mPanel.Controls.Add(mRichTextBox);
        mPanel.Dock = DockStyle.Fill;
        mPanel.Location = new Point(0, 0);
        mPanel.Padding = new Padding(5);
        //
        // mRichTextBox
        //
        mRichTextBox.BackColor = SystemColors.Info;
        mRichTextBox.BorderStyle = BorderStyle.None;
        mRichTextBox.Dock = DockStyle.Fill;
        mRichTextBox.Location = new Point(5, 5);
        mRichTextBox.ReadOnly = true;
        //
        // TooltipXml
        //
        FormBorderStyle = FormBorderStyle.None;
        BackColor = SystemColors.Info;
        Size = DefaultSize;
        Controls.Add(mPanel);

        mPanel.ResumeLayout();
        ResumeLayout();
    }
    #endregion

    #region Data files processing
    private List<string> __LoadFilesList(string folder, string filesMask)
    {
        try
        {
            var confFilesList = new List<string>();
            // The folder is resolved against the process's current working directory, not the
            // executable's location. Any exception, such as a missing folder, turns into a null
            // return, which Initialize treats as no files.
            foreach (var fileName in Directory.GetFiles(Directory.GetCurrentDirectory() + @"\" + folder, filesMask))
            {
                confFilesList.Add(fileName);
            }
            return confFilesList;
        }
        catch
        {
            return null;
        }
    }
    #endregion

    #region Font manipulations
    /// <summary>
    /// Matching needs exact equality of name, size and style. The first match in insertion order is
    /// returned.
    /// </summary>
    private Font __FindFontInCollection(string name, float size, FontStyle style)
    {
        return mFontCollection.Find(delegate (Font f)
        {
            return f.Name == name && f.Size == size && f.Style == style;
        });
    }

    /// <summary>
    /// Returns null instead of throwing when the font cannot be created, and callers then keep the
    /// current selection font.
    /// </summary>
    private Font __TryCreateFont(string name, float size, FontStyle style)
    {
        try
        {
            return new Font(name, size, style);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Only successfully created fonts are cached, so a failing request is retried on each call.
    /// </summary>
    private Font __FindOrCreateFont(string name, float size, FontStyle style)
    {
        var foundFont = __FindFontInCollection(name, size, style);
        if (foundFont == null)
        {
            foundFont = __TryCreateFont(name, size, style);
            if (foundFont != null)
            {
                mFontCollection.Add(foundFont);
            }
        }
        return foundFont;
    }
    #endregion

    #region Content instantiating
    /// <summary>
    /// Anything that is not a TextBase, or has null Data, adds nothing.
    /// </summary>
    private void __AddText(object text)
    {
        if (!(text is HelpDescription.TextBase)) return;

        var objTxt = text as HelpDescription.TextBase;
        if (objTxt.Data == null) return;

        try
        {
            var foundFont = __FindOrCreateFont(objTxt.FontName, objTxt.FontSize, objTxt.FontStyle);
            if (foundFont != null)
            {
                // Font and colour are set on the selection before appending, so the appended run
                // uses them. If the font could not be found or created, the previous font carries
                // over.
                mRichTextBox.SelectionFont = foundFont;
            }
            mRichTextBox.SelectionColor = objTxt.Color;
            mRichTextBox.AppendText(objTxt.Data);

            // Append a line break when there is gonna being a bullet list is below a header or subheader.
            if (text is HelpDescription.Header || text is HelpDescription.Subheader || text is HelpDescription.ParagraphHeader)
            {
                mRichTextBox.AppendText(Environment.NewLine);
            }
        }
        catch
        {
        }
    }

    private void __AddIndent(HelpDescription.Indent indent)
    {
        try
        {
            mSB.Clear();
            // Appends indent.Value spaces, e.g. 5 gives five spaces. Zero or a negative value
            // appends an empty string.
            for (var i = 0; i < indent.Value; ++i)
            {
                mSB.Append(' ');
            }
            mRichTextBox.AppendText(mSB.ToString());
        }
        catch
        {
        }
    }
    #endregion

    #region Serial description handling
    /// <summary>
    /// Only the first loaded description whose Version equals the requested one is searched. If
    /// that description lacks the ID, the result is null even when a later file with the same
    /// version has it.
    /// </summary>
    private HelpDescription.Item __FindItemIfHasData(Version version, int id)
    {
        foreach (var item in mHelpSystem)
        {
            if (item.Version == version)
            {
                if (item.Items == null)
                {
                    return null;
                }
                var data = item.Items.Find(obj => obj.ID == id);
                // Items with no Data list count as not found.
                return (data == null || data.Data == null) ? null : data;
            }
        }
        return null;
    }

    private bool __SetActiveItem(Version version, int id)
    {
        var item = __FindItemIfHasData(version, id);
        if (item == null)
        {
            return false;
        }

        __SetItem(item);

        return true;
    }

    private void __SetItem(HelpDescription.Item item)
    {
        try
        {
            // The box is cleared before anything else, so a null item leaves an empty popup at the
            // default 400x50 size.
            mRichTextBox.Clear();

            if (item == null)
            {
                Size = DefaultSize;
                return;
            }

            Size = new Size(item.Width, item.Height);

            // NewLine, Tab and Indent are checked before TextBase. ItemBase subclasses that match
            // none of these are ignored.
            foreach (var itemData in item.Data)
            {
                if (itemData is HelpDescription.NewLine)
                {
                    mRichTextBox.AppendText(Environment.NewLine);
                }
                else if (itemData is HelpDescription.Tab)
                {
                    mRichTextBox.AppendText("\t");
                }
                else if (itemData is HelpDescription.Indent)
                {
                    __AddIndent(itemData as HelpDescription.Indent);
                }
                else if (itemData is HelpDescription.TextBase)
                {
                    __AddText(itemData);
                }
            }
        }
        catch
        {
        }
    }
    #endregion

    #region Force to perform the code
    private bool __IsSameItemID(Version version, int id)
    {
        return mActiveItemVersion == version && mActiveItemID == id;
    }

    private void __StoreItemID(Version version, int id)
    {
        mActiveItemVersion = version;
        mActiveItemID = id;
    }
    #endregion
    #endregion
}
