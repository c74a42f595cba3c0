/*
 * Shows a program made of sequences. A title, the main program row and five numbered sequence rows
 * are stacked in a vertical layout, and Apply and Cancel buttons sit along the bottom of the
 * canvas. Show puts the program into the main row, fills one row per sequence and marks the last
 * filled row as selected. It then empties the remaining rows, so all five rows still carry IDs 1
 * to 5. The buttons only raise ApplyClicked or CancelClicked, and the Program and NewSequence
 * properties just store values for the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GLib.UI;
using GLib.UI.Layout;


namespace Zalvibex.Memory.Layout
{
    public class SequenceLayout : GCanvas
    {
        #region variables

        Program m_program;
        Program m_newSequence;

        GVLayout m_vertLayout = new GVLayout();

        GText m_title = new GText();
        /// <summary>
        /// The main row has ID 0 and the Sequential type, and the sequence rows below it are
        /// numbered from 1.
        /// </summary>
        MemoryRowLayout m_mainMemoryRow = new MemoryRowLayout(0, XmlData.CustomProgramTypes.Sequential, false);
        /// <summary>
        /// The count is fixed at five. The constructor fills every slot, and Show uses index
        /// sequence number minus one.
        /// </summary>
        SequenceRowLayout[] m_seqMemoryRow = new SequenceRowLayout[5];

        GButton m_applyBtn = new GButton();
        GButton m_cancelBtn = new GButton();

        #endregion

        #region events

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

        public SequenceLayout()
        {
            //layout
            this.Location = new System.Drawing.Point(Globals.Level2_Pos.X, Globals.Level2_Pos.Y);
            // Size must be set before the buttons are placed, because their Y position is computed
            // from this.Height.
            this.Size = Globals.WorkScreenSize;
            this.m_vertLayout.Location = new System.Drawing.Point(0, 0);
            this.m_vertLayout.Size = Globals.WorkScreenSize;
            this.m_vertLayout.Visible = true;
            this.Add(m_vertLayout);

            //main program
            this.m_title.Location = new System.Drawing.Point(0, 0);
            this.m_title.Text = XmlData.Get_String(30026);
            this.m_title.Width = m_mainMemoryRow.Width;
            this.m_title.Height = 20;
            this.m_title.MarginTop = 10;
            this.m_title.MarginBottom = 10;
            this.m_title.Font = Globals.FontListTxt;
            this.m_title.ForeColor = Globals.ColorText1;
            this.m_title.TextAlignment = GContentAlignment.MiddleCenter;
            this.m_vertLayout.Add(m_title);

            this.m_mainMemoryRow.DrawBottomLine = true;
            this.m_mainMemoryRow.DiskSymbolVisible = true;
            this.m_vertLayout.Add(m_mainMemoryRow);

            //sequences
            for (int i = 0; i < 5; i++)
            {
                // Rows get IDs 1 to 5 here, and Show numbers them again the same way.
                m_seqMemoryRow[i] = new SequenceRowLayout(i + 1, XmlData.CustomProgramTypes.Sequential, false);
                m_seqMemoryRow[i].ProgramIDFormat = "D1";
                this.m_vertLayout.Add(m_seqMemoryRow[i]);
            }

            //buttons
            GButtonStyle bstyle = new GButtonStyle();

            bstyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("Apply", Bitmaps.PictureStates.Normal);
            bstyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("Apply", Bitmaps.PictureStates.Selected);
            bstyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("Apply", Bitmaps.PictureStates.Disabled);

            m_applyBtn = new GButton(bstyle);

            this.m_applyBtn.X = 10;
            // The button sits 10 pixels from the bottom. For example, a canvas 400 high with a
            // button 50 high gives Y = 340.
            this.m_applyBtn.Y = this.Height - this.m_applyBtn.Height - 10;
            this.m_applyBtn.PushButton = true;
            this.m_applyBtn.Click += new MouseEventHandler(m_applyBtn_Click);
            this.Add(m_applyBtn);

            bstyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("Cancel", Bitmaps.PictureStates.Normal);
            bstyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("Cancel", Bitmaps.PictureStates.Selected);
            bstyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("Cancel", Bitmaps.PictureStates.Disabled);

            m_cancelBtn = new GButton(bstyle);

            // The cancel button sits 10 pixels right of the apply button. For example, an apply
            // button 100 wide puts cancel at X = 120.
            this.m_cancelBtn.X = 10 + m_applyBtn.Width + 10;
            this.m_cancelBtn.Y = this.Height - this.m_cancelBtn.Height - 10;
            this.m_cancelBtn.PushButton = true;
            this.m_cancelBtn.Click += new MouseEventHandler(m_cancelBtn_Click);
            this.Add(m_cancelBtn);

            m_title.Width = m_mainMemoryRow.Width;
        }

        #region buttonhandlers
        void m_applyBtn_Click(object sender, MouseEventArgs e)
        {
            // The MouseEventArgs are passed on unchanged as the event's EventArgs.
            OnApplyClicked(e);
        }

        void m_cancelBtn_Click(object sender, MouseEventArgs e)
        {
            OnCancelClicked(e);
        }
        #endregion


        #region methods

        /// <summary>
        /// program.SequenceCount must be between 1 and 5. Rows are indexed up to SequenceCount - 1
        /// from an array of five, and index SequenceCount - 1 is always read.
        /// </summary>
        public void Show(Program program)
        {
            uint id = 1;

            m_program = program;
            m_mainMemoryRow.Program = program;
            // The title width is re-read after the main row receives the program, so the title
            // spans the row.
            m_title.Width = m_mainMemoryRow.Width;

            // For example, with SequenceCount 3, rows 0 to 2 show sequences 0 to 2 with IDs 1 to
            // 3, and the empty-row loop then gives rows 3 and 4 IDs 4 and 5.
            for (int i = 0; i < program.SequenceCount; i++)
            {
                m_seqMemoryRow[i].SetSequence(program, i);
                m_seqMemoryRow[i].ProgramID = (int)id++;
                m_seqMemoryRow[i].Selected = false;
            }
            // Only the last filled row ends up selected, because the loop above clears the
            // selection on every filled row.
            m_seqMemoryRow[program.SequenceCount - 1].Selected = true;

            if (program.SequenceCount < 5)
            {
                for (int i = program.SequenceCount; i < 5; i++)
                {
                    // An unused row gets no program but keeps a running ID and shows the disk
                    // symbol.
                    m_seqMemoryRow[i].Program = null;
                    m_seqMemoryRow[i].ProgramID = (int)id++;
                    m_seqMemoryRow[i].Selected = false;
                    m_seqMemoryRow[i].DiskSymbolVisible = true;
                }
            }

            this.Visible = true;
        }

        public void Hide()
        {
            this.Visible = false;
        }
        #endregion

        #region property methods
        /// <summary>
        /// Setting this property does not update the rows. Only Show loads a program into them.
        /// </summary>
        public Program Program
        {
            get { return m_program; }
            set { m_program = value; }
        }

        public Program NewSequence
        {
            get { return m_newSequence; }
            set { m_newSequence = value; }
        }
        #endregion
    }
}
