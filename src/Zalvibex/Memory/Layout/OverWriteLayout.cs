/*
 * Shows two memory rows, an old program above a new one, each under its own title, with Apply and
 * Cancel buttons along the bottom edge. Show or either program property stores the programs; once
 * both are set, OnProgramChanged loads them into the rows and raises ProgramChanged. Button clicks
 * are forwarded as ApplyClicked and CancelClicked. Identity values are read from the old row and
 * wave values from the new row.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GLib.UI.Layout;
using GLib.UI;


namespace Zalvibex.Memory.Layout
{
	public class OverWriteLayout : GCanvas
	{
		private GVLayout m_vertLayout = new GVLayout();

		private GText m_title1 = new GText();
		/// <summary>
		/// Both rows start with ID 0 and the OwnProgram type until a Program is assigned in
		/// OnProgramChanged.
		/// </summary>
		private MemoryRowLayout m_oldMemory = new MemoryRowLayout(0, XmlData.CustomProgramTypes.OwnProgram, false);

		private GText m_title2 = new GText();
		private MemoryRowLayout m_newMemory = new MemoryRowLayout(0, XmlData.CustomProgramTypes.OwnProgram, false);

		private GButton m_apply;
		private GButton m_cancel;

		private Program m_oldProgram;
		private Program m_newProgram;

		public OverWriteLayout()
		{
			// Size must be set before InitializeComponents, because the button positions are
			// computed from this.Height.
			base.Location = new Point( Globals.Level2_Pos.X, Globals.Level2_Pos.Y);
			base.Size = Globals.WorkScreenSize;

			this.InitializeComponents();
		}

		private void InitializeComponents()
		{
			// The vertical layout stacks title, row, title, row from top to bottom, and
			// OnSizeChanged keeps its width equal to the canvas.
			m_vertLayout.Width = this.Width;
			this.Add(m_vertLayout);

			m_title1.Text = XmlData.Get_String(21007);
			m_title1.Height = 20;
			m_title1.MarginTop = 10;
			m_title1.MarginBottom = 10;
			m_title1.Font = Globals.FontListTxt;
			m_title1.ForeColor = Globals.ColorText1;
			m_title1.TextAlignment = GContentAlignment.MiddleCenter;
			m_vertLayout.Add(m_title1);

			m_oldMemory.DrawTopLine = true;
			m_vertLayout.Add(m_oldMemory);


            m_title2.Text = XmlData.Get_String(21008);
			m_title2.Height = 20;
			m_title2.MarginTop = 10;
			m_title2.MarginBottom = 10;
			m_title2.Font = Globals.FontListTxt;
			m_title2.ForeColor = Globals.ColorText1;
			m_title2.TextAlignment = GContentAlignment.MiddleCenter;
			m_vertLayout.Add(m_title2);

			m_newMemory.DrawTopLine = true;
			m_vertLayout.Add(m_newMemory);

			GButtonStyle applyStyle = new GButtonStyle();
			applyStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("Apply", Bitmaps.PictureStates.Normal);
			applyStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("Apply", Bitmaps.PictureStates.Selected);
			applyStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("Apply", Bitmaps.PictureStates.Disabled);
			this.m_apply = new GButton(applyStyle);
			this.m_apply.X = 10;
			// Sits 10 pixels above the bottom edge. It is computed only once here, so a later size
			// change does not move the buttons.
			this.m_apply.Y = this.Height - this.m_apply.Height - 10;
			this.m_apply.PushButton = true;
			this.m_apply.Click += Apply_Click;
			this.Add(this.m_apply);

			GButtonStyle cancelStyle = new GButtonStyle();
			cancelStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("Cancel", Bitmaps.PictureStates.Normal);
			cancelStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("Cancel", Bitmaps.PictureStates.Selected);
			cancelStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("Cancel", Bitmaps.PictureStates.Disabled);
			this.m_cancel = new GButton(cancelStyle);			
			// Placed right of Apply with a 10 pixel gap, so an Apply width of 80 gives X = 100.
			this.m_cancel.X = 10 + this.m_apply.Width + 10;
			this.m_cancel.Y = this.Height - this.m_cancel.Height - 10;
			this.m_cancel.PushButton = true;
			this.m_cancel.Click += Cancel_Click;
			this.Add(this.m_cancel);



			// Each title takes the width of its row so its centred text sits over that row. This
			// is repeated after every Program assignment.
			m_title1.Width = m_oldMemory.Width;
			m_title2.Width = m_newMemory.Width;
		}

		void Apply_Click(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The MouseEventArgs reaches ApplyClicked subscribers typed only as EventArgs.
			this.OnApplyClicked(e);
		}

		void Cancel_Click(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnCancelClicked(e);
		}

		/// <summary>
		/// The arguments come new first, then old, which is the reverse of the field order.
		/// </summary>
		public void Show(Program newProgram, Program oldProgram)
		{
			this.m_newProgram = newProgram;
			this.m_oldProgram = oldProgram;

			// The rows are filled before the panel becomes visible.
			this.OnProgramChanged(new EventArgs());

			this.Visible = true;
		}

		public void Hide()
		{
			this.Visible = false;
		}

		public event EventHandler ProgramChanged;

		protected virtual void OnProgramChanged(EventArgs e)
		{
			// Until both programs are set, nothing is updated and ProgramChanged is not raised, so
			// the rows keep whatever they showed before.
			if (this.m_newProgram == null || this.m_oldProgram == null)
			{
				return;
			}

			this.m_oldMemory.Program = this.m_oldProgram;
			m_title1.Width = m_oldMemory.Width;
			
			this.m_newMemory.Program = this.m_newProgram;
			// After the program is assigned, the new row's name is replaced by "..." and its ID by
			// -1.
			this.m_newMemory.ProgramName = "...";
			this.m_newMemory.ProgramID = -1;
			m_title2.Width = m_newMemory.Width;


            // Raised only after both rows and titles have been updated.
            this.ProgramChanged?.Invoke(this, e);

		}

		public event EventHandler ApplyClicked;

		protected virtual void OnApplyClicked(EventArgs e)
		{
            this.ApplyClicked?.Invoke(this, e);

		}

		public event EventHandler CancelClicked;

		protected virtual void OnCancelClicked(EventArgs e)
		{
            this.CancelClicked?.Invoke(this, e);

		}

		public override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			m_vertLayout.Width = this.Width;
		}

		public Program OldProgram
		{
			get { return m_oldProgram; }
			set
			{
				m_oldProgram = value;

				this.OnProgramChanged(new EventArgs());
			}
		}

		public Program NewProgram
		{
			get { return m_newProgram; }
			set
			{
				m_newProgram = value;

				this.OnProgramChanged(new EventArgs());
			}
		}

		public uint ProgramID
		{
			// Comes from the old row, not the new one, whose ID is set to -1.
			get { return (uint)m_oldMemory.ProgramID; }
		}
		public string ProgramName
		{
			get { return m_oldMemory.ProgramName; }
		}
		public XmlData.CustomProgramTypes ProgramType
		{
			get { return m_oldMemory.ProgramType; }
		}

		public string WaveDetails {
			get {
				// Returns null until a new program has been assigned; after that it delegates to
				// the new row.
				if (m_newProgram == null) {
					return null;
				}
				return m_newMemory.WaveDetails;
			}
		}

		public string WaveType {
			get {
				if (m_newProgram == null) {
					return null;
				}
				return m_newMemory.WaveType;
			}
		}

		public string ESet
		{
			get
			{
				if (m_newProgram == null)
				{
                    return null;
				}
                return m_newMemory.ESet;
			}
		}
	}
}
