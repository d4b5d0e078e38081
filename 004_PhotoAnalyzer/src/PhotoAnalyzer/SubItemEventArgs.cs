/*
 * Event data for a ListView sub-item: the item and the sub-item's index, plus, when editing ends,
 * the text to show and a cancel flag.
 */
using System;
using System.Windows.Forms;

namespace PhotoAnalyzer
{
    public class SubItemEventArgs : EventArgs
    {
        private ListViewItem _item;
        private Int32 _subItemIndex = -1;

        public SubItemEventArgs(ListViewItem item, Int32 subItem)
        {
            _subItemIndex = subItem;
            _item = item;
        }

        public Int32 SubItem
        {
            get { return _subItemIndex; }
        }
        public ListViewItem Item
        {
            get { return _item; }
        }
    }

    public class SubItemEndEditingEventArgs : SubItemEventArgs
    {
        private String _text = String.Empty;
        private bool _cancel = true;

        /// <summary>
        /// DisplayText and Cancel both have setters, so a handler can change the shown text or the
        /// cancel decision before the sender reads them back.
        /// </summary>
        public SubItemEndEditingEventArgs(ListViewItem item, Int32 subItem, String display, bool cancel)
            : base(item, subItem)
        {
            _text = display;
            _cancel = cancel;
        }

        public String DisplayText
        {
            get { return _text; }
            set { _text = value; }
        }

        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }
    }
}
