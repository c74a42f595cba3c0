/*
 * Shows a delete confirmation screen for one memory program: a right-aligned title, a single
 * memory row and Apply/Cancel image buttons in the lower-left corner. Button clicks are passed on
 * to listeners as ApplyClicked and CancelClicked. Assigning Program pushes the program into the
 * row, re-matches the title width to the row and raises ProgramChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GLib.UI;
using GLib.UI.Layout;

namespace Zalvibex.Memory.Layout
{
    public class DeleteLayout : GCanvas
    {
        #region Attributes

        private GLayout m_vertLayout = new GVLayout();
        private GButton m_apply;
        private GButton m_cancel;
        private GText m_title = new GText();
        /// <summary>
        /// The row is created once and kept; assigning Program replaces what it shows rather than
        /// building a new row.
        /// </summary>
        private MemoryRowLayout m_memoryRow = new MemoryRowLayout(0, XmlData.CustomProgramTypes.OwnProgram, false);
        private Program m_program;

        #endregion

        #region Constructors

        public DeleteLayout()
        {
            // Position and size are set before InitializeComponents because the button Y positions
            // are computed from Height.
            Location = new Point(Globals.Level2_Pos.X, Globals.Level2_Pos.Y);
            Size = Globals.WorkScreenSize;
            InitializeComponents();
        }

        #endregion

        private void InitializeComponents()
        {
            Add(m_vertLayout);
            m_title.Text = XmlData.Get_String(21015);
            m_title.Height = 20;
            m_title.MarginTop = 10;
            m_title.MarginBottom = 10;
            m_title.Font = Globals.FontListTxt;
            m_title.ForeColor = Globals.ColorText1;
            m_title.TextAlignment = GContentAlignment.TopRight;
            m_vertLayout.Add(m_title);

            m_memoryRow.DrawTopLine = true;
            m_vertLayout.Add(m_memoryRow);

            //applebutton
            GButtonStyle applyStyle = new GButtonStyle();
            applyStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("Apply", Bitmaps.PictureStates.Normal);
            applyStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("Apply", Bitmaps.PictureStates.Selected);
            applyStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("Apply", Bitmaps.PictureStates.Disabled);
            m_apply = new GButton(applyStyle);
            m_apply.X = 10;
            // Anchors the button 10 px above the bottom edge, e.g. Height 400 and button height 40
            // give Y = 350.
            m_apply.Y = Height - m_apply.Height - 10;
            m_apply.PushButton = true;
            m_apply.Click += new MouseEventHandler(Apply_Click);
            Add(m_apply);

            //cancelbutton
            GButtonStyle cancelStyle = new GButtonStyle();
            cancelStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("Cancel", Bitmaps.PictureStates.Normal);
            cancelStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("Cancel", Bitmaps.PictureStates.Selected);
            cancelStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("Cancel", Bitmaps.PictureStates.Disabled);
            m_cancel = new GButton(cancelStyle);
            // Places Cancel right of Apply with a 10 px gap, matching the 10 px left margin.
            m_cancel.X = 10 + m_apply.Width + 10;
            m_cancel.Y = Height - m_cancel.Height - 10;
            m_cancel.PushButton = true;
            m_cancel.Click += new MouseEventHandler(Cancel_Click);
            Add(m_cancel);

            // Matching the title width to the row lets the right-aligned title end at the row's
            // right edge.
            m_title.Width = m_memoryRow.Width;
        }

        #region Events

        private void Apply_Click(object sender, MouseEventArgs e)
        {
            OnApplyClicked(e);
        }

        private void Cancel_Click(object sender, MouseEventArgs e)
        {
            OnCancelClicked(e);
        }

        public void Show()
        {
            Visible = true;
        }

        public void Hide()
        {
            Visible = false;
        }

        #endregion

        #region Events

        public event EventHandler ProgramChanged;
        protected virtual void OnProgramChanged(EventArgs e)
        {
            // A null program updates nothing and raises no event, so the row keeps showing the
            // previous program.
            if (m_program == null)
                return;
            m_memoryRow.Program = Program;
            // The row width can change with its content, so the title width is re-matched after
            // each assignment.
            m_title.Width = m_memoryRow.Width;
            if (ProgramChanged != null)
                ProgramChanged(this, e);
        }

        public event EventHandler ApplyClicked;
        protected virtual void OnApplyClicked(EventArgs e)
        {
            if (ApplyClicked != null)
                ApplyClicked(this, e);
        }

        public event EventHandler CancelClicked;
        protected virtual void OnCancelClicked(EventArgs e)
        {
            if (CancelClicked != null)
                CancelClicked(this, e);
        }
        #endregion
        #region Getter & Setter
        public Program Program
        {
            get { return m_program; }
            // Every assignment raises the change, even when the same program is assigned again.
            set { m_program = value; OnProgramChanged(new EventArgs()); }
        }
        #endregion
        #region Event Overrides
        public override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Only the vertical layout follows the canvas width; the buttons keep the positions
            // computed at construction.
            m_vertLayout.Width = Width;
        }
        #endregion

    }



}
