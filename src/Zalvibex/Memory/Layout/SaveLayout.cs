/*
 * Shows a screen for naming a program before saving it: a title, one memory row and an on-screen
 * keyboard are stacked in a vertical layout that fills the work screen. The caller calls Show with
 * a save slot, a program type and a program. Setting the Program property loads the program into
 * the memory row and the keyboard, and Show then resets the row's name, ID, type and title and
 * clears the keyboard. Each keyboard text change is copied into the row's name, and the read-only
 * properties return the row's values to the caller. OK with a non-empty name raises ApplyClicked,
 * and Cancel raises CancelClicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GLib.UI;
using GLib.UI.Keyboard;
using GLib.UI.Layout;


namespace Zalvibex.Memory.Layout
{
    public class SaveLayout : GCanvas
    {
        #region variables

        GVLayout m_vertLayout;

        GText m_title;
        MemoryRowLayout m_memoryRow;

        GKeyboard m_keyboard;

        /// <summary>
        /// This is the last value assigned through the Program property, and it may be null.
        /// </summary>
        Program m_program;
        Channel m_channel;

        #endregion

        #region events
        public event EventHandler ProgramChanged;
        /// <summary>
        /// With a null program only the keyboard text is cleared. The memory row keeps its previous
        /// program and ProgramChanged is not raised.
        /// </summary>
        protected virtual void OnProgramChanged(EventArgs e)
        {
            if (m_program == null)
            {
                m_keyboard.Text = "";
                return;
            }

            m_keyboard.Text = m_program.CustomProgramName;
            m_memoryRow.Program = m_program;
            // The width is read after the row has its new program, so the title spans the row as
            // it is now.
            m_title.Width = m_memoryRow.Width;

            // The event fires after the keyboard and the row are updated, so handlers see both
            // with the new program.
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

        /// <summary>
        /// Every child is created here before InitializeComponents runs, because that method
        /// configures the children and adds them to the layout.
        /// </summary>
        public SaveLayout(Channel channel)
        {
            m_vertLayout = new GVLayout();

            m_title = new GText();
            // The row starts with ID 0 and type OwnProgram. Show replaces both with the slot and
            // type it is given.
            m_memoryRow = new MemoryRowLayout(0, XmlData.CustomProgramTypes.OwnProgram, true);

            GKeyboardStyle kbStyle = new GKeyboardStyle();
            kbStyle.Font = Globals.FontTextTxt21;
            kbStyle.KeySize = new Size(44, 55);
            kbStyle.DisabledBackColor = Globals.ColorButtonDisabled;
            kbStyle.NormalBackColor = Globals.ColorButton;
            kbStyle.PressedBackColor = Globals.ColorSelection;
            kbStyle.TextColor = Globals.ColorText6;

            GButtonStyle bsb = new GButtonStyle();
            // Each special key gets three images: Normal, Selected (used as the clicked image) and
            // Disabled.
            bsb.NormalImage = Bitmaps.MemoryPicDb.GetImage("KeybBackspace", Bitmaps.PictureStates.Normal);
            bsb.ClickedImage = Bitmaps.MemoryPicDb.GetImage("KeybBackspace", Bitmaps.PictureStates.Selected);
            bsb.DisabledImage = Bitmaps.MemoryPicDb.GetImage("KeybBackspace", Bitmaps.PictureStates.Disabled);
            kbStyle.Backspace = bsb;

            GButtonStyle bss = new GButtonStyle();
            bss.NormalImage = Bitmaps.MemoryPicDb.GetImage("KeybShift", Bitmaps.PictureStates.Normal);
            bss.ClickedImage = Bitmaps.MemoryPicDb.GetImage("KeybShift", Bitmaps.PictureStates.Selected);
            bss.DisabledImage = Bitmaps.MemoryPicDb.GetImage("KeybShift", Bitmaps.PictureStates.Disabled);
            kbStyle.Shift = bss;

            GButtonStyle bstyle = new GButtonStyle();
            bstyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("KeybOk", Bitmaps.PictureStates.Normal);
            bstyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("KeybOk", Bitmaps.PictureStates.Selected);
            bstyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("KeybOk", Bitmaps.PictureStates.Disabled);
            kbStyle.Ok = bstyle;

            // bstyle is refilled for Cancel and Enter: the keyboard style keeps a copy of each
            // key's style when it is set, so OK, Cancel and Enter keep their own images.
            bstyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("KeybCancel", Bitmaps.PictureStates.Normal);
            bstyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("KeybCancel", Bitmaps.PictureStates.Selected);
            bstyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("KeybCancel", Bitmaps.PictureStates.Disabled);
            kbStyle.Cancel = bstyle;

            bstyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("KeybEnter", Bitmaps.PictureStates.Normal);
            bstyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("KeybEnter", Bitmaps.PictureStates.Selected);
            bstyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("KeybEnter", Bitmaps.PictureStates.Disabled);
            kbStyle.Enter = bstyle;

            m_keyboard = new GKeyboard(kbStyle);


            m_channel = channel;
            // This is the same position and size that SequenceLayout uses, so the two screens fill
            // the same area.
            this.Location = new System.Drawing.Point(Globals.Level2_Pos.X, Globals.Level2_Pos.Y);
            this.Size = Globals.WorkScreenSize;

            InitializeComponents();
        }

        private void InitializeComponents()
        {

            this.m_vertLayout.Location = new System.Drawing.Point(0, 0);
            this.m_vertLayout.Size = Globals.WorkScreenSize;
            this.Add(m_vertLayout);


            this.m_title.Text = XmlData.Get_String(21006);
            // This width is provisional. It is replaced by the memory row's width once the row is
            // in the layout.
            this.m_title.Width = m_vertLayout.Width;
            this.m_title.Height = 20;
            this.m_title.MarginTop = 5;
            this.m_title.MarginBottom = 5;
            this.m_title.Font = Globals.FontListTxt;
            this.m_title.ForeColor = Globals.ColorText1;
            this.m_title.TextAlignment = GContentAlignment.MiddleCenter;
            this.m_vertLayout.Add(m_title);

            this.m_memoryRow.DrawTopLine = true;
            this.m_vertLayout.Add(m_memoryRow);


            // The initial mapping casts the stored keyboard parameter straight to GKeyboardMap.
            // Show maps it by its own rule each time it opens.
            this.m_keyboard.GKeyMapping = (GKeyboardMap)XmlData.SoftwareParams.Par[0].Keyboard;
            this.m_keyboard.MarginTop = 65;
            this.m_keyboard.MarginBottom = 0;

            this.m_keyboard.TextChanged += new EventHandler(Keyboard_TextChanged);
            this.m_keyboard.OkClicked += new EventHandler(Keyboard_OkClicked);
            this.m_keyboard.CancelClicked += new EventHandler(Keyboard_CancelClicked);
            this.m_vertLayout.Add(m_keyboard);

            m_title.Width = m_memoryRow.Width;
        }

        #region events
        private void Keyboard_TextChanged(object sender, EventArgs e)
        {
            // This keeps the row's name, and so the ProgramName property, equal to the typed text.
            m_memoryRow.ProgramName = m_keyboard.Text;
        }

        private void Keyboard_OkClicked(object sender, EventArgs e)
        {
            // An empty name is refused with a sound and no event. ApplyClicked carries no name, so
            // handlers read ProgramName.
            if (m_keyboard.Text != "")
            {
                OnApplyClicked(e);
            }
            else
            {
                Sounds.Wav_1.Play();
            }
        }

        private void Keyboard_CancelClicked(object sender, EventArgs e)
        {
            OnCancelClicked(e);
        }

        #endregion

        #region methods
        /// <summary>
        /// Program is assigned first so that the row gets the program, and then the row's name, ID
        /// and type are overwritten for the new save. The unchecked cast from saveID to int and
        /// back in ProgramID returns the same uint.
        /// </summary>
        public void Show(uint saveID, XmlData.CustomProgramTypes programType, Program program)
        {
            // Setting the property puts the program's custom name into the keyboard. The keyboard
            // is cleared again further down, so Show opens with an empty name.
            this.Program = program;
            m_memoryRow.ProgramName = "";
            m_memoryRow.ProgramID = (int)saveID;
            m_memoryRow.ProgramType = programType;
            m_memoryRow.Focused = true;

            // A Sequential type gets its own title string, and every other type gets the default
            // title.
            if (programType == XmlData.CustomProgramTypes.Sequential)
            {
                m_title.Text = XmlData.Get_String(30025);
            }
            else
            {
                m_title.Text = XmlData.Get_String(21006);
            }

            // A stored value of 1 gives en_uk, and any other value, such as 0 or 2, gives de_de.
            m_keyboard.GKeyMapping = (XmlData.SoftwareParams.Par[0].Keyboard == 1 ? GKeyboardMap.en_uk : GKeyboardMap.de_de);
            m_keyboard.State = GKeyboardState.Normal;
            m_keyboard.Text = "";

            this.Visible = true;
        }

        public void Hide()
        {
            this.Visible = false;
        }
        #endregion

        #region property methods
        /// <summary>
        /// The setter raises ProgramChanged on every assignment, even if the same program is set
        /// again.
        /// </summary>
        public Program Program
        {
            get { return m_program; }
            set 
            { 
                m_program = value;
                OnProgramChanged(new EventArgs());
            }
        }

        public uint ProgramID
        {
            get { return (uint)m_memoryRow.ProgramID; }
        }

        public string ProgramName
        {
            get { return m_memoryRow.ProgramName; }
        }

        public XmlData.CustomProgramTypes ProgramType
        {
            get { return m_memoryRow.ProgramType; }
        }

        /// <summary>
        /// These values are read straight from the memory row, and this class keeps no copy of
        /// them.
        /// </summary>
        public string WaveDetails
        {
            get { return m_memoryRow.WaveDetails; }
        }

        public string WaveType
        {
            get { return m_memoryRow.WaveType; }
        }

        public string ESet
        {
            get { return m_memoryRow.ESet; }
        }
        #endregion
    }
}
