/*
 * A text box that keeps its content as hex bytes separated by a delimiter. Key handling counts
 * typed digits in HexDigitsCount and inserts the delimiter after every second digit. Paste is
 * turned into a splice that is re-parsed through the Text setter, and cut, clear and undo are
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WinFormsApp1.Controls
{
    class HexTextBox : TextBox
    {
        public Int32 HexDigitsCount { get; private set; }
        /// <summary>
        /// A negative maximum, which is the default, means there is no limit on typed digits.
        /// </summary>
        public Int32 HexDigitsMax { get; set; } = -1;
        public Char Delimiter { get; set; } = '-';
        public override String Text
        {
            get { return base.Text; }
            // Normalizes every assignment by parsing it to bytes and printing them back, so "a-bc"
            // shows as "0A-BC" and sets HexDigitsCount to 4. If parsing fails, both the text and
            // the count stay as they were.
            set
            {
                try
                {
                    var array = this.__ToByteArray(value);
                    this.HexDigitsCount = array.Length * 2;
                    base.Text = BitConverter.ToString(array).Replace('-', this.Delimiter);
                }
                catch
                {
                }
            }
        }
        public Byte[] ToByteArray()
        {
            return this.__ToByteArray(this.Text);
        }

        private readonly Int32 WM_CUT = 0x0300;
        private readonly Int32 WM_COPY = 0x0301;
        private readonly Int32 WM_PASTE = 0x0302;
        private readonly Int32 WM_CLEAR = 0x0303;
        private readonly Int32 WM_UNDO = 0x0304;

        protected override void WndProc(ref Message m)
        {
            // Pasted spaces become delimiters before splicing. Cut, clear and undo reach neither
            // the base control nor the text.
            if (m.Msg == this.WM_PASTE)
            {
                var text = Clipboard.GetText().Replace(' ', this.Delimiter); 
                this.__Paste(text);
            }
            else if (m.Msg == this.WM_CUT)
            {

            }
            else if (m.Msg == this.WM_CLEAR)
            {

            }
            else if (m.Msg == this.WM_UNDO)
            {

            }
            else
            {
                base.WndProc(ref m);
            }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The caret is moved to the end on every key press, so typing and backspace always act
            // on the last character.
            this.SelectionLength = 0;
            this.SelectionStart = this.Text.Length;

            if (!this.ReadOnly)
            {
                Boolean Backspace = e.KeyCode == Keys.Back;
                Boolean HexKeyDown = (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) || (e.KeyCode >= Keys.A && e.KeyCode <= Keys.F);
                Boolean Delimiter = this.Text.Length == 0 || this.Text[this.Text.Length - 1] != this.Delimiter;

                if (HexKeyDown)
                {
                    if (this.HexDigitsMax < 0 || this.HexDigitsCount < this.HexDigitsMax)
                    {
                        // The delimiter is appended before a third digit: with "AB" and a count of
                        // 2, pressing C adds "-", and the key then types C, giving "AB-C".
                        if (this.HexDigitsCount > 0 && (this.HexDigitsCount % 2) == 0 && Delimiter) this.AppendText(this.Delimiter.ToString());
                        this.HexDigitsCount++;

                        return;
                    }
                }
                else if (Backspace)
                {
                    // When the last character is a delimiter, backspace removes it without
                    // changing the count, since no digit is lost.
                    if (this.HexDigitsCount > 0) if (Delimiter) this.HexDigitsCount--;

                    return;
                }
            }
            // Reached when the box is read-only, for any other key, and for a hex key once
            // HexDigitsMax is reached; the key is then not typed.
            e.SuppressKeyPress = true;
        }

        private Byte[] __ToByteArray(String str)
        {
            var list = new List<Byte>();

            // Trailing delimiters and empty pieces are dropped. A piece that is not hex, or is
            // above FF, makes Convert.ToByte throw.
            foreach (var number in str.TrimEnd(this.Delimiter).Split(this.Delimiter))
            {
                if (number != String.Empty)
                {
                    list.Add(Convert.ToByte(number, 16));
                }
            }

            return list.ToArray();
        }
        private void __Paste(String str)
        {
            try
            {
                String start = this.Text.Substring(0, this.SelectionStart);
                Int32 endpos = this.SelectionStart + this.SelectionLength;
                String end = this.Text.Substring(endpos, this.Text.Length - endpos);

                // Delimiters go on both sides of the pasted text, and the Text setter drops the
                // empty pieces this can create. Pasting "01 02" at the end of "AB" therefore gives
                // "AB-01-02".
                String res = start + this.Delimiter + str + this.Delimiter + end;

                this.Text = res;
            }
            catch{ }
            finally
            {
                this.SelectionStart = this.Text.Length;
            }
        }
    }
}
