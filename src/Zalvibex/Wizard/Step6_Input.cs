using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GLib.UI;
using GLib.UI.Layout;
using GLib.UI.Keyboard;
using Zalvibex.Wizard;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;
using Zalvibex.Properties;
namespace Zalvibex.Wizard
{
    // Step 6 - Input
    public class Step6_Input : GCanvas, IWizardLayout
    {
        #region "Class variables"
        #region "Constants"
        /// <summary>
        /// Two hard returns allow at most three lines.
        /// </summary>
        private const int MAX_HARD_RETURNS = 2; // max 2 hard returns for textbox
        /// <summary>
        /// This limit applies to each line separately, not to the whole text.
        /// </summary>
        private const int MAX_CHARS = 40; // max 40 chars before a hard return
        #endregion
        // layout variables
        private FormWizard m_wizard;
        // visual elements
        private GText m_title;
        private GText m_subtitle;
        // textbox variables
        private TextBox m_box; // input textbox
        private string m_prevText; // previous keyboard text
        private int m_hardReturns; // amount of "\n" existing
        // keyboard variables
        private GKeyboard m_keyboard;
        private GText m_screenInfoTxt;
        private GKeyboardStyle m_keyBoardStyle;
        #endregion
        #region "Class constructor"
        public Step6_Input(FormWizard wizard)
        {
            GKeyboardStyle style = new GKeyboardStyle()
            {
                NormalBackColor = Globals.ColorMainTitleBackground,
                PressedBackColor = Globals.ColorSeperator,
                DisabledBackColor = Globals.ColorText3,
                Font = Globals.FontTextTxt21,
                KeySize = new Size(44, 55),
                TextColor = Globals.ColorText6
            };

            style.Backspace = new GButtonStyle()
            {
                NormalImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybBackspace), Bitmaps.PictureStates.Normal),
                ClickedImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybBackspace), Bitmaps.PictureStates.Selected),
                DisabledImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybBackspace), Bitmaps.PictureStates.Disabled)
            };
            style.Shift = new GButtonStyle()
            {
                NormalImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybShift), Bitmaps.PictureStates.Normal),
                ClickedImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybShift), Bitmaps.PictureStates.Selected),
                DisabledImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybShift), Bitmaps.PictureStates.Disabled),
            };
            style.Enter = new GButtonStyle()
            {
                NormalImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybEnter), Bitmaps.PictureStates.Normal),
                ClickedImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybEnter), Bitmaps.PictureStates.Selected),
                DisabledImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybEnter), Bitmaps.PictureStates.Disabled),
            };
            style.Cancel = new GButtonStyle()
            {
                NormalImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybCancel), Bitmaps.PictureStates.Normal),
                ClickedImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybCancel), Bitmaps.PictureStates.Selected),
                DisabledImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybCancel), Bitmaps.PictureStates.Disabled),
            };
            style.Ok = new GButtonStyle()
            {
                NormalImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybOk), Bitmaps.PictureStates.Normal),
                ClickedImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybOk), Bitmaps.PictureStates.Selected),
                DisabledImage = Bitmaps.MemoryPicDb.GetImage(nameof(Bitmaps.MemoryPics.KeybOk), Bitmaps.PictureStates.Disabled),
            };
            m_keyBoardStyle = style;

            m_wizard = wizard;
            Location = new Point(0, 0);
            Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);
            InitializeComponents();

        }
        #endregion
        #region "Controls initialization"
        // initialize visual elements and other controls
        public void InitializeComponents()
        {
            InitializeTitles();
            InitializeKeyboard();
            InitializeTextBox();
            m_screenInfoTxt = new GText("6/12");
            m_screenInfoTxt.AutoSize = false;
            m_screenInfoTxt.Width = 50;
            m_screenInfoTxt.Height = 30;
            // The page counter is centred horizontally. With a width of 50, x is Width / 2 - 25.
            m_screenInfoTxt.Location = new Point(Width / 2 - m_screenInfoTxt.Width / 2, 541);
            m_screenInfoTxt.TextAlignment = GContentAlignment.MiddleCenter;
            m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
            m_screenInfoTxt.ForeColor = Globals.ColorText7;
            Add(m_screenInfoTxt);
        }
        // initialize screen title and subtitle
        public void InitializeTitles()
        {
            m_title = new GText(XmlData.Get_String(IndexEnums.Text.Wizard_6_Input_Title_Index));
            m_title.AutoSize = false;
            m_title.Width = 350;
            m_title.Height = 30;
            // The title is centred on x = 400. With a width of 350, x is 225.
            m_title.Location = new Point(400 - m_title.Width / 2, 55);
            m_title.TextAlignment = GContentAlignment.MiddleCenter;
            m_title.Font = Globals.FontBigTextTxt;
            m_title.ForeColor = Globals.ColorText7;
            Add(m_title);

            m_subtitle = new GText(XmlData.Get_String(IndexEnums.Text.Wizard_6_Input_Subtitle_Index));
            m_subtitle.AutoSize = false;
            m_subtitle.MultiLine = true;
            m_subtitle.Width = 400;
            m_subtitle.Height = 80;
            // The subtitle sits 10 pixels below the title, at y = 55 + 30 + 10 = 95.
            m_subtitle.Location = new Point(400 - m_subtitle.Width / 2, m_title.Y + m_title.Height + 10);
            m_subtitle.TextAlignment = GContentAlignment.TopCenter;
            m_subtitle.Font = Globals.FontTextTxt;
            m_subtitle.ForeColor = Globals.ColorText7;
            Add(m_subtitle);
        }
        // initialize virtual keyboard
        public void InitializeKeyboard()
        {
       
            m_keyboard = new GKeyboard(m_keyBoardStyle);
            m_keyboard.GKeyMapping = (GKeyboardMap)XmlData.SoftwareParams.Par[0].Keyboard;
            m_keyboard.Click += new MouseEventHandler(this.m_keyboard_Click);
            // The keyboard fills the lower half of the screen, starting 10 pixels above the
            // vertical centre.
            m_keyboard.Location = new Point(Width / 2 - m_keyboard.Width / 2, Height / 2 - 10);
            m_keyboard.MarginTop = 10;
            m_keyboard.MarginBottom = 10;
            m_keyboard.PopupVisibleChanged += new EventHandler(this.m_keyboard_PopupVisibleChanged);
            m_keyboard.TextChanged += new EventHandler(this.Keyboard_TextChanged);
            m_keyboard.OkClicked += new EventHandler(this.Apply_Click); //pressing ok on keyboard
            m_keyboard.CancelClicked += new EventHandler(this.Cancel_Click); //pressing cancel on keyboard
            Add(m_keyboard);
        }
        // when keyboard state is changed (normal-shift-pressed), refresh template to repaint layout
        private void m_keyboard_PopupVisibleChanged(object sender, EventArgs e)
        {
            // Popup changes draw outside this canvas, so the whole template is repainted.
            m_wizard.GeneralTemplate.Refresh();
        }
        // upon clicking on keyboard, refresh template to repaint layout
        private void m_keyboard_Click(object sender, MouseEventArgs e)
        {
            m_wizard.GeneralTemplate.Refresh();
        }
        // initialize textbox
        public void InitializeTextBox()
        {
            m_prevText = "";
            m_box = new TextBox();
            m_box.Visible = false;
            m_box.Multiline = true;
            m_box.Width = 458;
            m_box.Height = 90;
            // The bottom of the box is 40 pixels above the top of the keyboard, at Height / 2 - 50
            // compared with Height / 2 - 10.
            m_box.Location = new Point(Width / 2 - m_box.Width / 2, Height / 2 - 50 - m_box.Height);
            m_box.BorderStyle = BorderStyle.FixedSingle;
            m_box.Font = Globals.FontTextTxt;
            m_box.ForeColor = Globals.ColorText7;
            m_box.BackColor = Color.White;
            // The box is added to the wizard form rather than this canvas, and BringToFront keeps
            // it above the drawn layout.
            m_wizard.Controls.Add(m_box);
            m_box.BringToFront();
        }
        #endregion
        #region "Textbox functions"
        // Only gets called when keyboard text is changed
        private void Keyboard_TextChanged(object sender, EventArgs e)
        {

            // The keyboard text is overwritten with the box text after every change, so comparing
            // it with m_prevText shows what the last keystroke did.
            string keyboardText = m_keyboard.Text;
            String newChar;
            if (m_prevText != "")
            {
                try
                {
                    // Only the last character is taken as the new key. Substring throws on empty
                    // text, so the catch treats that case as no new character.
                    newChar = m_keyboard.Text.Substring(m_keyboard.Text.Length - 1);
                }
                catch
                {
                    newChar = "";
                }
            }
            else
            {
                // When the previous text was empty, the whole keyboard text is the new input,
                // normally a single character.
                newChar = m_keyboard.Text;
            }
       
            // A shorter text means backspace. Both texts empty is also handled as backspace, and
            // it does nothing while the box is empty.
            if (keyboardText.Length < m_prevText.Length || (m_prevText.Length == 0 && keyboardText.Length == 0))
            {
                if (m_box.Text != "")    // if box has text (previous text maintained for case of reset)
                {
                    UpdateTextBox(true, false, "");     // backspace
                }
            }
            else if (newChar.Equals("\n"))    // if an ENTERKEY is pressed
            {
                UpdateTextBox(false, true, "");     // hard return
            }
            else
            {
                UpdateTextBox(false, false, newChar );     // standard add/replace
            }

            // This keeps the keyboard text the same as the box, so rejected or redirected keys
            // never stay in the keyboard buffer.
            m_keyboard.Text = m_box.Text;   // update keyboard text after textbox is updated
            // m_prevText must equal the synced text so that the next change is measured against
            // one keystroke.
            m_prevText = m_keyboard.Text;   // save current text
            m_wizard.GeneralTemplate.Refresh();
        }
        // Updates textbox text; has info on cursor position, if textbox has selected text, and boolean with character added
        public void UpdateTextBox(bool backspace, bool hardReturn, string newChar)
        {
            if (hardReturn)     // if newChar is NEWLINE, mark it as a hard return
            {
                // On Windows Environment.NewLine is "\r\n", so each hard return takes two
                // characters in the box text. The cursor moves of 2 below rely on that.
                newChar = System.Environment.NewLine;
            }
            // All edits are made at the textbox caret or selection, not at the end of the keyboard
            // text.
            int cursorIndex = m_box.SelectionStart;
            int selectedLength = m_box.SelectionLength;

            if (selectedLength == 0)     // no selected text
            {
                // cursor is not at the end of textbox
                if (cursorIndex != m_box.Text.Length)
                {

                    if (backspace && cursorIndex != 0)     // press backspace and cursor is not at start of line
                    {
                        // Index cursorIndex - 1 is the '\n' of a "\r\n" pair. Backspace never
                        // deletes a hard return here; it only moves the caret.
                        if(!m_box.Text.Substring(cursorIndex - 1, 1).Equals("\n"))   // if character behind is not a hard return, remove char behind cursor
                        {
                            m_box.Text = m_box.Text.Remove(cursorIndex - 1, 1);
                            m_box.SelectionStart = cursorIndex - 1; // move cursor 1 pos left
                        }
                        else // else keep the hard return and position cursor at the end of the previous line
                        {
                            // This moves the caret to before the line break ("\r\n" on Windows),
                            // at the end of the previous line.
                            m_box.SelectionStart = cursorIndex - System.Environment.NewLine.Length;
                        }
                    }
                    // making sure that max char is not reached
                    else if (!MaxReached(cursorIndex, newChar))      // cursor not at start, not pressing backspace
                    {
                        if (!backspace)       // as long as we are not pressing backspace, keep cursor pos in place
                        {
                            m_box.Text = m_box.Text.Insert(cursorIndex, newChar);
                            if (hardReturn)
                            {
                                // The caret moves past the whole line break ("\r\n" on Windows).
                                m_box.SelectionStart = cursorIndex + newChar.Length;     // move textbox cursor past the return
                            }
                            else
                            {
                                m_box.SelectionStart = cursorIndex + 1;     // move textbox cursor 1 pos right
                            }
                        }
                    }
                    else if(hardReturn)     // rerouting text after attempt (when max reached is true) to allow adding hard return in a better position
                    {
                        // This runs only when a third hard return is refused. Instead of inserting
                        // it, the caret jumps to the start of the next line.
                        int firstReturnIndex = m_box.Text.IndexOf('\n');
                        // LastIndexOfReturn needs at least one '\n' in the text. That holds
                        // whenever m_hardReturns is 1 or 2.
                        int lastReturnIndex = LastIndexOfReturn(m_box.Text);

                        if (m_hardReturns == 1 )  // only one hard return
                        {
                            // cursor goes one line down (after return)
                            m_box.SelectionStart = firstReturnIndex + 1;
                        }
                        else if (m_hardReturns == 2)     // if two pressed, must check position of cursor 
                        {
                            if(cursorIndex < firstReturnIndex)      // cursor is before the first line
                            {
                                m_box.SelectionStart = firstReturnIndex + 1 ;
                            }
                            else // cursor is between first and second hard return, place it after the second line
                            {
                                m_box.SelectionStart = lastReturnIndex + 1 ;
                            }
                        }
                    }

                }
                // cursor is at the end
                else
                {
                    if (backspace)     // if backspace pressed remove last char
                    {
                        // The last character of the box is checked. A trailing hard return is
                        // kept, and the caret is set just before its line break.
                        if(!m_box.Text.Substring(m_box.Text.Length - 1, 1).Equals("\n"))    // if last char is not a hard return, remove
                        {
                            m_box.Text = m_box.Text.Remove(m_box.Text.Length - 1, 1);
                            m_box.SelectionStart = m_box.Text.Length;   // move cursor to the last position
                        }
                        else // else keep the hard return and position cursor at the end of the previous line
                        {
                            m_box.SelectionStart = cursorIndex - System.Environment.NewLine.Length;
                        }
                    }
                    // making sure that max char is not reached
                    else if (!MaxReached(cursorIndex, newChar))    // not pressing backspace, add the last character normally
                    {
                        // Appending at the end keeps the caret at the end, and the length limits
                        // are checked by MaxReached first.
                        m_box.Text += newChar;
                        m_box.SelectionStart = m_box.Text.Length;   // move cursor to the last position
                    }
                }

            }
            else    // there is selected text
            {
                String selectedText = m_box.SelectedText;
                // Selections that contain a hard return are never removed or replaced, so the line
                // structure and the hard-return count stay intact.
                bool containsReturn = selectedText.Contains(System.Environment.NewLine);

                if(backspace)   // if backspace, remove selected text
                {
                    if (!containsReturn)    // if selected text doesn't have any returns, remove normally
                    {
                        m_box.Text = m_box.Text.Remove(cursorIndex, selectedLength);
                        m_box.SelectionStart = cursorIndex;     // move cursor to position where text was deleted
                    }
                }
                else
                {
                // if a nonbackspace buton is pressed we are adding something to the textbox
                // whichever char has been pressed we will delete the selected text from the texbox and add the char to the box text

                    if ((!containsReturn)) // if the selected text has returns we do not want it to be deleted
                    {
                        if (hardReturn)
                        {
                            // For a hard return the limit check runs before the selection is
                            // replaced. It also counts the new return.
                            if (!MaxReached(cursorIndex, newChar)) // if it's a hard return, check if max is reached
                            {
                                m_box.Text = m_box.Text.Remove(cursorIndex, selectedLength);
                                m_box.Text = m_box.Text.Insert(cursorIndex, newChar);
                                // The caret moves past the whole new line, "\r\n" or "\n".
                                m_box.SelectionStart = cursorIndex + newChar.Length;     // move cursor past the return
                            }
                        }
                        else    // if is not a hard return, just add it
                        {
                            // A plain character replaces the selection without a length check. The
                            // removed selection makes room for it.
                            m_box.Text = m_box.Text.Remove(cursorIndex, selectedLength);
                            m_box.Text = m_box.Text.Insert(cursorIndex, newChar);
                            m_box.SelectionStart = cursorIndex + 1;         // move cursor by one pos
                        }
                    }
                 }

            }

        }
        // Counts amount of newlines in textbox text
        public int CountNewLines(string text)
        {
            int count = 0;
            // Only '\n' is counted, so each "\r\n" pair counts once. For example, "ab\r\ncd\r\ne"
            // gives 2.
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i].Equals('\n'))
                {
                    count++;
                }
            }
            return count;
        }
        // Returns true if text can't be deleted and more hard returns would overflow the max, also updates the hard return count
        public bool MaxReached(int cursorIndex, string str)
        {
            if (str.Equals(System.Environment.NewLine))     // if hard return
            {
                if (m_hardReturns.Equals(MAX_HARD_RETURNS))     // already with 2 hard returns
                {
                    LastIndexOfReturn(m_box.Text);

                    return true;     // not allowed because already with 2 hard returns
                }
                else
                {
                    m_hardReturns++;       // 1 hard return so increment and add it
                }
            }
            else    // not hard return, let's check the max
            {
                // With no hard returns the whole text is one line, so the text length is the line
                // length.
                if (m_hardReturns == 0)     // first line
                {
                    // The check uses >=, so a 40-character line refuses the 41st character.
                    if (m_box.Text.Length >= MAX_CHARS)     // check if max is reached before adding
                    {
                        return true;    // can't add more
                    }
                }
                else// second line
                {
                    // m_hardReturns is nonzero here, so the text has a '\n' and LastIndexOfReturn
                    // does not throw.
                    int lastIndex = LastIndexOfReturn(m_box.Text);          // get the last return index

                    // A caret after the last '\n' means the edit is on the last line.
                    if (cursorIndex > lastIndex)      
                    {
                        // This is the length of the last line. For "abc\r\nde", lastIndex is 4, so
                        // 7 - 5 = 2.
                        int charCount = m_box.Text.Length - (lastIndex + 1);     // char count from text after to last hard return till the end ( - 1)
                        if (charCount >= MAX_CHARS)      // check max
                        {
                            return true;     // can't add more
                        }
                    }
                    else // we are changing the first line (before the first "\n")
                    {
                        int firstIndex = m_box.Text.IndexOf('\n');      // get index of first return
                        int selectionStart = cursorIndex;     // start of selection
                        // A caret between the two '\n' characters means the middle line is being
                        // edited, which is possible only when there are two hard returns.
                        if (firstIndex < selectionStart && selectionStart < lastIndex)      // is between the first and second line
                        {
                            // The middle line length includes its trailing '\r'. For
                            // "ab\r\ncd\r\ne", 6 - 4 = 2.
                            if (lastIndex - (firstIndex + 1) > MAX_CHARS)   // check max
                            {
                                return true;    // can't add more
                            }
                        }
                        else if (firstIndex > MAX_CHARS)      // else check for the first line (before the first "\n")
                        {
                            return true;    // can't add more
                        }
                    }
                }
            }

            return false;
        }

        // Resets class vars back to zero
        public void ResetTexts()
        {
            // The box, keyboard, previous text and hard-return count must be cleared together.
            // Otherwise the diff in Keyboard_TextChanged and the line limits go out of step.
            m_box.Text = "";
            m_keyboard.Text = "";
            m_prevText = "";
            m_hardReturns = 0;
            // The keyboard returns to the alpha layout so that every entry starts in the same
            // state.
            m_keyboard.State = GKeyboardState.Alpha;
        }
        // Returns index of last "\n" in given string
        public int LastIndexOfReturn(string text)
        {
            // Every '\n' position is collected, and the last one is returned. Last() throws
            // InvalidOperationException when the text has no '\n', so callers must make sure one
            // exists.
            List<int> returns = new List<int>();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i].Equals('\n'))
                {
                    returns.Add(i);
                }
            }

            return returns.Last();
        }
        #endregion
        #region "Screen's functions"
        #region "Buttons handling"
        // trigger when apply button is clicked
        private void Apply_Click(object sender, EventArgs e)
        {
            OnApplyClicked(e);
        }
        // trigger when cancel button is clicked
        private void Cancel_Click(object sender, EventArgs e)
        {
            // Texts are cleared before the event is raised, so handlers of CancelClicked already
            // see an empty input.
            ResetTexts();
            OnCancelClicked(e);
        }
        #endregion
        // sets input from wizard 
        public void SetInput(string text)
        {
            // All three text copies are set to the same value, so the next keystroke is diffed
            // correctly.
            m_keyboard.Text = text;
            m_box.Text = text;
            m_prevText = text; ;
            // The hard-return count is rebuilt from the given text, so the line limits apply to
            // preset input too.
            m_hardReturns = CountNewLines(text);
            // The caret starts at the end, so typing appends to the preset text.
            m_box.SelectionStart = m_box.Text.Length;   // move cursor to the last position
        }
        // returns input textbox text and resets vars
        public string GetInput()
        {
            string input = m_box.Text;
            // Reading the input also clears it, so the next visit to this screen starts empty. A
            // second call returns an empty string.
            ResetTexts();
            return input;
        }
        // update keyboard type if changed
        public void UpdateKeyboard()
        {
            // The key mapping is read again from the software parameters, so a keyboard type
            // change made elsewhere takes effect here.
            m_keyboard.GKeyMapping = (GKeyboardMap)XmlData.SoftwareParams.Par[0].Keyboard;
        }
        // make textbox visible
        public void ShowTextBox()
        {
            // The textbox is a real WinForms control on the wizard form, not drawn by the canvas,
            // so it must be shown and hidden with the screen.
            m_box.Visible = true;
        }
        // make textbox invisible
        public void HideTextBox()
        {
            m_box.Visible = false;
        }
        #endregion

        #region "Events"
        public event EventHandler ApplyClicked;
        protected virtual void OnApplyClicked(EventArgs e)
        {
            EventHandler eh = ApplyClicked;
            if (eh != null)
                eh(this, e);
        }

        public event EventHandler CancelClicked;
        protected virtual void OnCancelClicked(EventArgs e)
        {
            EventHandler eh = CancelClicked;
            if (eh != null)
                eh(this, e);
        }
        #endregion
        #region "Client communication"
        // update all texts from layout
        public void UpdateAllTexts()
        {
            m_title.Text = XmlData.Get_String(IndexEnums.Text.Wizard_6_Input_Title_Index);
            m_subtitle.Text = XmlData.Get_String(IndexEnums.Text.Wizard_6_Input_Subtitle_Index);
        }
        #endregion

    }
}
