/*
 * Builds Windows Forms controls inside a TableLayoutPanel from a TableLayoutFormat tree of rows
 * and cells, and links each control to a named model member through events. Make creates one
 * control per cell, stores its CellLayoutFormat in Tag, registers it with set, and recurses into
 * nested tables. FillMembers then walks every registered control, raises the Get* events to read
 * member values, and writes them into the controls. User edits flow back through the event
 * handlers, which raise SetValueMember or SetDateMember. ReadOnly must be set before Make, because
 * Make decides which handlers to attach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Sql;
using System.Windows.Forms;
using Utils;
using DataModel;

namespace UI
{
	public class Table
	{
		public class SetDateArgs : EventArgs
		{
			public string Member;
			public DTime NewValue;
			/// <summary>
			/// Cancel starts as true, so a subscriber must set it to false before the button text
			/// is updated; with no subscriber the edit is never shown.
			/// </summary>
			public bool Cancel = true;
		}

		public class GetDateArgs : EventArgs
		{
			/// <summary>
			/// A subscriber may set type; when it is left null or is DTime, the date dialog allows
			/// an empty date.
			/// </summary>
			public Type type = null;
			public string Member = "";
			public DTime date = null;
		}

		public class GetTextArgs : EventArgs
		{
			public string Member = "";
			public string Text = "";
		}

		public class SetValueArgs : EventArgs
		{
			public string Member;
			public object NewValue;
			public bool Cancel = true;
		}

		public class GetValueArgs : EventArgs
		{
			public string Member = "";
			public object Value = null;
		}

		public class ClickButtonArgs : EventArgs
		{
			public string Member;
			public object NewValue;
			public bool Cancel = true;
		}

		public delegate void SetDateEvent(object sender, SetDateArgs e);
		public delegate void GetDateEvent(object sender, GetDateArgs e);
		public delegate void GetTextEvent(object sender, GetTextArgs e);
		public delegate void GetValueEvent(object sender, GetValueArgs e);
		public delegate void SetValueEvent(object sender, SetValueArgs e);
		public delegate void ClickButton(object sender, ClickButtonArgs e);

		public event SetDateEvent SetDateMember;
		public event GetDateEvent GetDateMember;
		public event GetTextEvent GetTextMember;
		public event GetValueEvent GetValueMember;
		public event SetValueEvent SetValueMember;
		public event GetValueEvent GetComboIndex;
		public event ClickButton ClickButtonMember;

		public delegate List<DictItem> GetLookupValuesDelegate(string lookupName);

		/// <summary>
		/// Maps a lookup name from a combo cell's Items to its entries; Make consults it only when
		/// Items does not start with "query:".
		/// </summary>
		public GetLookupValuesDelegate GetLookupValues;

		/// <summary>
		/// Read at control creation time in Make and again at click time by the button and date
		/// handlers; the checkbox, radio, combo and text handlers do not check it when they fire.
		/// </summary>
		private bool ro = false;

		/// <summary>Postavlja stanje tabele da je samo citanje</summary>
		/// <param name="value">true - samo za citanje, false - i za upis</param>
		public bool ReadOnly
		{
			get { return ro; }
			set { ro = value; }
		}

		void FillDateButton(DTime date, Button b)
		{
			// In a .NET custom format, "/" is the culture's date separator, so the separator can
			// differ from a slash.
			b.Text = date == null ? "" : date.Date.ToString("MM/dd/yyyy");
		}

		void FillButtonText(object value, Button b)
		{
			b.Text = ObjectToText(value);
		}

		void FillText(object value, TextBox te)
		{
			te.Text = ObjectToText(value);
		}

		/// <summary>
		/// Turns a member value into display text for buttons and text boxes.
		/// </summary>
		string ObjectToText(object value)
		{
			string str = "";

			if (value == null)
			{
				str = "";
			}
			else if (value.GetType() == typeof(DTime))
			{
				str = DTime.ToMMddyyyy(value as DTime,"/");
			}
			else if (value.GetType() == typeof(int))
			{
				str = Convert.ToInt32(value).ToString();
			}
			else if (value.GetType() == typeof(uint))
			{
				uint ui = Convert.ToUInt32(value);
				// A uint 0 is shown as empty text, so an id of 0 means "no value"; for example, 0
				// gives "" and 7 gives "7".
				str = ui > 0 ? ui.ToString() : "";
			}
			else
			{
				// Any other type is cast directly, so the value must be a string; anything else
				// throws InvalidCastException.
				str = (string)value;
			}

			return str;
		}

		#region Event Handlers

		/// <summary>
		/// Asks the model for the current date through GetDateMember, shows the date dialog
		/// starting from that date or from now, then offers the chosen date through SetDateMember
		/// and updates the button text only if the subscriber cleared Cancel.
		/// </summary>
		void DateButton_Click(object sender, EventArgs e)
		{
			if (ReadOnly)
				return;

			Button b = sender as Button;

			if (b != null)
			{
				CellLayoutFormat f = b.Tag as CellLayoutFormat;
				if (f != null && f.Member.Length > 0 && f.Type == "date")
				{
					GetDateArgs ta = new GetDateArgs();
					ta.Member = f.Member;

					if (GetDateMember != null)
					{
						GetDateMember(this, ta);
					}

					Utils.Dialog.AskDate ask = new Utils.Dialog.AskDate();

					if (ta.type == typeof(DTime) || ta.type == null)
					{
						ask.UseEmpty = true;
					}

					ask.Date = ta.date == null ? DTime.Now : ta.date;

					if (ask.ShowDialog() == DialogResult.OK)
					{
						SetDateArgs e2 = new SetDateArgs();
						e2.Member = f.Member;
						e2.NewValue = ask.Date;

						if (SetDateMember != null)
						{
							SetDateMember(this, e2);
						}


						if (!e2.Cancel)
						{
							FillDateButton(e2.NewValue, b);
						}
					}
				}
			}
		}


		#endregion

		/// <summary>
		/// Controls registered under a cell name, for lookup by get; controls_ holds every
		/// registered control and is the list FillMembers walks.
		/// </summary>
		Dictionary<string, Control> namedControls_ = new Dictionary<string, Control>();
		List<Control> controls_ = new List<Control>();

		public void set(Control c)
		{
			if (c != null)
			{
				controls_.Add(c);
			}
		}

		public void set(string name, Control c)
		{
			// The first control registered under a name wins, and later duplicates are ignored
			// here. They are still added to controls_ below. An empty name registers the control
			// only in the list.
			if (name.Length > 0 && c != null && !namedControls_.ContainsKey(name))
			{
				namedControls_.Add(name, c);
			}

			set(c);
		}

		public Control get(string key)
		{
			// Returns null for an unknown name.
			if (namedControls_.ContainsKey(key))
				return namedControls_[key];
			else
				return null;
		}

		/// <summary>Izvršava popunjavanje polja u tabeli sa vrednostima iz definisanog modela</summary>
		/// <returns>true - uspeh</returns>
		public bool FillMembers()
		{
			return FillMembers("");
		}

		/// <summary>Izvršava popunjavanje polja u tabeli sa vrednostima iz definisanog modela</summary>
		/// <returns>true - uspeh</returns>
		/// <param name="startWith">Sadseni stringovi popunjava samo one članove koji počinju ovim stringom</param>
		public bool FillMembers(string startWith)
		{
			// Any exception in the loop, for example a failed cast or an unsubscribed
			// GetValueMember on a button, text or mask cell, ends filling and returns false;
			// controls already filled keep their new values.
			try
			{
				foreach (Control c in controls_)
				{
					CellLayoutFormat t = c.Tag as CellLayoutFormat;
					if (t != null)
					{
						if (t.Member.Length > 0)
						{
							// A non-empty prefix limits filling to members that start with it;
							// Combo_SelectedIndexChanged uses this to refresh the sub-members of a
							// changed combo.
							if (startWith.Length > 0 && !t.Member.StartsWith(startWith))
							{
								continue;
							}
							else if (t.Type == "date")
							{
								GetDateArgs e = new GetDateArgs();
								e.Member = t.Member;

								if (GetDateMember != null)
									GetDateMember(this, e);

								FillDateButton(e.date, c as Button);
							}
							else if (t.Type == "charbutton")
							{
								GetValueArgs e = new GetValueArgs();
								e.Member = t.Member;
								// Here and in the button, text and mask branches, the event is
								// raised without a null check.
								GetValueMember(this, e);
								(c as Button).Text = e.Value == null ? " " : (string)e.Value;
							}

							else if (t.Type == "button")
							{
								GetValueArgs e = new GetValueArgs();
								e.Member = t.Member;
								GetValueMember(this, e);
								Button b = c as Button;
								FillButtonText(e.Value, b);
							}
							else if (t.Type == "text")
							{
								GetValueArgs e = new GetValueArgs();
								e.Member = t.Member;
								GetValueMember(this, e);
								TextBox te = c as TextBox;
								FillText(e.Value, te);
							}
							else if (t.Type == "mask")
							{
								GetValueArgs e = new GetValueArgs();
								e.Member = t.Member;
								GetValueMember(this, e);
								(c as MaskedTextBox).Text = e.Value == null ? "" : (string)e.Value;
							}
							else if (t.Type == "combo")
							{
								GetValueArgs e = new GetValueArgs();
								e.Member = t.Member;

								if (GetValueMember != null)
									GetValueMember(this, e);

								ComboBox cb = c as ComboBox;

								// A null value becomes 0, the id of the blank entry that Make
								// inserts first in each populated combo. Setting SelectedIndex can
								// raise SelectedIndexChanged and so send the value back through
								// SetValueMember.
								uint uiValue = e.Value == null ? 0 : Convert.ToUInt32(e.Value);
								cb.SelectedIndex = DictItem.IndexOf(uiValue, cb);
							}
							else if (t.Type == "radio")
							{
								GetValueArgs e = new GetValueArgs();
								string str = t.Member;
								uint div = 1;

								// A radio member may carry a ":" suffix. For example, "Kind:3"
								// reads member "Kind", and the button is checked when the value
								// equals 3; without a suffix the matching value is 1.
								if (str.Contains(":"))
								{
									div = Convert.ToUInt32(str.Substring(str.IndexOf(":") + 1));
									str = str.Substring(0, str.IndexOf(":"));
								}


								e.Member = str;

								// For radio and checkbox cells the control, not the table, is
								// passed as sender.
								if (GetValueMember != null)
									GetValueMember(c, e);

								RadioButton rb = c as RadioButton;

								if (e.Value == null)
								{
									rb.Checked = false;
								}
								else if (e.Value.GetType() == typeof(bool))
								{
									rb.Checked = (bool)e.Value;
								}
								else
								{
									// A bool value sets the button directly; any other non-null
									// value is converted to uint and compared with the suffix
									// value.
									rb.Checked = (Convert.ToUInt32(e.Value) == div);
								}
							}
							else if (t.Type == "checkbox")
							{
								GetValueArgs e = new GetValueArgs();

								e.Member = t.Member;

								if (GetValueMember != null)
									GetValueMember(c, e);

								CheckBox cb = c as CheckBox;

								// Changing Checked here raises CheckedChanged, so handlers
								// attached in Make post the value back through SetValueMember
								// during filling.
								if (e.Value == null)
								{
									cb.Checked = false;
								}
								else if (e.Value.GetType() == typeof(bool))
								{
									cb.Checked = (bool)e.Value;
								}
								else if (e.Value.GetType() == typeof(uint))
								{
									cb.Checked = (uint)e.Value == 1;
								}
								else
								{
									// Equals(1) compares against a boxed int, so an int 1 checks
									// the box, while a value such as a long 1 does not.
									cb.Checked = e.Value.Equals(1);
								}
							}
						}
					}
				}

				return true;
			}
			catch (Exception)
			{
			}

			return false;
		}

		/// <summary>Izvršava kreiranje tabele prema zadatom formatu</summary>
		/// <returns>true - uspeh, false - greska</returns>
		/// <param name="layout">TableLayoutPanel objekat za kreiranje tabele</param>
		public bool Make(TableLayoutFormat format, TableLayoutPanel layout)
		{
			// Cells are placed left to right in each row, with col advanced by each cell's
			// ColSpan; row advances by one per row and does not skip cells covered by an earlier
			// RowSpan.
			int row = 0;

			layout.Padding = new Padding(0);

			foreach(RowLayoutFormat rlf in format.Rows)
			{
				int col = 0;

				foreach(CellLayoutFormat clf in rlf.Cells)
				{
					// The grid only grows. For example, a row with cells of ColSpan 2 and 1 needs
					// ColumnCount 3.
					if (layout.ColumnCount < col + clf.ColSpan)
					{
						layout.ColumnCount = col + clf.ColSpan;
					}

					if (layout.RowCount < row + clf.RowSpan)
					{
						layout.RowCount = row + clf.RowSpan;
					}

					// RowStyles are added up to RowCount before indexing, so that the row indexer
					// below stays in range.
					while (layout.RowStyles.Count < layout.RowCount)
						layout.RowStyles.Add(new RowStyle());

					layout.RowStyles[row].SizeType = SizeType.AutoSize;

					Control c = null;

					// Type is lowercased only for this switch; FillMembers and the click handlers
					// compare Type as written, so only lowercase type names are filled and handled
					// there.
					switch(clf.Type.ToLower())
					{
						case "label":
						{
							Label c2 = new Label();
							c2.Text = clf.Text;
							c2.Dock = DockStyle.Fill;
							c2.AutoSize = true;
							c2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

							c = c2;

							if (clf.Align == "center")
							{
								c2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
							}
							else if (clf.Align == "right")
							{
								c2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
							}

						}
						break;

						case "list":
						{
							ListBox lb = new ListBox();
							lb.Dock = DockStyle.Fill;
							c = lb;
						}
						break;

						case "text":
						{
							TextBox te = new TextBox();
							te.Dock = DockStyle.Fill;
							c = te;

							if (clf.Length > 0)
							{
								te.MaxLength = clf.Length;
							}

							if (clf.Style.Contains("multi"))
							{
								te.Multiline = true;
							}

							// A read-only text box gets no handlers. An editable one with a member
							// posts its text when focus leaves and when Return is released.
							if (clf.Style.Contains("readonly") || ReadOnly)
							{
								te.ReadOnly = true;
							}
							else if (clf.Member.Length > 0)
							{
								if (!ReadOnly)
								{
									te.Leave += TextField_Changed;
									te.KeyUp += TextField_KeyUp;
								}
							}
						}
						break;

						case "mask":
						{
							MaskedTextBox te = new MaskedTextBox();
							te.Mask = clf.Mask;

							te.Dock = DockStyle.Fill;
							c = te;

							if (clf.Length> 0)
							{
								te.MaxLength = clf.Length;
							}

							if (clf.Style.Contains("readonly") || ReadOnly)
							{
								te.ReadOnly = true;
							}
							else if (clf.Member.Length > 0)
							{
								if (!ReadOnly)
								{
									te.Leave += MaskedTextField_Changed;
									te.KeyUp += MaskedTextField_KeyUp;
								}
							}
						}
						break;

						case "checkbox":
						{
							CheckBox cb = new CheckBox();
							cb.Dock = DockStyle.Fill;
							cb.Text = clf.Text;
							cb.AutoSize = true;

							c = cb;

							if (!ReadOnly && !clf.Style.Contains("readonly"))
							{
								cb.CheckedChanged += Checkbox_Changed;
							}

							// The box is disabled as well as left without a handler, so it cannot
							// be toggled.
							cb.Enabled = !ReadOnly && !clf.Style.Contains("readonly");
						}
						break;

						case "radio":
						{
							RadioButton rb = new RadioButton();
							rb.Dock = DockStyle.Fill;
							rb.Text = clf.Text;
							rb.AutoSize = true;

							c = rb;

							// Radio buttons have no per-cell readonly style; only the table-wide
							// ReadOnly stops them from posting changes.
							if (!ReadOnly)
							{
								rb.CheckedChanged += RadioButton_Changed;
							}
						}
						break;

						case "combo":
						{
							ComboBox cb = new ComboBox();
							cb.DropDownStyle = ComboBoxStyle.DropDownList;
							cb.Dock = DockStyle.Fill;
							c = cb;

							if (clf.Key.Length > 0)
								cb.ValueMember = clf.Key;

							if (clf.Mask.Length > 0)
								cb.DisplayMember = clf.Mask;

							if (clf.Member.Length > 0)
							{
								if (!ReadOnly)
								{
									cb.SelectedIndexChanged += Combo_SelectedIndexChanged;
								}
							}


							// Items either holds "query:" followed by a query passed to
							// DictItem.LoadList, or a lookup name for GetLookupValues. Both
							// sources get a leading blank entry with id 0. With neither source,
							// the combo stays empty.
							if (clf.Items.Length > 0)
							{
								if (clf.Items.StartsWith("query:"))
								{
									string query = clf.Items.Substring(6);

									BaseObject<DictItem>.List_t items = new BaseObject<DictItem>.List_t();

									items.Add(DictItem.Special(0, ""));

									DictItem.LoadList(query, items);

									cb.Items.AddRange(items.ToArray());
								}
								else if (GetLookupValues != null)
								{
									BaseObject<DictItem>.List_t items = new BaseObject<DictItem>.List_t();

									items.Add(DictItem.Special(0, ""));

									items.AddRange(GetLookupValues(clf.Items));

									cb.Items.AddRange(items.ToArray());
								}
							}
						}
						break;

						case "listbox":
						{
							ListBox cb = new ListBox();
							cb.Dock = DockStyle.Fill;
							c = cb;

							if (clf.Key.Length > 0)
								cb.ValueMember = clf.Key;

							if (clf.Mask.Length > 0)
								cb.DisplayMember = clf.Mask;
						}
						break;

						case "table":
						{
							GroupBox b = new GroupBox();

							b.Dock = DockStyle.Fill;
							b.AutoSize = true;
							b.Padding = new Padding(5, 0, 5, 5);

							TableLayoutPanel table = new TableLayoutPanel();
							b.Controls.Add(table);
							table.Location = b.DisplayRectangle.Location;
							table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
							table.AutoSize = true;

							if (clf.Mask.Length > 0)
							{
								b.Text = clf.Mask;
							}

							set(clf.Name, table);

							// The group box is what goes into the grid. The inner panel was
							// already registered under the cell name, so get on that name returns
							// the panel, and the group box's registration below is ignored in the
							// named map.
							c = b;

							if (clf.Autosize.Length > 0)
							{
								b.AutoSize = true;

								if (clf.Autosize == "shrink")
									b.AutoSizeMode = AutoSizeMode.GrowAndShrink;
							}

							// Nested tables are built recursively, and a failure inside one aborts
							// the whole build.
							if (!Make(clf.Table, table))
							{
								return false;
							}
						}
						break;

						case "date":
						{
							Button b = new Button();
							b.Dock = DockStyle.Fill;
							// This string is replaced when the common code below assigns the cell
							// format to Tag; DateButton_Click reads it as a CellLayoutFormat.
							b.Tag = clf.Member;

							c = b;

							if (clf.Autosize.Length > 0)
							{
								b.AutoSize = true;

								if (clf.Autosize == "shrink")
									b.AutoSizeMode = AutoSizeMode.GrowAndShrink;
							}

							if (clf.Member.Length > 0)
							{
								if (!clf.Style.Contains("readonly") && !ReadOnly)
								{
									b.Click += DateButton_Click;
								}
							}
						}
						break;

						case "button":
						{
							Button b = new Button();
							b.Dock = DockStyle.Fill;

							if (clf.Mask.Length > 0)
							{
								b.Text = clf.Mask;
							}

							c = b;

							if (clf.Autosize.Length > 0)
							{
								b.AutoSize = true;

								if (clf.Autosize == "shrink")
									b.AutoSizeMode = AutoSizeMode.GrowAndShrink;
							}

							if (clf.Member.Length > 0)
							{
								if (!clf.Style.Contains("readonly") && !ReadOnly)
								{
									b.Click += Button_Click;
								}
							}
						}
						break;

						case "charbutton":
						{
							Button b = new Button();
							b.Dock = DockStyle.Fill;
							c = b;

							if (clf.Autosize.Length > 0)
							{
								b.AutoSize = true;

								if (clf.Autosize == "shrink")
									b.AutoSizeMode = AutoSizeMode.GrowAndShrink;
							}

							// Character buttons get the click handler even without a member, so
							// they can cycle their text without posting it to the model.
							if (!ReadOnly)
							{
								b.Click += CharButton_Click;
							}
						}
						break;

					}

					if (c != null)
					{
						// Each handler and FillMembers read the cell format back from Tag to find
						// the member and type.
						c.Tag = clf;

						set(clf.Name, c);

						layout.Controls.Add(c, col, row);
						layout.SetColumnSpan(c, clf.ColSpan);
						layout.SetRowSpan(c, clf.RowSpan);

						// A positive Width fixes the control's width through its minimum and
						// maximum size. The absolute column style set here is replaced when
						// AutoSizeColumns runs at the end.
						if (clf.Width  > 0)
						{
							c.MaximumSize = new System.Drawing.Size(clf.Width, c.MaximumSize.Height);
							c.MinimumSize = new System.Drawing.Size(clf.Width, c.MinimumSize.Height);

							while (layout.ColumnStyles.Count < layout.ColumnCount)
							{
								layout.ColumnStyles.Add(new ColumnStyle());
							}

							layout.ColumnStyles[col].SizeType = SizeType.Absolute;
							layout.ColumnStyles[col].Width = clf.Width;
						}

						if (clf.Height  > 0)
						{
							c.MaximumSize = new System.Drawing.Size(c.MaximumSize.Width, clf.Height);
							c.MinimumSize = new System.Drawing.Size(c.MinimumSize.Width, clf.Height);
						}

						if (clf.Style.Contains("hidden"))
						{
							c.Visible = false;
						}
					}

					// Cells whose type matches no case add no control but still take up their
					// ColSpan.
					col += clf.ColSpan;
				}

				row++;
			}

			// Every column ends as AutoSize, including those given an absolute width above.
			AutoSizeColumns(layout);

			return true;
		}

		#region Event Handlers

		void Button_Click(object sender, EventArgs e)
		{
			if (ReadOnly)
				return;

			Button b = sender as Button;

			if (b != null)
			{
				CellLayoutFormat f = b.Tag as CellLayoutFormat;
				if (f != null && f.Member.Length > 0 && f.Type == "button")
				{
					ClickButtonArgs ta = new ClickButtonArgs();
					ta.Member = f.Member;

					if (ClickButtonMember != null)
					{
						ClickButtonMember(this, ta);
					}

					// Runs in two stages: ClickButtonMember supplies a new value and must clear
					// Cancel, then SetValueMember must also clear Cancel before the button text
					// changes.
					if (!ta.Cancel)
					{
						SetValueArgs e2 = new SetValueArgs();
						e2.Member = f.Member;
						e2.NewValue = ta.NewValue;

						if (SetValueMember != null)
						{
							SetValueMember(this, e2);
						}


						if (!e2.Cancel)
						{
							FillButtonText(e2.NewValue, b);
						}
					}
				}
			}
		}

		void CharButton_Click(object sender, EventArgs e)
		{
			if (ReadOnly)
				return;

			Button b = sender as Button;

			if (b != null)
			{
				CellLayoutFormat f = b.Tag as CellLayoutFormat;
				if (f != null)
				{
					string newValue = b.Text;

					if (f.Items.Length > 0)
					{
						// Items is a cycle of single characters. For "ABC", blank goes to "A", "A"
						// to "B", "B" to "C", and "C" back to " ".
						if (b.Text.Length == 0 ||  b.Text == " ")
						{
							// prvi char iz stringa
							newValue = f.Items.Substring(0, 1);
						}
						else if (b.Text == f.Items.Substring(f.Items.Length - 1, 1))
						{
							// na kraju stringa
							newValue = " ";
						}
						else
						{
							// ako je nadjen text u itemsStr, onda se staje na sledeci
							int pos = f.Items.IndexOf(b.Text);
							// Text not found in Items is kept unchanged.
							if (pos >= 0)
							{
								newValue = f.Items.Substring(pos + 1, 1);
							}
						}
					}

					if (f.Member.Length > 0)
					{
						SetValueArgs e2 = new SetValueArgs();
						e2.Member = f.Member;
						e2.NewValue = newValue;

						// With a member but no SetValueMember subscriber, the text is not changed.
						if (SetValueMember != null)
						{
							SetValueMember(this, e2);

							if (!e2.Cancel)
							{
								b.Text = newValue;
							}
						}
					}
					else
					{
						b.Text = newValue;
					}
				}
			}
		}

		void Checkbox_Changed(object sender, EventArgs e)
		{
			CheckBox c = sender as CheckBox;

			if (c != null)
			{
				CellLayoutFormat layout = c.Tag as CellLayoutFormat;

				if (layout != null && layout.Member != null)
				{
					SetValueArgs e2 = new SetValueArgs();
					e2.Member = layout.Member;
					// The model receives an int 1 or 0, which FillMembers reads back through its
					// Equals(1) branch.
					e2.NewValue = c.Checked ? 1 : 0;

					if (SetValueMember != null)
					{
						SetValueMember(this, e2);
					}
				}
			}
		}

		void RadioButton_Changed(object sender, EventArgs e)
		{
			RadioButton c = sender as RadioButton;

			if (c != null)
			{
				CellLayoutFormat layout = c.Tag as CellLayoutFormat;

				if (layout != null && layout.Member != null)
				{
					// Only the button becoming checked posts a value, so a group switch sends one
					// update. For example, "Kind:2" sends 2 for member "Kind".
					if (c.Checked)
					{
						string str = layout.Member;
						uint div = 1;

						if (str.Contains(":"))
						{
							div = Convert.ToUInt32(str.Substring(str.IndexOf(":") + 1));
							str = str.Substring(0, str.IndexOf(":"));
						}

						SetValueArgs e2 = new SetValueArgs();
						e2.Member = str;
						e2.NewValue = c.Checked ? div : 0;

						if (SetValueMember != null)
						{
							SetValueMember(this, e2);
						}
					}
				}
			}
		}

		void Combo_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox c = sender as ComboBox;

			if (c != null)
			{
				CellLayoutFormat layout = c.Tag as CellLayoutFormat;

				if (layout != null && layout.Member != null)
				{
					SetValueArgs e2 = new SetValueArgs();
					e2.Member = layout.Member;
					// The posted value is the id of the selected item. If the change is accepted,
					// members named with this member plus "." are refilled; for example, "Country"
					// refreshes "Country.Region".
					e2.NewValue = DictItem.IdOf(c.SelectedIndex, c);

					if (SetValueMember != null)
					{
						SetValueMember(this, e2);

						if (!e2.Cancel)
						{
							FillMembers(e2.Member + ".");
						}
					}
				}
			}
		}

		void ValueChanged(object value, object tag)
		{
			CellLayoutFormat layout = tag as CellLayoutFormat;

			if (layout != null && layout.Member != null)
			{
				SetValueArgs e2 = new SetValueArgs();
				e2.Member = layout.Member;
				e2.NewValue = value;

				if (SetValueMember != null)
				{
					SetValueMember(this, e2);
				}
			}
		}


		void TextField_KeyUp(object sender, KeyEventArgs e)
		{
			// Only Return posts the text. Leaving the field posts it again through the Leave
			// handler.
			if (e.KeyCode == Keys.Return)
			{
				TextBox t = sender as TextBox;

				ValueChanged(t.Text, t.Tag);
			}
		}

		void MaskedTextField_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				MaskedTextBox t = sender as MaskedTextBox;
				ValueChanged(t.Text, t.Tag);
			}
		}

		void TextField_Changed(object sender, EventArgs e)
		{
			TextBox t = sender as TextBox;
			// Runs on Leave and posts the current text whether or not it changed.
			ValueChanged(t.Text, t.Tag);
		}

		void MaskedTextField_Changed(object sender, EventArgs e)
		{
			MaskedTextBox t = sender as MaskedTextBox;
			ValueChanged(t.Text, t.Tag);
		}

		#endregion


		/// <summary>
		/// Adds missing column styles before indexing, then sets each column to size to its
		/// content.
		/// </summary>
		public static void AutoSizeColumns(TableLayoutPanel table)
		{
			while(table.ColumnStyles.Count < table.ColumnCount)
				table.ColumnStyles.Add(new ColumnStyle());

			for (int x = 0; x < table.ColumnCount; x++)
			{
				table.ColumnStyles[x].SizeType = SizeType.AutoSize;
			}
		}

		/// <summary>
		/// Adds a filling label at the given cell of any panel and returns it.
		/// </summary>
		public static Label CreateLabel(TableLayoutPanel p, String text, int col, int row)
		{
			Label tb = new Label();
			tb.Text = text;
			tb.Dock = DockStyle.Fill;

			p.Controls.Add(tb, col, row);

			return tb;
		}

	}

}
