/*
 * A list view that shows a PropertyKeeper as Parameter/Value rows and edits the values in place.
 * Assigning Object rebuilds the rows through ReinitObject. When the object is an Entity, an extra
 * Name row comes first, so every row index is reduced by one before it is used to look up
 * Properties. Clicking a value cell opens a shared text box for value properties or a shared combo
 * box of options for enum properties. When editing ends, the input is parsed or the selected
 * option applied, and BeforeDataChangedEvent and AfterDataChangedEvent are raised around the
 * change.
 */
using System;
using System.Windows.Forms;

using CALLEREX;
using CALLEREX.Description;
using PhotoAnalyzer.Controls;

namespace PhotoAnalyzer
{
    public partial class EntityParameterViewer : ListViewEx
    {
        public delegate void BeforeDataChangedHandler();

        /// <summary>
        /// Raised before an edit is written to the object. It fires even when the value is later
        /// rejected.
        /// </summary>
        public event BeforeDataChangedHandler BeforeDataChangedEvent;

        public delegate void AfterDataChangedHandler();

        /// <summary>
        /// Raised after every edit that was not cancelled, whether the value was accepted or
        /// rejected.
        /// </summary>
        public event AfterDataChangedHandler AfterDataChangedEvent;
        CALLEREX.PropertyKeeper mPropertyKeeper;

        /// <summary>
        /// These two editors are reused for every row; they are not created per click.
        /// </summary>
        TextBox textBoxComment = new TextBox();
        ComboBox ComboBoxComment = new ComboBox();

        public CALLEREX.PropertyKeeper Object
        {
            get
            {
                return mPropertyKeeper;
            }
            // Any assignment rebuilds the list, even assigning the same object again.
            set
            {
                mPropertyKeeper = value;
                ReinitObject();
            }
        }


        private void listViewEx1_MouseMove(object sender, MouseEventArgs e)
        {
            ListViewItem li;
            GetSubItemAt(e.X, e.Y, out li);
        }

        /// <summary>
        /// Maps the row back to its property. For an Entity, row 0 is Name (index -1) and row 3 is
        /// Properties[2]. For other objects, row n is Properties[n].
        /// </summary>
        private void listViewEx1_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
        {
            if (e.Cancel) return;
            if (Object == null) return;
            EmitBeforeDataChangedEvent();
            int editIndex = e.Item.Index;

            if (Object is Entity) editIndex--;

            if (editIndex == -1)
            {
                (Object as Entity).Name.Parameter = textBoxComment.Text;
                EmitAfterDataChangedEvent();
                return;
            }

            var selectedProperty = mPropertyKeeper.Properties[editIndex];

            bool wrongVal = false;
            if (selectedProperty.Description is ValuePropertyDescription)
            {
                try
                {
                    // A null parse result leaves the parameter unchanged and gives no warning. An
                    // exception restores the cell text to the current parameter (or empty) and
                    // marks the value as wrong.
                    var newValue = selectedProperty.Description.FromString(textBoxComment.Text);
                    if (newValue != null)
                        selectedProperty.Parameter = newValue;
                }
                catch
                {
                    e.DisplayText = selectedProperty.Parameter != null ? selectedProperty.Parameter.ToString() : "";
                    wrongVal = true;
                }
            }
            // With no option selected, the cell goes back to the current option's text if that
            // index is valid, and a warning is shown. Otherwise the chosen index is stored.
            if (selectedProperty.Description is EnumPropertyDescription)
            {
                if (ComboBoxComment.SelectedIndex < 0)
                {
                    var index = (selectedProperty as EnumProperty).Index;
                    if (index >= 0 && ComboBoxComment.Items.Count > index)
                        e.DisplayText = ComboBoxComment.Items[index].ToString();
                    wrongVal = true;
                }
                else (selectedProperty as EnumProperty).Index = ComboBoxComment.SelectedIndex;
            }
            // A description that is neither value nor enum changes nothing here, and no warning is
            // shown.
            if (wrongVal)
            {
                MessageBox.Show("Wrong value for " + selectedProperty.Description.Name, Constants.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            EmitAfterDataChangedEvent();
        }

        private void control_SelectedValueChanged(object sender, EventArgs e)
        {
            EndEditing(true);
        }

        private void listViewEx1_SubItemClicked(object sender, SubItemEventArgs e)
        {
            int editIndex = e.Item.Index;
            // Only column 1, the value column, can be edited; clicks on the name column do
            // nothing.
            if (e.SubItem == 1)
            {
                if (Object is Entity) editIndex--;
                if (editIndex == -1)
                {
                    StartEditing(textBoxComment, e.Item, e.SubItem);
                    return;
                }

                var selectedProperty = mPropertyKeeper.Properties[editIndex];

                if (selectedProperty.Description is ValuePropertyDescription)
                {
                    StartEditing(textBoxComment, e.Item, e.SubItem);
                }

                if (selectedProperty.Description is EnumPropertyDescription)
                {
                    ComboBoxComment.Items.Clear();
                    // The options are refilled on every click, because different rows can have
                    // different enum types.
                    ComboBoxComment.Items.AddRange(((selectedProperty.Description as EnumPropertyDescription).EnumType.OptionsToString()).ToArray());
                    // After Clear, SelectedIndex is -1, so this assignment raises
                    // SelectedIndexChanged and its hide handler runs before StartEditing.
                    ComboBoxComment.SelectedIndex = (selectedProperty as EnumProperty).Index;
                    StartEditing(ComboBoxComment, e.Item, e.SubItem);
                }
            }
        }

        public EntityParameterViewer()
        {
            Editors = new Control[] { textBoxComment, ComboBoxComment };
            foreach (var st in Editors)
            {
                // Each editor becomes a child of the list and stays hidden until editing starts.
                st.Parent = this;
                st.Visible = false;
            }
            ComboBoxComment.FlatStyle = FlatStyle.Flat;
            ComboBoxComment.SelectedIndexChanged += ComboBoxComment_SelectedIndexChanged;

            SubItemClicked += listViewEx1_SubItemClicked;

            SubItemEndEditing += listViewEx1_SubItemEndEditing;

            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();

            // A host's designer can override these defaults after construction. The device
            // settings dialog, for example, sets FullRowSelect to true.
            this.FullRowSelect = false;
            this.HideSelection = false;

            columnHeader1.Text = "Parameter";
            columnHeader2.Text = "Value";
            this.View = View.Details;

            this.Resize += EntityParameterViewer_Resize;

            // Only the first column gets a width here. Both columns are sized on Resize; a width
            // of 273 gives 134 for each (273 - 5 = 268, split 134 and 134).
            columnHeader1.Width = (int)((this.Width - 5) / 2.0);
            this.DoubleClickActivation = false;
        }

        private void ComboBoxComment_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking an option hides the combo box. This also fires when the click handler
            // preselects the current option.
            ComboBoxComment.Hide();
        }

        private void EntityParameterViewer_Resize(object sender, EventArgs e)
        {
            columnHeader1.Width = (int)((this.Width - 5) / 2.0);
            columnHeader2.Width = this.Width - 5 - columnHeader1.Width;
        }

        public void ReinitObject()
        {
            // Clear removes both items and columns, so the two columns are added again on each
            // rebuild. A null object leaves the list empty with no columns.
            Clear();

            if (Object == null) return;

            this.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });

            if (Object is Entity)
            {
                ListViewItem lvi = new ListViewItem("Name");
                lvi.SubItems.Add((Object as Entity).Name.Parameter.ToString());
                this.Items.Add(lvi);
            }

            int i = 0;

            foreach (var property in mPropertyKeeper.Properties)
            {
                ListViewItem lvi = new ListViewItem(property.Description.Name);
                if (property.Description is ValuePropertyDescription)
                {
                    if (property.Parameter != null) lvi.SubItems.Add(property.Parameter.ToString()); else lvi.SubItems.Add("");
                }
                if (property.Description is EnumPropertyDescription)
                {
                    var index = (property as EnumProperty).Index;
                    // An index of -1 means no option, shown as an empty cell. Otherwise the cell
                    // shows the option text at that index.
                    if (index == -1) lvi.SubItems.Add(""); else lvi.SubItems.Add((property.Description as EnumPropertyDescription).EnumType.OptionsToString().ToArray()[index]);
                }
                Items.Add(lvi);
                i++;
            }
        }

        private void EmitBeforeDataChangedEvent()
        {
            // Does nothing when no handlers are attached.
            if (BeforeDataChangedEvent != null) BeforeDataChangedEvent();
        }

        private void EmitAfterDataChangedEvent()
        {
            if (AfterDataChangedEvent != null) AfterDataChangedEvent();
        }
    }
}
