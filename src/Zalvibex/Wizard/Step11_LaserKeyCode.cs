/*
 * Shows the stored four-digit laser key code on a wizard page and lets the operator replace it
 * using an on-screen keypad of digits 0–9 plus a backspace key. The constructor builds every
 * control in a fixed order and then calls CheckDefault, which moves straight to the confirmed
 * state when the stored code is not "1234". Clicking the change button hides the displayed code
 * and shows the entry box and keypad. Next stays disabled until confirm accepts exactly four
 * digits and writes them, spaced, into the display label. Next saves that label with its spaces
 * removed into the first software parameter set before raising NextClicked, while Skip raises the
 * same event without saving.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GLib.UI;
using GLib.UI.Layout;
using System.Linq;
using GLib.UI.Keyboard;

namespace Zalvibex.Wizard
{
    /// <summary>
    /// Talks to the owning wizard only through the PrevClicked and NextClicked events. It uses the
    /// wizard's GeneralTemplate to repaint after each change and to measure text.
    /// </summary>
    public class Step11_LaserKeyCode : GCanvas, IWizardLayout
    {
        private FormWizard m_wizard;
        private GText m_title;
        private GText m_codeInfo;
        private GText m_codeValue;
        /// <summary>
        /// Created at field initialisation and holds the ten digit keys plus backspace. It stays
        /// hidden until the change button is clicked.
        /// </summary>
        private readonly GHLayout m_horLayout = new GHLayout();
        private GHLayout m_horCodeLayout;
        private GText m_changeCode;
        private GText m_confirmCode;
        /// <summary>
        /// The position of a key in this list equals its digit, and Key_Click relies on that to
        /// know which digit to append.
        /// </summary>
        private List<GText> m_keyboard;
        private GKey m_backspace;
        private GText m_enterNewCode;
        /// <summary>
        /// This is the only buffer for typed digits: Key_Click appends to it, Backspace_Click trims
        /// it, and confirm reads it and then clears it.
        /// </summary>
        private GTextBox m_newCode;
        private GButton m_skipBtn;
        private GText m_skipTitle;
        private GText m_skipSubTitle;
        private GButton m_nextBtn;
        private GText m_screenInfoTxt;
        private GButton m_prevBtn;

        /// <summary>
        /// The wizard's GeneralTemplate and its Image must already exist here, because GetTextWidth
        /// and the refresh inside CheckDefault both use them during construction.
        /// </summary>
        public Step11_LaserKeyCode(FormWizard wizard)
        {
            m_wizard = wizard;
            this.Location = new Point(0, 0);
            this.Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);
            InitializeComponents();
        }

        /// <summary>
        /// The order matters: the keypad row must exist before the code labels, which are placed
        /// from m_horLayout.Y. The skip button must exist before the code buttons, whose row is
        /// placed from m_skipBtn.Y. CheckDefault runs last because it touches the entry box, the
        /// labels and m_nextBtn.
        /// </summary>
        public void InitializeComponents()
        {
            InitializeTitle();
            InitializeKeyboard();
            InitializeNewCode();
            InitializeFactoryCodeLayout();
            InitializeSkipButton();
            InitializeCodeButtons();
            InitializeNavigations();
            CheckDefault();
        }

        public void InitializeTitle()
        {
            m_title = new GText(XmlData.Get_String(31045));
            m_title.AutoSize = false;
            m_title.Width = 350;
            m_title.Height = 30;
            m_title.Location = new Point(this.Width / 2 - m_title.Width / 2, 55);
            m_title.TextAlignment = GContentAlignment.MiddleCenter;
            m_title.Font = Globals.FontBigTextTxt;
            m_title.ForeColor = Globals.ColorText7;
            this.Add(m_title);
        }

        public void InitializeKeyboard()
        {
            m_keyboard = new List<GText>();
            m_horLayout.Enable = true;
            m_horLayout.Visible = false;

            //Create number keys for keyboard
            for (int i = 0; i < 10; i++)
            {
                // Each key is a clickable text of fixed size 44 by 55 with a 5 px right margin
                // inside the horizontal layout.
                GText gText = new GText();
                gText.Enable = true;
                gText.Text = i.ToString();
                gText.Width = 44;
                gText.Height = 55;
                gText.ForeColor = Color.White;
                gText.BackColor = Globals.ColorText7;
                gText.TextAlignment = GContentAlignment.MiddleCenter;
                gText.Font = Globals.FontListTxt;
                // All ten keys share one handler, which finds the pressed digit by matching the
                // sender against m_keyboard.
                gText.Click += Key_Click;
                gText.MarginRight = 5;
                m_keyboard.Add(gText);
                m_horLayout.Add(gText);
            }

            // Backspace key
            m_backspace = new GKey(' ');
            GKeyStyle gKeyStyle = m_backspace.Style;
            GButtonStyle gButtonStyle = new GButtonStyle();
            // The backspace images for the normal, clicked and disabled states all come from the
            // same memory picture entry.
            gButtonStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage("KeybBackspaceSmall", Bitmaps.PictureStates.Normal);
            gButtonStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage("KeybBackspaceSmall", Bitmaps.PictureStates.Selected);
            gButtonStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("KeybBackspaceSmall", Bitmaps.PictureStates.Disabled);
            gKeyStyle.Button = gButtonStyle;
            m_backspace.Style = gKeyStyle;
            m_backspace.Size = new Size(44, 55);
            m_backspace.Font = Globals.FontListTxt;
            // The backspace key starts directly to the right of the last digit key, on the same
            // row.
            m_backspace.Location = new Point(m_keyboard.Last().Right, m_keyboard.Last().Y);
            m_backspace.Click += Backspace_Click;
            m_horLayout.Add(m_backspace);

            // Keyboard  Layout ************************************************
            m_horLayout.Height = 55;
            // The row is centred horizontally, and its vertical centre sits at a quarter of the
            // page width. The factory-code labels take their Y from this row.
            m_horLayout.Location = new Point(this.Width / 2 - m_horLayout.Width / 2, this.Width / 4 - m_horLayout.Height / 2);
            this.Add(m_horLayout);
        }

        public void InitializeNewCode()
        {
            m_enterNewCode = new GText(XmlData.Get_String(31049));
            m_enterNewCode.Visible = false;
            m_enterNewCode.AutoSize = false;
            m_enterNewCode.Width = 100;
            m_enterNewCode.Height = 20;
            // The label sits 5 px below the title and stays hidden until change mode is entered.
            m_enterNewCode.Location = new Point(this.Width / 2 - m_enterNewCode.Width / 2, m_title.Bottom + 5);
            m_enterNewCode.TextAlignment = GContentAlignment.MiddleCenter;
            m_enterNewCode.Font = Globals.FontTextTxt21;
            m_enterNewCode.ForeColor = Globals.ColorText7;
            this.Add(m_enterNewCode);

            m_newCode = new GTextBox();
            m_newCode.Visible = false;
            m_newCode.AutoSize = false;
            m_newCode.Width = 100;
            m_newCode.Height = 020;
            m_newCode.Location = new Point(this.Width / 2 - m_newCode.Width / 2, m_enterNewCode.Bottom + 5);
            m_newCode.BorderColor = Globals.ColorText7;
            m_newCode.BorderStyle = BorderStyle.FixedSingle;
            m_newCode.TextAlignment = GContentAlignment.MiddleCenter;
            m_newCode.Font = Globals.FontTextTxt21;
            m_newCode.ForeColor = Globals.ColorText7;
            this.Add(m_newCode);
        }

        public void InitializeFactoryCodeLayout()
        {
            m_codeInfo = new GText(XmlData.Get_String(31046));
            m_codeInfo.AutoSize = false;
            m_codeInfo.Width = 100;
            m_codeInfo.Height = 20;
            // The label sits 40 px above the keypad row, and the code value sits at the row's own
            // Y. The two are shown alternately with the keypad, so they never appear at the same
            // time.
            m_codeInfo.Location = new Point(this.Width / 2 - m_codeInfo.Width / 2, m_horLayout.Y - 40);
            m_codeInfo.TextAlignment = GContentAlignment.MiddleCenter;
            m_codeInfo.Font = Globals.FontTextTxt21;
            m_codeInfo.ForeColor = Globals.ColorText7;
            this.Add(m_codeInfo);

            // The label starts with the raw stored key, which has no spaces; after a confirm it
            // holds the spaced form.
            m_codeValue = new GText(XmlData.SoftwareParams.Par[0].Laser_Key.ToString());
            m_codeValue.AutoSize = false;
            m_codeValue.Width = 100;
            m_codeValue.Height = 30;
            m_codeValue.Location = new Point(this.Width / 2 - m_codeValue.Width / 2, m_horLayout.Y);
            m_codeValue.TextAlignment = GContentAlignment.MiddleCenter;
            m_codeValue.Font = Globals.FontTextBoldTxt23;
            m_codeValue.ForeColor = Globals.ColorText7;
            this.Add(m_codeValue);
        }

        public void InitializeCodeButtons()
        {
            m_horCodeLayout = new GHLayout();
            m_horCodeLayout.Enable = true;

            m_changeCode = new GText(XmlData.Get_String(31047));
            m_changeCode.Enable = true;
            m_changeCode.AutoSize = false;
            m_changeCode.Font = Globals.FontTextTxt21;
            // The width follows the text measured in its own font plus 20 px of padding.
            // UpdateAllTexts repeats this when the language changes.
            m_changeCode.Width = GetTextWidth(m_changeCode) + 20;
            m_changeCode.Height = 30;
            m_changeCode.TextAlignment = GContentAlignment.MiddleCenter;
            m_changeCode.ForeColor = Color.White;
            m_changeCode.BackColor = Globals.ColorText7;
            m_changeCode.MarginRight = 5;
            m_changeCode.Click += m_changeCode_Click;
            m_horCodeLayout.Add(m_changeCode);

            m_confirmCode = new GText(XmlData.Get_String(31048));
            // Confirm starts disabled and shaded with ColorText8. The change and confirm buttons
            // swap colours and enabled state, and the active one uses ColorText7.
            m_confirmCode.Enable = false;
            m_confirmCode.AutoSize = false;
            m_confirmCode.Font = Globals.FontTextTxt21;
            m_confirmCode.Width = GetTextWidth(m_confirmCode) + 20;
            m_confirmCode.Height = 30;
            m_confirmCode.TextAlignment = GContentAlignment.MiddleCenter;
            m_confirmCode.ForeColor = Color.White;
            m_confirmCode.BackColor = Globals.ColorText8;
            m_confirmCode.MarginLeft = 5;
            m_confirmCode.Click += m_confirmCode_Click;
            m_horCodeLayout.Add(m_confirmCode);

            m_horCodeLayout.Height = m_changeCode.Height;
            // The row is centred between the bottom of the code value and the top of the skip
            // button, then moved 5 px down. For example, with a bottom of 200, a skip Y of 300 and
            // a height of 30, the result is 200 + 50 − 15 + 5 = 240.
            m_horCodeLayout.Location = new Point(this.Width / 2 - m_horCodeLayout.Width / 2, m_codeValue.Bottom + (m_skipBtn.Y - m_codeValue.Bottom) / 2 - m_horCodeLayout.Height / 2 + 5);
            this.Add(m_horCodeLayout);
        }

        public int GetTextWidth(GText text)
        {
            // A new Graphics is created on the template image for each call and disposed after
            // measuring. The measured float width is truncated by the int cast.
            Graphics g = Graphics.FromImage(m_wizard.GeneralTemplate.Image);
            int width = (int)g.MeasureString(text.Text, text.Font).Width;
            g.Dispose();
            return width;
        }

        public void InitializeSkipButton()
        {
            GButtonStyle style = new GButtonStyle();
            style.NormalImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Normal);
            style.ClickedImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Selected);
            style.DisabledImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Disabled);
            m_skipBtn = new GButton(style);
            // Skip shares the Next handler, which saves only when the sender is m_nextBtn, so
            // skipping moves on without writing the key.
            m_skipBtn.Click += m_nextBtn_Click;
            m_skipBtn.Enable = true;
            m_skipBtn.PushButton = true;
            m_skipBtn.ImageAttributes = Bitmaps.ImageAttr;
            // The skip button's top is at half the page height. The title overlaps the button's
            // bottom 20 px, and the subtitle sits directly under the title.
            m_skipBtn.Location = new Point(this.Width / 2 - m_skipBtn.Width / 2, this.Height / 2);
            this.Add(m_skipBtn);

            m_skipTitle = new GText(XmlData.Get_String((int)TextIndex.SKIP_TXT));
            m_skipTitle.Width = 50;
            m_skipTitle.Height = 20;
            m_skipTitle.AutoSize = false;
            m_skipTitle.TextAlignment = GContentAlignment.TopCenter;
            m_skipTitle.Font = Globals.FontTextBoldTxt;
            m_skipTitle.ForeColor = Globals.ColorText7;
            m_skipTitle.Location = new Point(this.Width / 2 - m_skipTitle.Width / 2, m_skipBtn.Bottom - 20);
            this.Add(m_skipTitle);

            m_skipSubTitle = new GText(XmlData.Get_String(31059));
            m_skipSubTitle.Width = 50;
            m_skipSubTitle.Height = 20;
            m_skipSubTitle.AutoSize = false;
            m_skipSubTitle.TextAlignment = GContentAlignment.TopCenter;
            m_skipSubTitle.Font = Globals.FontListItalicTxt;
            m_skipSubTitle.ForeColor = Globals.ColorText7;
            m_skipSubTitle.Location = new Point(this.Width / 2 - m_skipSubTitle.Width / 2, m_skipTitle.Bottom);
            this.Add(m_skipSubTitle);
        }

        public void InitializeNavigations()
        {
            // Initialize Next Button
            GButtonStyle style = new GButtonStyle();
            style.NormalImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Normal);
            style.ClickedImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Selected);
            style.DisabledImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Disabled);
            m_nextBtn = new GButton(style);
            // Next sits at a fixed Y of 480, 5 px right of centre, and Prev mirrors it 5 px left
            // of centre on the same Y.
            m_nextBtn.Location = new Point(this.Width / 2 + 5, 480);
            m_nextBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_nextBtn.MarginLeft = 5;
            m_nextBtn.PushButton = true;
            m_nextBtn.Enable = true;
            m_nextBtn.Click += m_nextBtn_Click;
            this.Add(m_nextBtn);
            // Initialize Prev Button
            style = new GButtonStyle();
            style.NormalImage = m_wizard.PrevStepButton;
            style.ClickedImage = m_wizard.PrevStepButton;
            style.DisabledImage = m_wizard.PrevStepButton;
            m_prevBtn = new GButton(style);
            m_prevBtn.Location = new Point(this.Width / 2 - m_prevBtn.Width - 5, m_nextBtn.Y);
            m_prevBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_prevBtn.MarginRight = 5;
            m_prevBtn.PushButton = true;
            m_prevBtn.Enable = true;
            m_prevBtn.Click += m_prevBtn_Click;
            this.Add(m_prevBtn);

            // The step counter is a fixed string and is not refreshed by UpdateAllTexts.
            m_screenInfoTxt = new GText("11/12");
            m_screenInfoTxt.AutoSize = false;
            m_screenInfoTxt.Width = m_nextBtn.Width;
            m_screenInfoTxt.Height = 30;
            m_screenInfoTxt.Location = new Point(this.Width / 2 - m_nextBtn.Width / 2, m_nextBtn.Y + m_nextBtn.Height + 20);
            m_screenInfoTxt.TextAlignment = GContentAlignment.MiddleCenter;
            m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
            m_screenInfoTxt.ForeColor = Globals.ColorText7;
            this.Add(m_screenInfoTxt);
        }

        public void CheckDefault()
        {
            string defaultCode = XmlData.SoftwareParams.Par[0].Laser_Key;
            // When the stored code differs from "1234", it is loaded into the entry box and the
            // confirm path runs with a null sender. For example, "5678" becomes "5 6 7 8" and Next
            // is enabled. A stored code whose length is not four fails confirm's length check, so
            // the page stays as built.
            if (!defaultCode.Equals("1234"))
            {
                m_newCode.Text = defaultCode;
                m_confirmCode_Click(null, null);
            }
        }

        public void Save()
        {
            // The spaces added by confirm are removed, so "5 6 7 8" is saved as "5678". If nothing
            // was confirmed, the label still holds the stored value, which is written back
            // unchanged.
            string newCode = m_codeValue.Text.Replace(" ", string.Empty);
            XmlData.SoftwareParams.Par[0].Laser_Key = newCode;
        }

        private void Backspace_Click(object sender, MouseEventArgs e)
        {
            // The empty check stops Substring from being called with a length of −1.
            if (m_newCode.Text != "")
                m_newCode.Text = m_newCode.Text.Substring(0, m_newCode.Text.Length - 1);
            m_wizard.GeneralTemplate.Refresh();
        }

        /// <summary>
        /// Enters entry mode by hiding the code display and showing the box and keypad. Next stays
        /// disabled until a four-digit confirm succeeds, and any digits left in the box are kept.
        /// </summary>
        private void m_changeCode_Click(Object sender, MouseEventArgs e)
        {
            m_changeCode.BackColor = Globals.ColorText8;
            m_changeCode.Enable = false;
            m_confirmCode.BackColor = Globals.ColorText7;
            m_confirmCode.Enable = true;
            m_codeInfo.Visible = false;
            m_codeValue.Visible = false;
            m_newCode.Visible = true;
            m_enterNewCode.Visible = true;
            m_horLayout.Visible = true;
            m_nextBtn.Enable = false;
            m_wizard.GeneralTemplate.Refresh();
        }

        private void m_confirmCode_Click(Object sender, MouseEventArgs e)
        {
            // With fewer than four digits, nothing changes except the repaint. The keypad caps
            // input at four digits, so longer input does not come from it.
            if (m_newCode.Text.Length == 4)
            {
                m_changeCode.BackColor = Globals.ColorText7;
                m_changeCode.Enable = true;
                m_confirmCode.BackColor = Globals.ColorText8;
                m_confirmCode.Enable = false;
                m_codeInfo.Text = XmlData.Get_String(31050);
                // Each char is joined to a string, so the result is text, not a numeric sum. For
                // example, "0429" becomes "0 4 2 9".
                m_codeValue.Text = m_newCode.Text[0] + " " + m_newCode.Text[1] + " " + m_newCode.Text[2] + " " + m_newCode.Text[3];
                m_newCode.Text = "";
                m_codeInfo.Visible = true;
                m_codeValue.Visible = true;
                m_newCode.Visible = false;
                m_enterNewCode.Visible = false;
                m_horLayout.Visible = false;
                m_nextBtn.Enable = true;
            }
            m_wizard.GeneralTemplate.Refresh();
        }

        private void m_prevBtn_Click(object sender, MouseEventArgs e)
        {
            OnPrevClicked(e);
        }

        private void m_nextBtn_Click(Object sender, MouseEventArgs e)
        {
            // The cast expects a GButton sender. Only the Next and Skip buttons are wired to this
            // handler.
            GButton btn = (GButton)sender;
            if (btn.Equals(m_nextBtn))
                Save();
            OnNextClicked(e);
        }

        private void Key_Click(object sender, MouseEventArgs e)
        {
            GText gText = (GText)sender;
            // The loop checks the sender against every key, and a matching index is appended as
            // its digit text while the length is under four. For example, "12" with key 7 gives
            // "127", and a fifth press is ignored.
            for (int i = 0; i < 10; i++)
            {
                if (gText.Equals(m_keyboard[i]) && m_newCode.Text.Length < 4)
                    m_newCode.Text += (i);
            }
            m_wizard.GeneralTemplate.Refresh();
        }

        public event MouseEventHandler PrevClicked;
        /// <summary>
        /// The event is raised only when a handler is attached; otherwise the click has no effect.
        /// </summary>
        protected virtual void OnPrevClicked(MouseEventArgs e)
        {
            if (PrevClicked != null)
                PrevClicked(this, e);
        }

        public event MouseEventHandler NextClicked;
        protected virtual void OnNextClicked(MouseEventArgs e)
        {
            if (NextClicked != null)
                NextClicked(this, e);
        }

        /// <summary>
        /// Reloads every localised string, re-measures the two code buttons and re-centres their
        /// row with the same formula used at build time. Setting m_codeInfo back to 31046 is
        /// followed by CheckDefault, which re-applies the stored key and the 31050 label when the
        /// stored code is not "1234".
        /// </summary>
        public void UpdateAllTexts()
        {
            m_title.Text = XmlData.Get_String(31045);
            m_enterNewCode.Text = XmlData.Get_String(31049);
            m_codeInfo.Text = XmlData.Get_String(31046);
            m_changeCode.Text = XmlData.Get_String(31047);
            m_confirmCode.Text = XmlData.Get_String(31048);
            m_skipTitle.Text = XmlData.Get_String((int)TextIndex.SKIP_TXT);
            m_skipSubTitle.Text = XmlData.Get_String(31059);
            m_changeCode.Width = GetTextWidth(m_changeCode) + 20;
            m_confirmCode.Width = GetTextWidth(m_confirmCode) + 20;
            m_horCodeLayout.Location = new Point(this.Width / 2 - m_horCodeLayout.Width / 2, m_codeValue.Bottom + (m_skipBtn.Y - m_codeValue.Bottom) / 2 - m_horCodeLayout.Height / 2 + 5);
            CheckDefault();
        }
    }
}
