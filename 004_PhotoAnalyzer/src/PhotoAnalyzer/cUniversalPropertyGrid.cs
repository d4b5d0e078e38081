/*
 * Draws an editable two-column list of the properties of EditObject: names on the left half,
 * current values on the right, one row per property sorted by name. A vertical scroll bar appears
 * when the rows outgrow the control. RebuildGrid collects the accessors whenever the edited object
 * changes. Selecting a row by mouse, by code or by name creates a single inline editor over its
 * value cell: a combo box for enumerable or resolver-supplied values, or a text box for
 * convertible ones. Combo choices are written at once; text is written on Enter or when the editor
 * loses focus, and a lock counter stops that write when the grid disposes the editor itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;

namespace PhotoAnalyzer
{
	class cUniversalPropertyGrid : Control
	{
		#region lockonleaveapply

		/// <summary>
		/// Calls are counted, so applying stays suppressed until every lock is released; unlocking
		/// below zero is ignored.
		/// </summary>
		protected void LockOnLeaveApply()
		{
			mLockOnLeaveApply++;
		}
		protected void UnlockOnLeaveApply()
		{
			if (mLockOnLeaveApply > 0)
			{
				mLockOnLeaveApply--;
			}
		}
		#endregion

		#region colors

		private Color mGridColor = Color.FromArgb(0xb5, 0xb9, 0xbe);
		private Color mNameBackColor = Color.FromArgb(0xeb, 0xed, 0xef);
		private Color mNameForeColor = SystemColors.WindowText;
		private Color mHighlightBackColor = SystemColors.Highlight;
		private Color mHighlightForeColor = SystemColors.HighlightText;
		private Color mBorderColor = Color.FromArgb(0xa5, 0xac, 0xb5);
		/// <summary>
		/// Used both for read-only value text and as the text color of a read-only editor.
		/// </summary>
		private Color mReadOnlyColor = Color.FromArgb(0x6d, 0x6d, 0x6d);

		#endregion

		#region scrollbar

		private VScrollBar mVScroll = new VScrollBar();

		#endregion

		#region edit

		/// <summary>
		/// Nonzero while the grid disposes its own editor, so a Leave event raised during that
		/// disposal does not write the editor's value back.
		/// </summary>
		int mLockOnLeaveApply = 0;
		object mEditObject = null;
		Control mEditControl = null;
		PropertyAccessor mSelectedItem = null;
		ICustomDependencyResolver mDependencyResolver = null;

		public object EditObject
		{
			get
			{
				return mEditObject;
			}
			// Moves the change subscription from the old object to the new one and rebuilds every
			// row. Assigning the same object again does nothing.
			set
			{
				if (mEditObject == value) return;
				DetachEditObject();
				mEditObject = value;
				AttachEditObject();
				RebuildGrid();
			}
		}
		public ICustomDependencyResolver DependencyResolver
		{
			get { return mDependencyResolver; }
			set
			{
				if (mDependencyResolver == value) return;
				mDependencyResolver = value;
			}
		}
		/// <summary>
		/// Row 3 with 20-pixel rows and a scroll value of 15 starts at y = -15 + 60 = 45; the cell
		/// begins at the title column's right edge and fills the remaining width.
		/// </summary>
		public Rectangle GetValueRect(int rowIndex)
		{
			int vScroll = mVScroll.Visible ? -mVScroll.Value : 0;
			return new Rectangle(TitleColumnWidth, vScroll + mRowHeight * rowIndex, Width - TitleColumnWidth, mRowHeight);
		}
		protected void DeleteEditControl()
		{
			if (mEditControl == null) return;
			LockOnLeaveApply();
			mEditControl.Dispose();
			mEditControl = null;
			UnlockOnLeaveApply();
		}
		protected void DetachEditObject()
		{
			IChangedEventProvided cep = mEditObject as IChangedEventProvided;
			if (cep == null) return;
			cep.Changed -= cep_Changed;
		}
		protected void AttachEditObject()
		{
			IChangedEventProvided cep = mEditObject as IChangedEventProvided;
			if (cep == null) return;
			cep.Changed += cep_Changed;
		}

		private void cep_Changed(object sender, EventArgs e)
		{
			Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DeleteEditControl();
				DetachEditObject();
			}
			base.Dispose(disposing);
		}

		[System.ComponentModel.Browsable(false)]
		public PropertyAccessor SelectedItem
		{
			get
			{
				return mSelectedItem;
			}
			set
			{
				if (mSelectedItem == value) return;

				// An accessor that is not in the current list clears the selection. The old editor
				// is always removed. A new one is created only when the grid itself has focus;
				// otherwise OnEnter creates it later.
				int index = mAccessors.IndexOf(value);
				if ((index < 0) || (index >= mAccessors.Count))
				{
					mSelectedItem = null;
				}
				else
				{
					mSelectedItem = value;
				}
				DeleteEditControl();
				if (Focused)
				{
					ReinitEditControl();
				}
				Invalidate();
			}
		}
		/// <summary>
		/// Wraps every value in CbItem so that a null entry can be listed. The selected index is
		/// the last value equal to selectedValue, or, for an index accessor, the current value
		/// itself. Throws if an editor already exists, so callers must delete the old one first.
		/// </summary>
		protected void InitCombobox(object[] values, object selectedValue, PropertyAccessor selected)
		{
			if (mEditControl != null)
				throw new InvalidOperationException("Edit Control already initializated");

			ComboBox cbo = new ComboBox();
			mEditControl = cbo;
			cbo.FlatStyle = FlatStyle.Popup;
			cbo.DropDownStyle = ComboBoxStyle.DropDownList;
			int selectedIndex = -1;
			for (int q = 0; q < values.Length; q++)
			{
				cbo.Items.Add(new CbItem(values[q]));
				if (Object.Equals(selectedValue, values[q]))
				{
					selectedIndex = q;
				}
			}
			if (selected.isIndex)
			{
				selectedIndex = (int)(selectedValue);
			}
			cbo.SelectedIndex = selectedIndex;
			// Subscribed only after the initial index is set, so filling the combo does not write
			// the current value back.
			cbo.SelectedIndexChanged += new EventHandler(cb_SelectedIndexChanged);
		}

		/// <summary>
		/// Chooses the editor by accessor kind, in this order: enumerable values get a combo only
		/// when writable; convertible values get a text box that is read-only when the property is;
		/// writable reference types with a resolver get a combo listing null followed by the
		/// resolver's objects of that type. Any other property gets no editor and is only drawn.
		/// </summary>
		protected void ReinitEditControl()
		{
			DeleteEditControl();
			if (mSelectedItem == null) return;
			object value = mSelectedItem.GetValue(mEditObject);
			if (mSelectedItem.IsEnumerable)
			{
				if (!mSelectedItem.IsReadOnly)
				{
					InitCombobox(mSelectedItem.EnumValues, value, mSelectedItem);
				}
			}
			else if (mSelectedItem.IsConvertible)
			{
				TextBox tb = new TextBox();
				mEditControl = tb;
				tb.ReadOnly = mSelectedItem.IsReadOnly;
				tb.BackColor = BackColor;
				tb.BorderStyle = BorderStyle.None;
				tb.Text = (value == null) ? "" : value.ToString();
				tb.KeyDown += new KeyEventHandler(tb_KeyDown);
			}
			else if (!mSelectedItem.PropertyType.IsValueType && !mSelectedItem.IsReadOnly && mDependencyResolver != null)
			{
				List<object> dependOptions = new List<object>();
				dependOptions.Add(null);
				dependOptions.AddRange(mDependencyResolver.GetObjectsOfType(mSelectedItem.PropertyType));
				InitCombobox(dependOptions.ToArray(), value, mSelectedItem);
			}
			RelocateEditControl();
			if (mEditControl != null)
			{
				if (mSelectedItem.IsReadOnly)
				{
					mEditControl.ForeColor = mReadOnlyColor;
				}
				mEditControl.Parent = this;
				mEditControl.Focus();
				mEditControl.Leave += new EventHandler(mEditControl_Leave);
			}
		}
		/// <summary>
		/// Writes the value unless the grid holds the lock, then removes the editor so the cell is
		/// painted as text again.
		/// </summary>
		void mEditControl_Leave(object sender, EventArgs e)
		{
			if (mLockOnLeaveApply == 0)
			{
				TryApplyEditValue();
			}
			DeleteEditControl();
		}

		/// <summary>
		/// Writes the choice to the object immediately: the index for index accessors, otherwise
		/// the wrapped object.
		/// </summary>
		private void cb_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (mEditObject == null) return;
			ComboBox cb = (ComboBox)mEditControl;
			if (mSelectedItem != null)
			{
				if (mSelectedItem.isIndex)
				{
					mSelectedItem.SetValue(mEditObject, cb.SelectedIndex);
				}
				else
				{
					mSelectedItem.SetValue(mEditObject, ((CbItem)cb.Items[cb.SelectedIndex]).Object);
				}
			}
		}

		/// <summary>
		/// Fits the editor into the selected row's value cell and centers it. A text box is shrunk
		/// by 6 by 2 pixels, so a 150 by 20 cell gives a 144 by 18 box at an offset of 3,1.
		/// Centering reads the size back because the control may keep a height of its own. A
		/// selection outside the rows removes the editor.
		/// </summary>
		protected void RelocateEditControl()
		{
			if (mEditControl == null) return;

			int index = SelectedIndex;

			if (index < 0 || index >= mAccessors.Count)
			{
				DeleteEditControl();
				return;
			}
			Rectangle rect = GetValueRect(index);

			Size sizeOffset = Size.Empty;

			if (mEditControl is TextBox)
			{
				sizeOffset = new Size(6, 2);
			}
			mEditControl.Size = Size.Subtract(rect.Size, sizeOffset);
			Point loc = rect.Location;
			loc.Y += (rect.Size.Height - mEditControl.Size.Height) / 2;
			loc.X += (rect.Size.Width - mEditControl.Size.Width) / 2;
			mEditControl.Location = loc;
		}
		#endregion

		#region selection

		/// <summary>
		/// Matches case-insensitively. No match clears the selection, and the result tells whether
		/// a row was found.
		/// </summary>
		public bool SelectByName(string name)
		{
			SelectedItem = mAccessors.Find(item => item.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
			return SelectedItem != null;
		}
		/// <summary>
		/// Orders rows by name with the culture-sensitive string comparison.
		/// </summary>
		public static int CompareAccessors(PropertyAccessor a, PropertyAccessor b)
		{
			return a.Name.CompareTo(b.Name);
		}

		#endregion

		#region data

		private List<PropertyAccessor> mAccessors = new List<PropertyAccessor>();
		private int mRowHeight = 20;
		/// <summary>
		/// Accessor objects are recreated, so the previous selection is restored by name
		/// afterwards. Properties of the object's type for which GetBrowsable is true are joined by
		/// any custom properties before a single sort.
		/// </summary>
		protected void RebuildGrid()
		{
			string currentSelection = null;
			if (mSelectedItem != null)
			{
				currentSelection = mSelectedItem.Name;
			}
			DeleteEditControl();

			mAccessors.Clear();
			if (mEditObject != null)
			{
				PropertyInfo[] infos = mEditObject.GetType().GetProperties();
				foreach (PropertyInfo info in infos)
				{
					if (info.GetBrowsable())
					{
						mAccessors.Add(new PropertyAccessor(info));
					}
				}
				if (mEditObject is ICustomPropertiesProvider)
				{
					mAccessors.AddRange(((ICustomPropertiesProvider)mEditObject).GetProperties());
				}
				mAccessors.Sort(CompareAccessors);
			}
			ReinitScrollBar();
			if (currentSelection != null)
			{
				SelectByName(currentSelection);
			}
			Invalidate();
		}

		#endregion

		#region size

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			ReinitScrollBar();
		}

		/// <summary>
		/// Maximum covers all rows; for example, 12 rows of 20 pixels give 240 and show the bar in
		/// a 200-pixel-tall control. While hidden, the value is forced to 0, which keeps OnPaint
		/// (which always offsets by Value) in step with GetValueRect and GetRowAt (which ignore a
		/// hidden bar). While visible, the current position is kept.
		/// </summary>
		protected void ReinitScrollBar()
		{
			mVScroll.Maximum = mAccessors.Count * mRowHeight;
			bool newVisible = (mVScroll.Maximum > Height);
			if (newVisible != mVScroll.Visible)
			{
				mVScroll.Visible = newVisible;
			}
			int newSmallChange = 0;
			int newLargeChange = Height;
			int newValue = 0;
			if (newVisible)
			{
				newSmallChange = mRowHeight;
				newLargeChange = Height;
				newValue = mVScroll.Value;
			}
			if (mVScroll.SmallChange != newSmallChange)
			{
				mVScroll.SmallChange = newSmallChange;
			}
			if (mVScroll.LargeChange != newLargeChange)
			{
				mVScroll.LargeChange = newLargeChange;
			}
			if (mVScroll.Value != newValue)
			{
				mVScroll.Value = newValue;
			}
		}

		#endregion

		#region selection&mouse

		[System.ComponentModel.DefaultValue(-1)]
		public int SelectedIndex
		{
			get
			{
				return mAccessors.IndexOf(mSelectedItem);
			}
			set
			{
				if (value < 0 || value >= mAccessors.Count)
				{
					SelectedItem = null;
					return;
				}
				SelectedItem = mAccessors[value];
			}
		}
		/// <summary>
		/// Clamps the target row to the list; with 5 rows, row 3 and a delta of 10 select row 4.
		/// With no selection the start is -1, so a delta of 1 selects the first row.
		/// </summary>
		public void MoveCursor(int deltaIndex)
		{
			int index = SelectedIndex;
			index += deltaIndex;
			if (index < 0) index = 0;
			if (index >= mAccessors.Count) index = mAccessors.Count - 1;
			SelectedItem = mAccessors[index];
		}

		/// <summary>
		/// Adds the scroll offset before dividing by the row height: y 45 with a scroll value of 15
		/// gives row 3. Points below the last row return -1.
		/// </summary>
		public int GetRowAt(Point location)
		{
			int vScroll = mVScroll.Visible ? mVScroll.Value : 0;
			int index = (location.Y + vScroll) / mRowHeight;
			if (index < 0 || index >= mAccessors.Count) return -1;
			return index;
		}
		public PropertyAccessor GetItemAt(Point location)
		{
			int index = GetRowAt(location);
			if (index < 0 || index >= mAccessors.Count) return null;
			return mAccessors[index];
		}

		/// <summary>
		/// Focusing first lets OnEnter run before the new row is selected. Setting SelectedItem
		/// then recreates the editor because the grid is focused, and the later check creates one
		/// if none was made. For a text box, the caret is then moved to the clicked character.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!Focused)
			{
				Focus();
			}
			base.OnMouseDown(e);

			PropertyAccessor item = GetItemAt(e.Location);
			if (item == null) return;
			SelectedItem = item;
			if (mEditControl == null)
			{
				ReinitEditControl();
			}
			if (mEditControl is TextBox)
			{
				TextBox tb = (TextBox)mEditControl;
				string text = tb.Text;

				if (text.Length > 0)
				{
					using (Graphics g = CreateGraphics())
					{

						using (StringFormat format = new StringFormat())
						{
							format.FormatFlags = StringFormatFlags.NoWrap;
							format.Trimming = StringTrimming.EllipsisCharacter;


							// Measures each character separately so the caret can be placed at the
							// character the click fell on. GDI+ measures at most 32 ranges, so only
							// the first 32 characters are measured.
							List<CharacterRange> ranges = new List<CharacterRange>();
							for (int q = 0; q < text.Length && q < 32; q++)
							{
								ranges.Add(new CharacterRange(q, 1));
							}
							format.SetMeasurableCharacterRanges(ranges.ToArray());
							Region[] regions = g.MeasureCharacterRanges(text, Font, GetValueRect(SelectedIndex), format);

							int selectedIndex = 0;
							// Keeps the last character whose left edge is at or before the click,
							// and moves past it when the click lies to its right. With characters
							// spanning 0-7, 7-14 and 14-21, x 16 puts the caret at 2 and x 30 at
							// 3.
							for (int q = 0; q < regions.Length; q++)
							{
								Rectangle bound = Rectangle.Ceiling(regions[q].GetBounds(g));
								if (bound.Left - 1 <= e.Location.X)
								{
									selectedIndex = q;
								}
								if (bound.Right < e.Location.X)
								{
									selectedIndex = q + 1;
								}
							}

							foreach (Region region in regions)
							{
								region.Dispose();
							}
							tb.SelectionStart = selectedIndex;
							tb.SelectionLength = 0;
						}
					}
				}
			}
		}
		#endregion

		#region events & apply

		/// <summary>
		/// Only the text box path writes here, converting the text to the property type with
		/// Convert.ChangeType; combo choices are written when chosen. A failed conversion leaves
		/// the property as it was, and any exception shows its message in an error box.
		/// </summary>
		protected void TryApplyEditValue()
		{
			if ((mEditObject == null) || (mEditControl == null) || (mSelectedItem == null)) return;
			if (mSelectedItem.IsReadOnly) return;

			try
			{
				object outputValue = null;
				bool result = false;
				if (mEditControl is TextBox)
				{
					outputValue = Convert.ChangeType(((TextBox)mEditControl).Text, mSelectedItem.PropertyType);
					result = true;
				}
				if (result)
				{
					mSelectedItem.SetValue(mEditObject, outputValue);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Enter writes the text but keeps the editor open. Escape rebuilds the editor from the
		/// stored value, discarding the typed text without writing it, because the old editor is
		/// disposed under the lock.
		/// </summary>
		private void tb_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				TryApplyEditValue();
				e.Handled = true;
			}
			if (e.KeyCode == Keys.Escape)
			{
				ReinitEditControl();
				e.Handled = true;
			}
		}
		/// <summary>
		/// Recreates the editor when focus returns to the grid with a row selected.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			if (mSelectedItem != null && mEditControl == null)
			{
				ReinitEditControl();
			}
		}
		/// <summary>
		/// The selected row's value is not drawn while an editor covers it. Index accessors store a
		/// position into EnumValues, so that entry is shown in place of the number, and null values
		/// show "(none)". The name column background is filled only as far down as the rows reach.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);

			int gridLeft = -mVScroll.Value;
			int titleWidth = TitleColumnWidth;
			int gridBottom = gridLeft + mAccessors.Count * mRowHeight;

			using (Pen boundsPen = new Pen(mGridColor))
			{
				using (Brush normalT = new SolidBrush(ForeColor))
				using (Brush readonlyT = new SolidBrush(mReadOnlyColor))
				using (Brush nameTH = new SolidBrush(mHighlightForeColor))
				using (Brush nameT = new SolidBrush(mNameForeColor))
				using (Brush nameBack = new SolidBrush(mNameBackColor))
				using (Brush nameBackH = new SolidBrush(mHighlightBackColor))
				using (StringFormat format = new StringFormat())
				{
					format.Alignment = StringAlignment.Near;
					format.LineAlignment = StringAlignment.Center;
					format.Trimming = StringTrimming.EllipsisCharacter;
					format.FormatFlags = StringFormatFlags.NoWrap;

					if (gridBottom > 0)
					{
						g.FillRectangle(nameBack, 0, 0, titleWidth, gridBottom);
					}
					for (int q = gridLeft, i = 0; i < mAccessors.Count; i++, q += mRowHeight)
					{
						PropertyAccessor acc = mAccessors[i];
						Brush normal = normalT;
						Brush name = nameT;
						if (acc == mSelectedItem)
						{
							g.FillRectangle(nameBackH, 0, q, titleWidth, mRowHeight);
							name = nameTH;
						}
						if (acc.IsReadOnly)
						{
							normal = readonlyT;
						}
						g.DrawString(acc.Name, Font, name, new Rectangle(0, q, titleWidth, mRowHeight), format);

						if (acc != mSelectedItem || mEditControl == null)
						{
							object value = null;
							if (acc.isIndex)
							{
								value = acc.EnumValues[(int)acc.GetValue(mEditObject)];
							}
							else
							{
								value = acc.GetValue(mEditObject);
							}
							g.DrawString((value == null) ? "(none)" : value.ToString(), Font, normal, new Rectangle(titleWidth, q, Width - titleWidth, mRowHeight), format);
						}
					}

					for (int q = 1; q <= mAccessors.Count; q++)
					{
						g.DrawLine(boundsPen, 0, gridLeft + (q) * mRowHeight, Width, gridLeft + (q) * mRowHeight);
					}
					g.DrawLine(boundsPen, titleWidth, 0, titleWidth, gridBottom);
				}
			}
			using (Pen boundsPen = new Pen(mBorderColor))
			{
				g.DrawRectangle(boundsPen, 0, 0, Width - 1, Height - 1);
			}
		}

		#endregion

		#region creating&destroying

		/// <summary>
		/// Wraps combo entries so that a null choice can be listed and displayed as "(none)".
		/// </summary>
		struct CbItem
		{
			public object Object;
			public override string ToString()
			{
				if (Object == null) return "(none)";
				else return Object.ToString();
			}

			public CbItem(object newObject)
			{
				Object = newObject;
			}
		}

		/// <summary>
		/// User painting with double buffering lets the grid draw itself, and the Selectable style
		/// lets it take focus. The scroll bar starts hidden, is docked on the right, and repaints
		/// the grid when moved.
		/// </summary>
		public cUniversalPropertyGrid()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer, true);

			mVScroll.Visible = false;
			mVScroll.Dock = DockStyle.Right;
			mVScroll.Parent = this;
			BackColor = SystemColors.Window;

			mVScroll.ValueChanged += mVScroll_ValueChanged;
		}

		void mVScroll_ValueChanged(object sender, EventArgs e)
		{
			Invalidate();
		}
		#endregion

		/// <summary>
		/// Half the control width; a 300-pixel-wide control gives a 150-pixel name column, and the
		/// value column takes the rest.
		/// </summary>
		public int TitleColumnWidth
		{
			get
			{
				return Width / 2;
			}
		}
	}
}
