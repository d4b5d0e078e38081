using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PhotoAnalyzer
{
    /// <summary>
    /// A details-view ListView whose sub-items are edited in place: a click (or a double click
    /// when DoubleClickActivation is set) on a sub-item raises SubItemClicked; the handler calls
    /// StartEditing with an editor control, which is placed over the cell. Return, or leaving the
    /// editor, ends editing with the change; Escape ends it without. SubItemEndEditing then
    /// reports the text, and unless the handler cancels, the cell shows its DisplayText.
    /// </summary>
    public class ListViewEx : ListView
    {
        Control mEditor;
        ListViewItem mEditItem;
        int mEditSubItem = -1;

        public event EventHandler<SubItemEventArgs> SubItemClicked;
        public event EventHandler<SubItemEndEditingEventArgs> SubItemEndEditing;

        /// <summary>
        /// When set, a sub-item is activated by a double click instead of a single click.
        /// </summary>
        public bool DoubleClickActivation { get; set; }

        /// <summary>
        /// Returns the index of the sub-item at the client point (x, y), or -1; item receives the
        /// row there, or null.
        /// </summary>
        public int GetSubItemAt(int x, int y, out ListViewItem item)
        {
            item = null;
            foreach (ListViewItem it in Items)
            {
                Rectangle row = it.GetBounds(ItemBoundsPortion.Entire);
                if (y < row.Top || y >= row.Bottom)
                    continue;

                item = it;
                int left = row.Left;
                foreach (ColumnHeader column in __ColumnsInDisplayOrder())
                {
                    if (x >= left && x < left + column.Width)
                        return column.Index;
                    left += column.Width;
                }
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Places the editor over the cell, fills it with the cell text (a list control keeps the
        /// selection its caller gave it) and shows and focuses it. Editing that is in progress
        /// ends first, with the change.
        /// </summary>
        public void StartEditing(Control editor, ListViewItem item, int subItem)
        {
            EndEditing(true);

            if (editor == null || item == null || subItem < 0 || subItem >= Columns.Count)
                return;

            EnsureVisible(item.Index);

            Rectangle cell = __GetSubItemBounds(item, subItem);
            // The cell is kept inside the visible part of the list.
            if (cell.Left < 0)
            {
                cell.Width += cell.Left;
                cell.X = 0;
            }
            if (cell.Right > ClientSize.Width)
                cell.Width = ClientSize.Width - cell.Left;

            // The editor is placed over the cell in the list's container: a child of the list
            // itself would lie under the list's item area where that area is a window of its own
            // (Mono), and would not be seen.
            if (Parent != null && editor.Parent != Parent)
                editor.Parent = Parent;
            editor.Font = Font;
            editor.Bounds = editor.Parent == this ? cell : editor.Parent.RectangleToClient(RectangleToScreen(cell));
            if (!(editor is ListControl) && subItem < item.SubItems.Count)
                editor.Text = item.SubItems[subItem].Text;

            mEditor = editor;
            mEditItem = item;
            mEditSubItem = subItem;

            editor.Leave += Editor_Leave;
            editor.VisibleChanged += Editor_VisibleChanged;
            editor.KeyPress += Editor_KeyPress;

            editor.Visible = true;
            editor.BringToFront();
            editor.Focus();
            (editor as TextBoxBase)?.SelectAll();
        }

        /// <summary>
        /// Ends editing in progress (nothing happens otherwise). With acceptChanges false the
        /// event reports Cancel and the cell text stays as it was.
        /// </summary>
        public void EndEditing(bool acceptChanges)
        {
            if (mEditor == null)
                return;

            Control editor = mEditor;
            ListViewItem item = mEditItem;
            int subItem = mEditSubItem;

            // Cleared before the editor is hidden, because hiding it raises Leave again.
            mEditor = null;
            mEditItem = null;
            mEditSubItem = -1;
            editor.Leave -= Editor_Leave;
            editor.VisibleChanged -= Editor_VisibleChanged;
            editor.KeyPress -= Editor_KeyPress;

            SubItemEndEditingEventArgs e = new SubItemEndEditingEventArgs(item, subItem, editor.Text, !acceptChanges);
            OnSubItemEndEditing(e);

            if (!e.Cancel && item.ListView == this && subItem < item.SubItems.Count)
                item.SubItems[subItem].Text = e.DisplayText;

            // Focus goes back to the list only from the editor, not from a control the user moved
            // to.
            if (editor.ContainsFocus)
                Focus();
            editor.Visible = false;
        }

        protected virtual void OnSubItemClicked(SubItemEventArgs e)
        {
            SubItemClicked?.Invoke(this, e);
        }

        protected virtual void OnSubItemEndEditing(SubItemEndEditingEventArgs e)
        {
            SubItemEndEditing?.Invoke(this, e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (DoubleClickActivation || e.Button != MouseButtons.Left)
                return;

            __ActivateSubItemAt(e.Location);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);

            if (!DoubleClickActivation)
                return;

            __ActivateSubItemAt(PointToClient(Cursor.Position));
        }

        /// <summary>
        /// Scrolling or resizing columns moves the cells away from the editor, so editing ends
        /// with the change.
        /// </summary>
        protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
        {
            EndEditing(true);
            base.OnColumnWidthChanging(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            EndEditing(true);
            base.OnMouseWheel(e);
        }

        protected override void OnResize(EventArgs e)
        {
            EndEditing(true);
            base.OnResize(e);
        }

        void __ActivateSubItemAt(Point location)
        {
            ListViewItem item;
            int subItem = GetSubItemAt(location.X, location.Y, out item);
            if (item != null && subItem >= 0)
                OnSubItemClicked(new SubItemEventArgs(item, subItem));
        }

        void Editor_Leave(object sender, EventArgs e)
        {
            EndEditing(true);
        }

        /// <summary>
        /// An editor its owner hides (a combo box once a value is picked) ends editing with the
        /// change.
        /// </summary>
        void Editor_VisibleChanged(object sender, EventArgs e)
        {
            if (!((Control)sender).Visible)
                EndEditing(true);
        }

        void Editor_KeyPress(object sender, KeyPressEventArgs e)
        {
            switch (e.KeyChar)
            {
                case (char)Keys.Return:
                    e.Handled = true;
                    EndEditing(true);
                    break;
                case (char)Keys.Escape:
                    e.Handled = true;
                    EndEditing(false);
                    break;
            }
        }

        ColumnHeader[] __ColumnsInDisplayOrder()
        {
            return Columns.Cast<ColumnHeader>().OrderBy(c => c.DisplayIndex).ToArray();
        }

        Rectangle __GetSubItemBounds(ListViewItem item, int subItem)
        {
            Rectangle row = item.GetBounds(ItemBoundsPortion.Entire);
            int left = row.Left;
            foreach (ColumnHeader column in __ColumnsInDisplayOrder())
            {
                if (column.Index == subItem)
                    return new Rectangle(left, row.Top, column.Width, row.Height);
                left += column.Width;
            }
            return Rectangle.Empty;
        }
    }
}
