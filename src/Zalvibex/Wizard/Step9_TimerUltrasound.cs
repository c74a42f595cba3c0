/*
 * Builds one page of a setup wizard that lets the user switch a stop-ultrasound-timer setting on
 * or off, skip the page, or move back or forward. The constructor sizes the canvas and runs the
 * initializers in a fixed order: the toggle button must exist before the vertical layout adds it
 * and measures its width. The toggle's starting state is read from XmlData.SoftwareParams.Par[0]
 * and is written back there only by Save, which runs only when the Next button is clicked.
 * UpdateAllTexts reloads the localized strings and repeats the width and position math after a
 * language change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GLib.UI;
using GLib.UI.Layout;


namespace Zalvibex.Wizard
{
    public class Step9_TimerUltrasound : GCanvas, IWizardLayout
    {
        /// <summary>
        /// Owning wizard; it supplies every image, the line and signal bitmaps, and the template
        /// used for text measurement and refresh.
        /// </summary>
        private FormWizard m_wizard;
        private GVLayout m_vertLayout = new GVLayout();
        private GHLayout m_horLayout = new GHLayout();
        private GText m_title;
        private GPictureBox m_line;
        private GPictureBox m_signal;
        private GButton m_badContactDetectBtn;
        private GText m_badContactDetectTxt;
        private GButton m_skipBtn;
        private GText m_skipTitle;
        private GText m_skipSubTitle;

        private GButton m_nextBtn;
        private GText m_screenInfoTxt;
        private GButton m_prevBtn;


        public Step9_TimerUltrasound(FormWizard wizard)
        {
            this.m_wizard = wizard;

            this.Location = new Point(0, 0);
            this.Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);
            this.InitializeComponents();
        }

        /// <summary>
        /// Order matters: InitializeVertLayout adds m_badContactDetectBtn and reads its Width, so
        /// InitializeToggleButtons must run first.
        /// </summary>
        public void InitializeComponents()
        {
            this.InitializeTitle();
            this.InitializeToggleButtons();
            this.InitializeVertLayout();
            this.InitializeSkipButton();
            this.InitializeNavigations();

            // Overrides the State = true set while building the button, so the page opens showing
            // the stored setting.
            m_badContactDetectBtn.State = XmlData.SoftwareParams.Par[0].Stop_US_Timer;
        }

        public void InitializeTitle()
        {
            m_title = new GText(XmlData.Get_String((int)TextIndex.TIMERULTRASOUND_TXT));
            m_title.AutoSize = false;
            m_title.Width = 250;
            m_title.Height = 30;
            m_title.Location = new Point(this.Width / 2 - m_title.Width / 2, 55);
            m_title.TextAlignment = GContentAlignment.MiddleCenter;
            m_title.Font = Globals.FontBigTextTxt;
            m_title.ForeColor = Globals.ColorText7;
            this.Add(m_title);
        }

        public void InitializeToggleButtons()
        {
            GButtonStyle style = new GButtonStyle();


            style.NormalImage = this.m_wizard.WizardPicDB.GetImage("ToggleEN", Bitmaps.PictureStates.Normal);
            style.ClickedImage = this.m_wizard.WizardPicDB.GetImage("ToggleEN", Bitmaps.PictureStates.Selected);
            style.DisabledImage = this.m_wizard.WizardPicDB.GetImage("ToggleEN", Bitmaps.PictureStates.Disabled);
            m_badContactDetectBtn = new GButton(style);
            m_badContactDetectBtn.Click += new MouseEventHandler(ToggleButton_Click);
            m_badContactDetectBtn.Enable = true;
            m_badContactDetectBtn.State = true;
            m_badContactDetectBtn.ImageAttributes = Bitmaps.ImageAttr;
            // PushButton false makes this a toggle whose State is kept between clicks, unlike the
            // push buttons used for navigation.
            m_badContactDetectBtn.PushButton = false;
        }

        public void InitializeVertLayout()
        {
            m_horLayout.Enable = true;
            m_vertLayout.Enable = true;

            m_line = new GPictureBox();
            m_line.Image = this.m_wizard.LineEnabled;
            m_vertLayout.Add(m_line);

            m_badContactDetectTxt = new GText(XmlData.Get_String((int)TextIndex.STOP_US_TIMER_TXT));
            m_badContactDetectTxt.AutoSize = false;
            m_badContactDetectTxt.TextAlignment = GContentAlignment.MiddleLeft;
            m_badContactDetectTxt.Font = Globals.FontTextTxt;
            m_badContactDetectTxt.ForeColor = Globals.ColorText7;

            m_horLayout.Add(m_badContactDetectTxt);
            m_horLayout.Add(m_badContactDetectBtn);

            // To Vertically Center the Image into the Line            
            m_horLayout.Height = m_badContactDetectBtn.Height + 10;

            m_vertLayout.Add(m_horLayout);
            m_vertLayout.Add(m_line);

            // GetTextWidth also sets the label's width, so the row gets its final width at this
            // point.
            m_vertLayout.Width = this.GetTextWidth();
            m_line.Width = m_vertLayout.Width;

            m_signal = new GPictureBox();
            m_signal.Image = this.m_wizard.SignalIcon;

            // Centers the layout and icon together; e.g. page width 800, layout 400 and icon 40
            // give X = 400 - 200 - 20 = 180, so the layout spans 180 to 580 and the icon sits at
            // 595.
            m_vertLayout.Location = new Point(this.Width / 2 - m_vertLayout.Width / 2 - m_signal.Width / 2, this.Height / 3);

            m_signal.X = m_vertLayout.Right + 15;
            // The icon's bottom lines up with the bottom of the layout.
            m_signal.Bottom = m_vertLayout.Bottom;

            this.Add(m_vertLayout);
            this.Add(m_signal);
        }

        /// <summary>
        /// Measures the label text with a Graphics made from the template image, because the label
        /// is not AutoSize. For example, a measured width of 212.7 becomes 212 + 30 = 242 for the
        /// label; with a 60 px button the result is 302. Setting the label width here is a side
        /// effect that callers rely on.
        /// </summary>
        public int GetTextWidth()
        {
            Graphics g = Graphics.FromImage(this.m_wizard.GeneralTemplate.Image);
            SizeF textSize = g.MeasureString(m_badContactDetectTxt.Text, m_badContactDetectTxt.Font);
            g.Dispose();

            m_badContactDetectTxt.Width = (int)textSize.Width + 30;

            return m_badContactDetectTxt.Width + m_badContactDetectBtn.Width;
        }
        
        public void InitializeSkipButton()
        {
            GButtonStyle style = new GButtonStyle();

            style.NormalImage = this.m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Normal);
            style.ClickedImage = this.m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Selected);
            style.DisabledImage = this.m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Disabled);
            m_skipBtn = new GButton(style);
            // Skip shares the Next handler. Because its sender is not m_nextBtn, Save is not
            // called, and the wizard moves on without storing the toggle state.
            m_skipBtn.Click += new MouseEventHandler(m_nextBtn_Click);
            m_skipBtn.Enable = true;
            m_skipBtn.PushButton = true;
            m_skipBtn.ImageAttributes = Bitmaps.ImageAttr;
            // Placed at half the page height, below the toggle row, which sits at one third.
            m_skipBtn.Location = new Point(this.Width / 2 - m_skipBtn.Width / 2,  this.Height / 2);
            this.Add(m_skipBtn);


            m_skipTitle = new GText(XmlData.Get_String((int)TextIndex.SKIP_TXT));
            m_skipTitle.Width = 50;
            m_skipTitle.Height = 20;
            m_skipTitle.AutoSize = false;
            m_skipTitle.TextAlignment = GContentAlignment.MiddleRight;
            m_skipTitle.Font = Globals.FontTextBoldTxt;
            m_skipTitle.ForeColor = Globals.ColorText7;
            // The bottom 20 px of the label overlap the skip button's bottom edge.
            m_skipTitle.Location = new Point(this.Width / 2 - m_skipTitle.Width / 2, m_skipBtn.Bottom - 20);
            this.Add(m_skipTitle);

            m_skipSubTitle = new GText(XmlData.Get_String((int)TextIndex.CONTINUE_WITHOUT_TIMER_US_TXT));
            m_skipSubTitle.Width = 50;
            m_skipSubTitle.Height = 20;
            m_skipSubTitle.AutoSize = false;
            m_skipSubTitle.TextAlignment = GContentAlignment.MiddleRight;
            m_skipSubTitle.Font = Globals.FontListItalicTxt;
            m_skipSubTitle.ForeColor = Globals.ColorText7;
            m_skipSubTitle.Location = new Point(this.Width / 2 - m_skipSubTitle.Width / 2, m_skipTitle.Bottom);
            this.Add(m_skipSubTitle);
        }

        public void InitializeNavigations()
        {
            GButtonStyle nextStep = new GButtonStyle();

            nextStep.NormalImage = this.m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Normal);
            nextStep.ClickedImage = this.m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Selected);
            nextStep.DisabledImage = this.m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Disabled);
            m_nextBtn = new GButton(nextStep);
            m_nextBtn.Location = new Point(this.Width / 2 + 5, 480);
            m_nextBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_nextBtn.MarginLeft = 5;
            m_nextBtn.PushButton = true;
            m_nextBtn.Enable = true;
            m_nextBtn.Click += new MouseEventHandler(m_nextBtn_Click);
            this.Add(m_nextBtn);

            GButtonStyle prevStep = new GButtonStyle();

            prevStep.NormalImage = this.m_wizard.PrevStepButton;
            prevStep.ClickedImage = this.m_wizard.PrevStepButton;
            prevStep.DisabledImage = this.m_wizard.PrevStepButton;
            m_prevBtn = new GButton(prevStep);
            m_prevBtn.Location = new Point(this.Width / 2 - m_prevBtn.Width - 5, m_nextBtn.Y);
            m_prevBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_prevBtn.MarginRight = 5;
            m_prevBtn.PushButton = true;
            m_prevBtn.Enable = true;
            m_prevBtn.Click += new MouseEventHandler(m_prevBtn_Click);
            this.Add(m_prevBtn);

            // Fixed step counter text; it is not updated from the wizard.
            m_screenInfoTxt = new GText("9/12");
            m_screenInfoTxt.AutoSize = false;
            m_screenInfoTxt.Width = m_nextBtn.Width;
            m_screenInfoTxt.Height = 30;
            // Centered on the page using the Next button's width, 20 px below the navigation row.
            m_screenInfoTxt.Location = new Point(this.Width / 2 - m_nextBtn.Width / 2, m_nextBtn.Y + m_nextBtn.Height + 20);
            m_screenInfoTxt.TextAlignment = GContentAlignment.MiddleCenter;
            m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
            m_screenInfoTxt.ForeColor = Globals.ColorText7;
            this.Add(m_screenInfoTxt);
        }

        /// <summary>
        /// Writes the toggle state into the first parameter set. It is only called from the Next
        /// click path.
        /// </summary>
        public void Save()
        {
            XmlData.SoftwareParams.Par[0].Stop_US_Timer = m_badContactDetectBtn.State;
        }

        /// <summary>
        /// Only repaints the template. The new state stays on the button until Save copies it.
        /// </summary>
        private void ToggleButton_Click(object sender, MouseEventArgs e)
        {
            m_wizard.GeneralTemplate.Refresh();
        }

        private void m_prevBtn_Click(object sender, MouseEventArgs e)
        {
            this.OnPrevClicked(e);
        }

        private void m_nextBtn_Click(object sender, MouseEventArgs e)
        {
            // The cast expects a GButton sender; both Next and Skip route here, and only Next
            // triggers Save.
            GButton cur = (GButton)sender;

            if (cur.Equals(m_nextBtn))
                Save();

            this.OnNextClicked(e);
        }

        #region IWizardLayour Members

        public event MouseEventHandler PrevClicked;

        protected virtual void OnPrevClicked(MouseEventArgs e)
        {
            // The null check skips raising the event when nothing is subscribed.
            if (this.PrevClicked != null) this.PrevClicked(this, e);
        }

        public event MouseEventHandler NextClicked;

        protected virtual void OnNextClicked(MouseEventArgs e)
        {
            if (this.NextClicked != null) this.NextClicked(this, e);
        }

        #endregion

        /// <summary>
        /// After a language change the label width can change, so the row width, the line width and
        /// the horizontal positions are computed again with the same formulas as in
        /// InitializeVertLayout.
        /// </summary>
        public void UpdateAllTexts()
        {
            m_title.Text = XmlData.Get_String((int)TextIndex.TIMERULTRASOUND_TXT);
            m_badContactDetectTxt.Text = XmlData.Get_String((int)TextIndex.STOP_US_TIMER_TXT);
            m_skipTitle.Text = XmlData.Get_String((int)TextIndex.SKIP_TXT);
            m_skipSubTitle.Text = XmlData.Get_String((int)TextIndex.CONTINUE_WITHOUT_TIMER_US_TXT);


            m_vertLayout.Width = this.GetTextWidth();
            m_line.Width = m_vertLayout.Width;
            m_vertLayout.Location = new Point(this.Width / 2 - m_vertLayout.Width / 2 - m_signal.Width / 2, this.Height / 3);

            // Only X moves; the row's Y stays at one third of the height, so the icon's vertical
            // alignment still holds.
            m_signal.X = m_vertLayout.Right + 15;
        }
    }
}
