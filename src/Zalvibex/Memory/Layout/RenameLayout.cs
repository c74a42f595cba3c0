/*
 * Screen for renaming a program in memory: a title, a memory row that previews the program and its
 * name, and an on-screen keyboard stacked in a vertical layout. Setting Program loads the current
 * custom name into the keyboard and the program into the row. Every keystroke then copies the
 * keyboard text into the row, so the row holds the edited name that ProgramName returns. The
 * keyboard's Ok and Cancel buttons are passed on as ApplyClicked and CancelClicked, and Ok is
 * passed on only when the text is not empty. The owner calls Show and Hide and reads ProgramName
 * after ApplyClicked.
 */
using System;
using GLib.UI.Layout;
using GLib.UI;
using GLib.UI.Keyboard;
using System.Drawing;

namespace Zalvibex.Memory.Layout
{
    /// <summary>
    /// Rename programu na obrazovce PAMET
    /// </summary>
    public class RenameLayout : GCanvas
    {
        #region Promenne tridy

        /// <summary>
        /// Parent of the title, row and keyboard, which it stacks top to bottom in the order they
        /// are added.
        /// </summary>
        GVLayout m_vertLayout = new GVLayout();
        GText m_title = new GText();
        MemoryRowLayout m_memoryRow;
        GKeyboard m_keyboard;
        /// <summary>
        /// Program being renamed; null until the Program property is set and also after it is set
        /// to null.
        /// </summary>
        Program m_program;

        #endregion
        #region Konstruktor tridy
        /// <summary>
        /// Konstruktor tridy
        /// </summary>
        public RenameLayout()
        {
            // The row is built before the keyboard because InitializeComponents adds it to the
            // layout and reads its width.
            m_memoryRow = new MemoryRowLayout(0, XmlData.CustomProgramTypes.OwnProgram, true);
            GKeyboardStyle KeybStyle = new GKeyboardStyle();
            KeybStyle.Font = Globals.FontTextTxt21;
            KeybStyle.KeySize = new Size(44, 54);

            KeybStyle.DisabledBackColor = Globals.ColorButtonDisabled;
            KeybStyle.NormalBackColor = Globals.ColorButton;
            KeybStyle.PressedBackColor = Globals.ColorSelection;
            KeybStyle.TextColor = Globals.ColorText6;

            GButtonStyle btnStyle = new GButtonStyle();    //Lokalni pro unifikaci
            btnStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("KeybBackspace", Bitmaps.PictureStates.Normal);
            btnStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("KeybBackspace", Bitmaps.PictureStates.Selected);
            btnStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("KeybBackspace", Bitmaps.PictureStates.Disabled);
            KeybStyle.Backspace = btnStyle;

            btnStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("KeybShift", Bitmaps.PictureStates.Normal);
            btnStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("KeybShift", Bitmaps.PictureStates.Selected);
            btnStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("KeybShift", Bitmaps.PictureStates.Disabled);
            KeybStyle.Shift = btnStyle;

            btnStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("KeybOk", Bitmaps.PictureStates.Normal);
            btnStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("KeybOk", Bitmaps.PictureStates.Selected);
            btnStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("KeybOk", Bitmaps.PictureStates.Disabled);
            KeybStyle.Ok = btnStyle;

            btnStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("KeybCancel", Bitmaps.PictureStates.Normal);
            btnStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("KeybCancel", Bitmaps.PictureStates.Selected);
            btnStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("KeybCancel", Bitmaps.PictureStates.Disabled);
            KeybStyle.Cancel = btnStyle;

            btnStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("KeybEnter", Bitmaps.PictureStates.Normal);
            btnStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("KeybEnter", Bitmaps.PictureStates.Selected);
            btnStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("KeybEnter", Bitmaps.PictureStates.Disabled);
            KeybStyle.Enter = btnStyle;


            // The keyboard takes its style at construction, so every style property has to be
            // filled in before this call.
            m_keyboard = new GKeyboard(KeybStyle);
            

            this.Location = new System.Drawing.Point(Globals.Level2_Pos.X, Globals.Level2_Pos.Y);
            this.Size = Globals.WorkScreenSize;
            // Needs this.Width, so it runs after the size is set.
            this.InitializeComponents();
            

        }
        #endregion
        #region Initialize components
        /// <summary>
        /// Initializes all components in layout.
        /// </summary>
        private void InitializeComponents()
        {
            // The layout spans the full canvas width so that centred children line up with the
            // screen.
            m_vertLayout.Location = new Point(0, 0);
            m_vertLayout.Width = this.Width;
            this.Add(m_vertLayout);

            // Rename
            m_title.Text = XmlData.Get_String(21006); //"Změna názvu programu:";
            m_title.Height = 20;
            m_title.MarginTop = 5;
            m_title.MarginBottom = 5;
            m_title.Font = Globals.FontListTxt;
            m_title.ForeColor = Globals.ColorText1;
            m_title.TextAlignment = GContentAlignment.MiddleCenter;
            m_vertLayout.Add(m_title);

            m_memoryRow.DrawTopLine = true;
            m_vertLayout.Add(m_memoryRow);

            // Initial mapping comes straight from the stored keyboard setting by a cast; Show sets
            // the mapping again on every display.
            m_keyboard.GKeyMapping = (GKeyboardMap)XmlData.SoftwareParams.Par[0].Keyboard;

            m_keyboard.MarginTop = 65;
            m_keyboard.MarginBottom = 0;
            // TextChanged keeps the row preview live, while Ok and Cancel are routed through
            // handlers that can filter them before the public events are raised.
            m_keyboard.TextChanged += new EventHandler(Keyboard_TextChanged);
            m_keyboard.OkClicked += new EventHandler(Apply_Click);
            m_keyboard.CancelClicked += new EventHandler(Cancel_Click);
            m_vertLayout.Add(m_keyboard);

            // The title is made as wide as the row so that its centred text sits over the row;
            // OnProgramChanged repeats this after a new program is loaded.
            m_title.Width = m_memoryRow.Width;


        }
        /// <summary>
        /// Copies each edit into the row, which makes the row the source of ProgramName.
        /// </summary>
        private void Keyboard_TextChanged(object sender, EventArgs e)
        {
            m_memoryRow.ProgramName = m_keyboard.Text;
        }
        private void Apply_Click(object sender, EventArgs e)
        {
            // An empty name is refused: pressing Ok with no text raises nothing, and the screen
            // stays as it is.
            if (m_keyboard.Text != "")
            {
                OnApplyClicked(e);
            }
        }
        private void Cancel_Click(object sender, EventArgs e)
        {
            OnCancelClicked(e);
        }

        #endregion
        #region Metody tridy
        /// <summary>
        /// Zobrazi stranku na displej
        /// </summary>
        public void Show()
        {
            // Resets focus, mapping and shift state on each showing, so text typed earlier with
            // shift on does not carry over into the next rename.
            m_memoryRow.Focused = true;
            // A stored value of 1 selects the Czech mapping; any other value selects English.
            m_keyboard.GKeyMapping = (XmlData.SoftwareParams.Par[0].Keyboard == 1 ? GKeyboardMap.Czech : GKeyboardMap.English);
            m_keyboard.State = GKeyboardState.Lower;
            Visible = true;
        }
        /// <summary>
        /// Skryje stranku z displeje.
        /// </summary>
        public void Hide()
        {
            Visible = false;
        }

        #region Eventy
        /// <summary>
        /// Volany, pokud se zmeni program.
        /// </summary>
        public event EventHandler ProgramChanged;
        /// <summary>
        /// With a null program only the keyboard text is cleared; the row keeps its previous
        /// program and ProgramChanged is not raised.
        /// </summary>
        protected virtual void OnProgramChanged(EventArgs e)
        {
            if (m_program == null)
            {
                m_keyboard.Text = "";
                return;
            }

            // The current custom name becomes the starting text, so the user edits the existing
            // name instead of typing it from scratch.
            m_keyboard.Text = m_program.CustomProgramName;
            m_memoryRow.Program = m_program;

            // The row's width can change with the loaded program, so the title width is matched
            // again.
            m_title.Width = m_memoryRow.Width;

            if (ProgramChanged != null)
                ProgramChanged(this, e);
        }

        /// <summary>
        /// Vyuzmeo, pokud uzivatel klikne na Aplikovat
        /// </summary>
        public event EventHandler ApplyClicked;
        protected virtual void OnApplyClicked(EventArgs e)
        {
            if (ApplyClicked != null)
                ApplyClicked(this, e);
        }

        /// <summary>
        /// Vyuzito, pokud uzivatel klikne na Zpet.
        /// </summary>
        public event EventHandler CancelClicked;
        protected virtual void OnCancelClicked(EventArgs e)
        {
            if (CancelClicked != null)
                CancelClicked(this, e);
        }
        #endregion
        #endregion

        #region Vlastnosti tridy

        /// <summary>
        /// Get or set current program.
        /// </summary>
        public Program Program
        {
            get { return m_program; }
            // Every assignment reloads the screen and raises ProgramChanged, even when the same
            // program is set again.
            set { m_program = value; OnProgramChanged(new EventArgs()); }
        }

        /// <summary>
        /// Vraci zadane jmeno. 
        /// </summary>
        public string ProgramName
        {
            // Holds the name typed so far, which may still differ from the program's stored name
            // until the owner applies it.
            get { return m_memoryRow.ProgramName; }
        }
        #endregion

    }
}
