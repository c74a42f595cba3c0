/*
 * Builds and runs the wizard page where sound alerts and the alert volume are chosen, either as a
 * fixed factory profile or as personalized values. The constructor sizes the canvas, and
 * InitializeComponents lays out the title, the two profile buttons, the volume row, two panes
 * holding nine toggles, and the navigation buttons. The layout steps run in an order where later
 * steps read positions and lists made by earlier ones. Choosing a profile goes through
 * MenuItem_Click into ToggleVisibility, which restyles the panes and attaches or detaches the
 * toggle and volume click handlers. Settings live in the first record of
 * XmlData.SoftwareParams.Par: CheckDefault loads them, volume clicks push the level out at once,
 * and Save copies everything back when Next is clicked.
 */
namespace Zalvibex.Wizard
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Zalvibex.Properties;
    using GLib.UI;
    using GLib.UI.Layout;

    /// <summary>
    /// Wizard page implementing IWizardLayout; the FormWizard passed in supplies every image, the
    /// two line bitmaps and the shared template used for measuring and repainting.
    /// </summary>
    public class Step7_SoundSettings : GCanvas, IWizardLayout
    {
        /// <summary>
        /// Owner wizard; image lookups, LineEnabled/LineDisabled, PrevStepButton and
        /// GeneralTemplate (measured on and refreshed after clicks) all come from it.
        /// </summary>
        private FormWizard m_wizard;

        /// <summary>
        /// Vertical stacks holding a title, then separator lines alternating with label-plus-toggle
        /// rows; the left pane gets five rows, the right pane four.
        /// </summary>
        private GVLayout m_leftPane = new GVLayout();
        private GVLayout m_rightPane = new GVLayout();
        /// <summary>
        /// Horizontal row in this order: label, minus box, level number, plus box.
        /// </summary>
        private GHLayout m_volumeLayout = new GHLayout();
        /// <summary>
        /// Wrappers around the plus and minus glyphs, 10 pixels larger each way; the volume click
        /// handlers are attached to these layouts, not to the glyph texts.
        /// </summary>
        private GHLayout m_upLayout = new GHLayout();
        private GHLayout m_downLayout = new GHLayout();

        /// <summary>
        /// Index 0 is personalize and index 1 factory; MenuItem_Click uses this position to choose
        /// ToggleVisibility(true) or ToggleVisibility(false).
        /// </summary>
        private List<GButton> m_stateButtons;
        /// <summary>
        /// The nine alert toggles in a fixed order: indexes 0 to 4 fill the left pane, 5 to 8 the
        /// right pane, 0 to 2 are the group ToggleVisibility forces on, and ToggleButton_Click maps
        /// each index to a test sound.
        /// </summary>
        private List<GButton> m_toggleButtons;
        /// <summary>
        /// Labels for the two profile buttons, kept in the same order as m_stateButtons so that one
        /// index finds both.
        /// </summary>
        private List<GText> m_buttonTexts;
        private GText m_title;
        private GButton m_personalizeBtn;
        private GText m_personalizeTxt;
        private GButton m_factorysettingsBtn;
        private GText m_factorysettingsTxt;

        private GText m_volumeTxt;
        /// <summary>
        /// Current level as text, kept within 0 to 5 by the volume handlers; it is parsed back with
        /// Convert.ToInt32 whenever the level is needed.
        /// </summary>
        private GText m_volume;
        private GText m_volumeUp;
        private GText m_volumeDown;

        /// <summary>
        /// Separator lines above, between and below the left rows; ToggleVisibility swaps their
        /// image between the enabled and disabled line bitmaps.
        /// </summary>
        private List<GPictureBox> m_leftLines;
        private GText m_leftPaneTitle;
        private List<GText> m_leftPaneSubtitles;
        private List<GHLayout> m_leftHorLayouts;
        private GButton m_disabledItemBtn;
        private GButton m_endOfTreatmentBtn;
        private GButton m_electroBadContactBtn;
        private GButton m_ultraSoundBadContactBtn;
        private GButton m_laserOutputTestEyeBtn;

        /// <summary>
        /// Right-pane counterparts of the left-pane lines, subtitles and rows, built by the same
        /// pattern.
        /// </summary>
        private List<GPictureBox> m_rightLines;
        private GText m_rightPaneTitle;
        private List<GText> m_rightPaneSubtitles;
        private List<GHLayout> m_rightHorLayouts;
        private GButton m_ETNMESBtn;
        private GButton m_diadynamicBtn;
        private GButton m_rectTriangBtn;
        private GButton m_diagnosticsBtn;

        private GButton m_nextBtn;
        private GText m_screenInfoTxt;
        private GButton m_prevBtn;

        /// <summary>
        /// Raised by the Prev button with no other work done first.
        /// </summary>
        public event MouseEventHandler PrevClicked;

        /// <summary>
        /// Raised by the Next button only after Save has copied the page's values into the settings
        /// record.
        /// </summary>
        public event MouseEventHandler NextClicked;

        /// <summary>
        /// Fills the whole step area from the origin; the size must be set before
        /// InitializeComponents because every position there is computed from this.Width.
        /// </summary>
        public Step7_SoundSettings(FormWizard wizard)
        {
            this.m_wizard = wizard;
            this.Location = new Point(0, 0);
            this.Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);

            this.InitializeComponents();
        }

        /// <summary>
        /// The order is required: the title must exist before the profile buttons are placed under
        /// it, and the toggle list must exist before the panes index into it. The volume row and
        /// left pane are placed from m_personalizeBtn.Bottom, and the right pane copies
        /// m_leftPane.Y. Both profile lists must be filled before InvertTextColors and CheckDefault
        /// run.
        /// </summary>
        public void InitializeComponents()
        {
            this.InitializeTitle();
            this.InitializeStateButtons();
            this.InitializeToggleButtons();
            this.AddToggleButtonsToList();
            this.InitializeVolume();
            this.InitializeLeftPane();
            this.InitializeRightPane();
            this.AddStateButtonsToList();
            this.AddButtonTextsToList();
            this.InitializeNavigations();
            // Starts on the factory profile by setting only the button state and the highlighted
            // label; ToggleVisibility is not called, so the toggles keep their construction look
            // with no click handler attached.
            this.m_factorysettingsBtn.State = true;
            this.InvertTextColors(m_factorysettingsTxt);
            // Switches to personalize and loads stored values when the stored settings differ from
            // the factory profile.
            this.CheckDefault();
        }

        /// <summary>
        /// Creates the nine toggles, each with its own style object using the disabled-look images,
        /// which is the factory look. Only the first three start with State true, matching the
        /// factory profile that ToggleVisibility(false) and CheckDefault use.
        /// </summary>
        public void InitializeToggleButtons()
        {
            // Disabled item
            GButtonStyle buttonStyle1 = new GButtonStyle();
            buttonStyle1.NormalImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Normal);
            buttonStyle1.ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Selected);
            buttonStyle1.DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Disabled);
            m_disabledItemBtn = new GButton(buttonStyle1);
            m_disabledItemBtn.State = true;

            // End of treatment
            GButtonStyle buttonStyle2 = new GButtonStyle();
            buttonStyle2.NormalImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Normal);
            buttonStyle2.ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Selected);
            buttonStyle2.DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Disabled);
            m_endOfTreatmentBtn = new GButton(buttonStyle2);
            m_endOfTreatmentBtn.State = true;

            // Electrotherapy bad contact
            GButtonStyle buttonStyle3 = new GButtonStyle();
            buttonStyle3.NormalImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Normal);
            buttonStyle3.ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Selected);
            buttonStyle3.DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Disabled);
            m_electroBadContactBtn = new GButton(buttonStyle3);
            m_electroBadContactBtn.State = true;

            // Ultrasound bad contact
            GButtonStyle buttonStyle4 = new GButtonStyle();
            buttonStyle4.NormalImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Normal);
            buttonStyle4.ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Selected);
            buttonStyle4.DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Disabled);
            m_ultraSoundBadContactBtn = new GButton(buttonStyle4);

            // Laser output test eye signal
            GButtonStyle buttonStyle5 = new GButtonStyle();
            buttonStyle5.NormalImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Normal);
            buttonStyle5.ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Selected);
            buttonStyle5.DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Disabled);
            m_laserOutputTestEyeBtn = new GButton(buttonStyle5);

            // ET NMES
            GButtonStyle buttonStyle6 = new GButtonStyle();
            buttonStyle6.NormalImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Normal);
            buttonStyle6.ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Selected);
            buttonStyle6.DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Disabled);
            m_ETNMESBtn = new GButton(buttonStyle6);

            // Diadynamic
            GButtonStyle buttonStyle7 = new GButtonStyle();
            buttonStyle7.NormalImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Normal);
            buttonStyle7.ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Selected);
            buttonStyle7.DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Disabled);
            m_diadynamicBtn = new GButton(buttonStyle7);

            // Rect Triang
            GButtonStyle buttonStyle8 = new GButtonStyle();
            buttonStyle8.NormalImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Normal);
            buttonStyle8.ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Selected);
            buttonStyle8.DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Disabled);
            m_rectTriangBtn = new GButton(buttonStyle8);

            // Diagnostics
            GButtonStyle buttonStyle9 = new GButtonStyle();
            buttonStyle9.NormalImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Normal);
            buttonStyle9.ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Selected);
            buttonStyle9.DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Disabled);
            m_diagnosticsBtn = new GButton(buttonStyle9);
        }

        /// <summary>
        /// Fixes the order documented at m_toggleButtons and sets each toggle to enabled, non-push,
        /// with the shared image attributes. Must run after InitializeToggleButtons and before
        /// either pane is built.
        /// </summary>
        public void AddToggleButtonsToList()
        {
            this.m_toggleButtons = new List<GButton>();
            this.m_toggleButtons.Add(m_disabledItemBtn);
            this.m_toggleButtons.Add(m_endOfTreatmentBtn);
            this.m_toggleButtons.Add(m_electroBadContactBtn);
            this.m_toggleButtons.Add(m_ultraSoundBadContactBtn);
            this.m_toggleButtons.Add(m_laserOutputTestEyeBtn);
            this.m_toggleButtons.Add(m_ETNMESBtn);
            this.m_toggleButtons.Add(m_diadynamicBtn);
            this.m_toggleButtons.Add(m_rectTriangBtn);
            this.m_toggleButtons.Add(m_diagnosticsBtn);
            this.m_toggleButtons.ForEach(
                button =>
                    {
                        button.Enable = true;
                        button.ImageAttributes = Bitmaps.ImageAttr;
                        button.PushButton = false;
                    });
        }

        /// <summary>
        /// Builds the volume row left to right: a 100 by 35 label, the minus box, the level number
        /// and the plus box. Each glyph is a 35-pixel square matching the label height, and each
        /// wrapper adds 10 pixels.
        /// </summary>
        public void InitializeVolume()
        {
            this.m_volumeLayout.Enable = true;

            this.m_volumeTxt = new GText(XmlData.Get_String(31068) + " ");
            this.m_volumeTxt.Width = 100;
            this.m_volumeTxt.Height = 35;
            this.m_volumeTxt.TextAlignment = GContentAlignment.MiddleRight;
            this.m_volumeTxt.Font = Globals.FontTextBoldTxt;
            this.m_volumeTxt.ForeColor = Globals.ColorText8;
            this.m_volumeLayout.Add(this.m_volumeTxt);

            this.m_downLayout.Enable = true;
            this.m_volumeDown = new GText("-");
            this.m_volumeDown.Width = this.m_volumeTxt.Height;
            this.m_volumeDown.Height = this.m_volumeTxt.Height;
            this.m_volumeDown.TextAlignment = GContentAlignment.MiddleCenter;
            this.m_volumeDown.Font = Globals.FontTextBoldTxt23;
            this.m_volumeDown.ForeColor = Color.White;
            this.m_volumeDown.BackColor = Globals.ColorText8;
            this.m_volumeDown.MarginLeft = 5;
            this.m_downLayout.Add(m_volumeDown);
            this.m_downLayout.Width = m_volumeDown.Width + 10;
            this.m_downLayout.Height = m_volumeDown.Height + 10;
            this.m_volumeLayout.Add(m_downLayout);

            // Starts at 2, the factory level; CheckDefault overwrites it when the stored level
            // differs.
            this.m_volume = new GText("2");
            this.m_volume.Width = this.m_volumeTxt.Height;
            this.m_volume.Height = this.m_volumeTxt.Height;
            this.m_volume.TextAlignment = GContentAlignment.MiddleCenter;
            this.m_volume.Font = Globals.FontTextTxt;
            this.m_volume.ForeColor = Globals.ColorText8;
            this.m_volumeLayout.Add(m_volume);

            this.m_upLayout.Enable = true;
            this.m_volumeUp = new GText("+");
            this.m_volumeUp.Width = this.m_volumeTxt.Height;
            this.m_volumeUp.Height = this.m_volumeTxt.Height;
            this.m_volumeUp.TextAlignment = GContentAlignment.MiddleCenter;
            this.m_volumeUp.Font = Globals.FontTextBoldTxt23;
            this.m_volumeUp.ForeColor = Color.White;
            this.m_volumeUp.BackColor = Globals.ColorText8;
            this.m_volumeUp.MarginLeft = 5;
            this.m_upLayout.Add(m_volumeUp);
            this.m_upLayout.Width = m_volumeUp.Width + 10;
            this.m_upLayout.Height = m_volumeUp.Height + 10;
            this.m_volumeLayout.Add(m_upLayout);

            // Row height follows a wrapper (35 + 10 = 45), and the width sums the four parts: 100
            // + 45 + 35 + 45 = 225.
            this.m_volumeLayout.Height = this.m_upLayout.Height;
            this.m_volumeLayout.Width = m_volumeTxt.Width + m_downLayout.Width + m_volume.Width + m_upLayout.Width;
            // X puts the level number on the canvas centre: X = W/2 - 100 - 45 - 17, so the
            // number's centre at X + 100 + 45 + 17.5 lands about on W/2 (35/2 truncates to 17). Y
            // is 60 pixels below the profile buttons, above the panes at +100.
            this.m_volumeLayout.Location = new Point((this.Width / 2) - m_volumeTxt.Width - m_downLayout.Width - (m_volume.Width / 2), m_personalizeBtn.Bottom + 60);

            this.Add(this.m_volumeLayout);
        }

        /// <summary>
        /// Fills the left pane with 11 items: even i (0, 2, ..., 10) gives six separator lines and
        /// odd i gives five rows, so every row sits between two lines. Row i takes toggle (i - 1) /
        /// 2 and string 31020 plus the same offset; for example, i = 7 gives toggle 3 and string
        /// 31023.
        /// </summary>
        public void InitializeLeftPane()
        {
            m_leftPaneSubtitles = new List<GText>();
            m_leftHorLayouts = new List<GHLayout>();
            this.m_leftPane.Enable = true;
            this.m_leftPaneTitle = new GText(XmlData.Get_String(31019));
            this.m_leftPaneTitle.AutoSize = false;
            this.m_leftPaneTitle.TextAlignment = GContentAlignment.MiddleLeft;
            this.m_leftPaneTitle.Font = Globals.FontTextBoldTxt23;
            this.m_leftPaneTitle.ForeColor = Globals.ColorText8;
            this.m_leftPaneTitle.Height = 25;
            this.m_leftPane.Add(this.m_leftPaneTitle);

            this.m_leftLines = new List<GPictureBox>();
            for (int i = 0; i < 11; i++)
            {
                if (i % 2 == 0)
                {
                    GPictureBox line = new GPictureBox();
                    line.Image = m_wizard.LineDisabled;
                    this.m_leftPane.Add(line);
                    this.m_leftLines.Add(line);
                }
                else
                {
                    GHLayout hlayout = new GHLayout();
                    hlayout.Enable = true;
                    // (i - 1) / 2 maps the odd values 1, 3, 5, 7, 9 onto toggle indexes 0 to 4.
                    GButton button = m_toggleButtons[(i - 1) / 2];
                    GText subtitle = new GText(XmlData.Get_String(31020 + ((i - 1) / 2)));
                    subtitle.AutoSize = false;
                    subtitle.TextAlignment = GContentAlignment.MiddleLeft;
                    subtitle.Font = Globals.FontTextTxt;
                    subtitle.ForeColor = Globals.ColorText8;
                    subtitle.Height = 25;
                    hlayout.Add(subtitle);
                    hlayout.Add(button);
                    this.m_leftPaneSubtitles.Add(subtitle);
                    // The row is 10 pixels taller than its toggle; the subtitle height is fixed at
                    // 25.
                    hlayout.Height = button.Height + 10;
                    this.m_leftHorLayouts.Add(hlayout);
                    this.m_leftPane.Add(hlayout);
                }
            }

            // Widths are set only after every row exists, because they depend on the widest
            // subtitle.
            this.SetWidths(m_leftPaneTitle, m_leftPaneSubtitles, m_leftLines, m_leftHorLayouts, this.m_leftPane);
            // Anchored by its right edge 10 pixels left of centre, so a wider pane grows leftwards
            // and the gap between the panes stays 20 pixels.
            this.m_leftPane.Right = (this.Width / 2) - 10;
            // The panes start 100 pixels under the profile buttons, below the volume row.
            this.m_leftPane.Y = m_personalizeBtn.Bottom + 100;
            this.Add(this.m_leftPane);
        }

        /// <summary>
        /// Same pattern with 9 items: five lines and four rows, row i using toggle 5 + (i - 1) / 2
        /// (indexes 5 to 8) and string 31026 + (i - 1) / 2. The left edge sits 10 pixels right of
        /// centre and Y is copied from the left pane, so InitializeLeftPane must run first.
        /// </summary>
        public void InitializeRightPane()
        {
            m_rightPaneSubtitles = new List<GText>();
            m_rightHorLayouts = new List<GHLayout>();
            this.m_rightPane.Enable = true;
            this.m_rightPaneTitle = new GText(XmlData.Get_String(31025));
            this.m_rightPaneTitle.AutoSize = false;
            this.m_rightPaneTitle.TextAlignment = GContentAlignment.MiddleLeft;
            this.m_rightPaneTitle.Font = Globals.FontTextBoldTxt23;
            this.m_rightPaneTitle.ForeColor = Globals.ColorText8;
            this.m_rightPaneTitle.Height = 25;
            this.m_rightPane.Add(this.m_rightPaneTitle);

            this.m_rightLines = new List<GPictureBox>();
            for (int i = 0; i < 9; i++)
            {
                if (i % 2 == 0)
                {
                    GPictureBox line = new GPictureBox();
                    line.Image = m_wizard.LineDisabled;
                    this.m_rightPane.Add(line);
                    this.m_rightLines.Add(line);
                }
                else
                {
                    GHLayout hlayout = new GHLayout();
                    hlayout.Enable = true;
                    GButton button = m_toggleButtons[5 + ((i - 1) / 2)];
                    GText subtitle = new GText(XmlData.Get_String(31026 + ((i - 1) / 2)));
                    subtitle.AutoSize = false;
                    subtitle.TextAlignment = GContentAlignment.MiddleLeft;
                    subtitle.Font = Globals.FontTextTxt;
                    subtitle.ForeColor = Globals.ColorText8;
                    subtitle.Height = 25;
                    hlayout.Add(subtitle);
                    hlayout.Add(button);
                    this.m_rightPaneSubtitles.Add(subtitle);
                    hlayout.Height = button.Height + 10;
                    this.m_rightHorLayouts.Add(hlayout);
                    this.m_rightPane.Add(hlayout);
                }
            }

            this.SetWidths(m_rightPaneTitle, m_rightPaneSubtitles, m_rightLines, m_rightHorLayouts, this.m_rightPane);
            this.m_rightPane.Location = new Point(this.Width / 2 + 10, m_leftPane.Y);
            this.Add(this.m_rightPane);
        }

        /// <summary>
        /// Gives title, rows and lines one common width: the widest text from GetLargestTextWidth,
        /// plus 20, plus the width of m_toggleButtons[0]. Subtitles get the widest text plus 20, so
        /// subtitle plus toggle equals the pane width. For example, widest text 150 and toggle 60
        /// give a title and pane of 230 and subtitles of 170.
        /// </summary>
        public void SetWidths(GText title, List<GText> subtitles, List<GPictureBox> lines, List<GHLayout> horLayouts, GVLayout pane)
        {
            int largestWidth = this.GetLargestTextWidth(title, subtitles);
            title.Width = largestWidth + 20 + m_toggleButtons[0].Width;
            SetTextWidths(subtitles, largestWidth);
            pane.Width = title.Width;
            lines.ForEach(line => line.Width = pane.Width);
            horLayouts.ForEach(layout => layout.Width = pane.Width);
        }

        /// <summary>
        /// Switches between personalize (true) and factory (false). Both branches force the first
        /// three alerts on; factory turns the other six off, personalize keeps their State.
        /// </summary>
        public void ToggleVisibility(bool enabled)
        {
            if (enabled == true)
            {
                int i = 0;
                this.m_toggleButtons.ForEach(
                    button =>
                    {
                        // Removing before adding keeps a single handler even when personalize is
                        // chosen repeatedly; a new delegate to the same method and target removes
                        // the earlier one, and removing an absent one does nothing.
                        button.Click -= new MouseEventHandler(this.ToggleButton_Click);
                        button.Click += new MouseEventHandler(this.ToggleButton_Click);
                        // A fresh style object swaps the disabled-look images for the enabled ones
                        // used in personalize mode.
                        button.Style = new GButtonStyle
                        {
                            NormalImage = m_wizard.WizardPicDB.GetImage("ToggleEN", Bitmaps.PictureStates.Normal),
                            ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleEN", Bitmaps.PictureStates.Selected),
                            DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleEN", Bitmaps.PictureStates.Disabled)
                        };
                        if (i < 3)
                        {
                            button.State = true;                            
                        }
                        i++;
                    });
                // Same remove-then-add pattern for the volume wrappers, so repeated switches never
                // make one click step the level twice.
                this.m_upLayout.Click -= new MouseEventHandler(this.m_volumeUp_Click);
                this.m_downLayout.Click -= new MouseEventHandler(this.m_volumeDown_Click);
                this.m_upLayout.Click += new MouseEventHandler(this.m_volumeUp_Click);
                this.m_downLayout.Click += new MouseEventHandler(this.m_volumeDown_Click);
                this.m_leftPaneTitle.ForeColor = Globals.ColorText7;
                this.m_rightPaneTitle.ForeColor = Globals.ColorText7;
                this.m_leftPaneSubtitles.ForEach(text => text.ForeColor = Globals.ColorText7);
                this.m_rightPaneSubtitles.ForEach(text => text.ForeColor = Globals.ColorText7);
                this.m_leftLines.ForEach(
                    line =>
                    {
                        // The width is reassigned together with the image so the line stays at the
                        // pane width.
                        line.Image = m_wizard.LineEnabled;
                        line.Width = this.m_leftPane.Width;
                    });
                this.m_rightLines.ForEach(
                    line =>
                    {
                        line.Image = m_wizard.LineEnabled;
                        line.Width = this.m_rightPane.Width;
                    });
                this.m_volumeTxt.ForeColor = Globals.ColorText7;
                this.m_volume.ForeColor = Globals.ColorText7;
                this.m_volumeUp.BackColor = Globals.ColorText7;
                this.m_volumeDown.BackColor = Globals.ColorText7;
            }
            else
            {
                int i = 0;
                this.m_toggleButtons.ForEach(
                    button =>
                    {
                        // The handler is only removed here, so toggle clicks have no effect in
                        // factory mode.
                        button.Click -= new MouseEventHandler(this.ToggleButton_Click);

                        button.Style = new GButtonStyle
                        {
                            NormalImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Normal),
                            ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Selected),
                            DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Disabled)
                        };
                        // The factory profile: the first three alerts on, the other six off.
                        button.State = i < 3;
                        i++;
                    });
                // With the wrappers detached, the volume level cannot be changed in factory mode.
                this.m_upLayout.Click -= new MouseEventHandler(this.m_volumeUp_Click);
                this.m_downLayout.Click -= new MouseEventHandler(this.m_volumeDown_Click);
                this.m_leftPaneTitle.ForeColor = Globals.ColorText8;
                this.m_rightPaneTitle.ForeColor = Globals.ColorText8;
                this.m_rightPaneSubtitles.ForEach(text => text.ForeColor = Globals.ColorText8);
                this.m_leftPaneSubtitles.ForEach(text => text.ForeColor = Globals.ColorText8);
                this.m_leftLines.ForEach(
                    line =>
                    {
                        line.Image = m_wizard.LineDisabled;
                        line.Width = this.m_leftPane.Width;
                    });
                this.m_rightLines.ForEach(
                    line =>
                    {
                        line.Image = m_wizard.LineDisabled;
                        line.Width = this.m_rightPane.Width;
                    });

                this.m_volumeTxt.ForeColor = Globals.ColorText8;
                this.m_volume.ForeColor = Globals.ColorText8;
                // Resets to factory level 2; UpdateSystemVolume then stores it and applies it
                // immediately.
                this.m_volume.Text = "2";
                this.m_volumeUp.BackColor = Globals.ColorText8;
                this.m_volumeDown.BackColor = Globals.ColorText8;
                this.UpdateSystemVolume();
            }
        }

        /// <summary>
        /// 250 pixels wide, centred horizontally at Y 55; the profile buttons are placed 10 pixels
        /// below its bottom.
        /// </summary>
        public void InitializeTitle()
        {
            this.m_title = new GText(XmlData.Get_String(31018));
            this.m_title.AutoSize = false;
            this.m_title.Width = 250;
            this.m_title.Height = 30;
            this.m_title.Location = new Point((this.Width / 2) - (this.m_title.Width / 2), 55);
            this.m_title.TextAlignment = GContentAlignment.MiddleCenter;
            this.m_title.Font = Globals.FontBigTextTxt;
            this.m_title.ForeColor = Globals.ColorText7;
            this.Add(m_title);
        }

        /// <summary>
        /// Places the profile buttons side by side: personalize ends 10 pixels left of centre, and
        /// factory starts at its right edge plus 20, which is 10 pixels right of centre. Each label
        /// is as wide as its button and starts 14 pixels above the button's bottom, overlapping its
        /// lower part.
        /// </summary>
        public void InitializeStateButtons()
        {
            GButtonStyle buttonStyle1 = new GButtonStyle();
            buttonStyle1.NormalImage = m_wizard.WizardPicDB.GetImage("Personalize", Bitmaps.PictureStates.Normal);
            buttonStyle1.ClickedImage = m_wizard.WizardPicDB.GetImage("Personalize", Bitmaps.PictureStates.Selected);
            buttonStyle1.DisabledImage = m_wizard.WizardPicDB.GetImage("Personalize", Bitmaps.PictureStates.Disabled);
            m_personalizeBtn = new GButton(buttonStyle1);
            this.m_personalizeBtn.Location = new Point((this.Width / 2) - this.m_personalizeBtn.Width - 10, m_title.Bottom + 10);
            this.Add(m_personalizeBtn);

            m_personalizeTxt = new GText(XmlData.Get_String(31030));
            m_personalizeTxt.Width = this.m_personalizeBtn.Width;
            m_personalizeTxt.Location = new Point(this.m_personalizeBtn.X, this.m_personalizeBtn.Bottom - 14);
            this.Add(m_personalizeTxt);

            GButtonStyle buttonStyle2 = new GButtonStyle();
            buttonStyle2.NormalImage = m_wizard.WizardPicDB.GetImage("Factorysettings", Bitmaps.PictureStates.Normal);
            buttonStyle2.ClickedImage = m_wizard.WizardPicDB.GetImage("Factorysettings", Bitmaps.PictureStates.Selected);
            buttonStyle2.DisabledImage = m_wizard.WizardPicDB.GetImage("Factorysettings", Bitmaps.PictureStates.Disabled);
            m_factorysettingsBtn = new GButton(buttonStyle2);
            this.m_factorysettingsBtn.Location = new Point(m_personalizeBtn.Right + 20, m_personalizeBtn.Y);
            this.Add(m_factorysettingsBtn);

            m_factorysettingsTxt = new GText(XmlData.Get_String(31004));
            m_factorysettingsTxt.Width = this.m_factorysettingsBtn.Width;
            m_factorysettingsTxt.Location = new Point(this.m_factorysettingsBtn.X, m_factorysettingsBtn.Bottom - 14);
            this.Add(m_factorysettingsTxt);
        }

        /// <summary>
        /// Both profile buttons route their clicks to MenuItem_Click; their order in the list
        /// decides which mode each one selects.
        /// </summary>
        public void AddStateButtonsToList()
        {
            this.m_stateButtons = new List<GButton>();
            this.m_stateButtons.Add(m_personalizeBtn);
            this.m_stateButtons.Add(m_factorysettingsBtn);
            this.m_stateButtons.ForEach(
                button =>
                    {
                        button.Click += new MouseEventHandler(this.MenuItem_Click);
                        button.ImageAttributes = Bitmaps.ImageAttr;
                        button.PushButton = false;
                        button.Enable = true;
                    });
        }

        /// <summary>
        /// Labels also route to MenuItem_Click, so clicking a label acts like clicking its button.
        /// The font is assigned before the height because GetTextHeight measures with text.Font.
        /// </summary>
        public void AddButtonTextsToList()
        {
            this.m_buttonTexts = new List<GText>();
            this.m_buttonTexts.Add(m_personalizeTxt);
            this.m_buttonTexts.Add(m_factorysettingsTxt);
            this.m_buttonTexts.ForEach(
                text =>
                    {
                        text.AutoSize = false;
                        text.Click += new MouseEventHandler(this.MenuItem_Click);
                        text.TextAlignment = GContentAlignment.TopCenter;
                        text.Font = Globals.FontTextBoldTxt;
                        text.ForeColor = Globals.ColorText7;
                        text.Height = this.GetTextHeight(text);
                        text.MarginTop = 5;
                        text.MultiLine = true;
                    });
        }

        /// <summary>
        /// Estimates the height of wrapped text by measuring it on the wizard template image and
        /// allowing 45 pixels of margin per line. If the text plus one margin fits, the result is
        /// one line plus 10. Otherwise k lines are first guessed from the raw width, then k is
        /// recomputed with one margin per guessed line. Example: width 300, box 120, line height 16
        /// gives k = 2 + 1 = 3, then (300 + 135) / 120 + 1 = 4.6, truncated to 4, for a result of
        /// 16 * 4 + 10 = 74.
        /// </summary>
        public int GetTextHeight(GText textBox)
        {
            int margin = 45;
            Graphics g = Graphics.FromImage(m_wizard.GeneralTemplate.Image);
            SizeF size = g.MeasureString(textBox.Text, textBox.Font);
            g.Dispose();
            if ((size.Width + margin) > textBox.Width)
            {
                int k = (int)(size.Width / textBox.Width) + 1;
                k = (int)(((size.Width + (k * margin)) / textBox.Width) + 1);
                return (int)(size.Height * k) + 10;
            }
            else
            {
                return (int)size.Height + 10;
            }
        }

        /// <summary>
        /// Returns the subtitle column width: normally the widest subtitle, but if the title would
        /// not fit over subtitle + 20 + toggle, the width is enlarged so SetWidths' sum gives
        /// exactly the title width. Example: toggle 60, widest subtitle 150, title 260; since 260
        /// &gt; 230 it returns 180, and the title becomes 180 + 20 + 60 = 260. With no subtitles,
        /// the widest subtitle counts as 0.
        /// </summary>
        public int GetLargestTextWidth(GText title, List<GText> subtitles)
        {
            Graphics g = Graphics.FromImage(m_wizard.GeneralTemplate.Image);
            int titleWidth = (int)g.MeasureString(title.Text, title.Font).Width;
            int largestWidth = 0;
            subtitles.ForEach(subtxt =>
                {
                    int currentWidth = (int)g.MeasureString(subtxt.Text, subtxt.Font).Width;
                    if (currentWidth > largestWidth)
                    {
                        largestWidth = currentWidth;
                    }
                });
            g.Dispose();
            if (titleWidth > (largestWidth + 20 + m_toggleButtons[0].Width))
            {
                return titleWidth - m_toggleButtons[0].Width - 20;
            }
            else
            {
                return largestWidth;
            }
        }

        /// <summary>
        /// The extra 20 pixels is the gap between the subtitle text and its toggle, also counted in
        /// SetWidths.
        /// </summary>
        public void SetTextWidths(List<GText> texts, int width)
        {
            texts.ForEach(text => text.Width = width + 20);
        }

        /// <summary>
        /// Next and Prev share Y 480; Prev uses the wizard's common previous-step image for all
        /// three of its states.
        /// </summary>
        public void InitializeNavigations()
        {
            GButtonStyle buttonStyle1 = new GButtonStyle();
            buttonStyle1.NormalImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Normal);
            buttonStyle1.ClickedImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Selected);
            buttonStyle1.DisabledImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Disabled);
            m_nextBtn = new GButton(buttonStyle1);
            // Next starts 5 pixels right of centre with a 5 pixel left margin. Prev ends 5 pixels
            // left of centre, so the pair straddles the middle 10 pixels apart.
            this.m_nextBtn.Location = new Point((this.Width / 2) + 5, 480);
            this.m_nextBtn.ImageAttributes = Bitmaps.ImageAttr;
            this.m_nextBtn.MarginLeft = 5;
            this.m_nextBtn.PushButton = true;
            this.m_nextBtn.Enable = true;
            this.m_nextBtn.Click += new MouseEventHandler(this.m_nextBtn_Click);
            this.Add(m_nextBtn);

            GButtonStyle buttonStyle2 = new GButtonStyle();
            buttonStyle2.NormalImage = m_wizard.PrevStepButton;
            buttonStyle2.ClickedImage = m_wizard.PrevStepButton;
            buttonStyle2.DisabledImage = m_wizard.PrevStepButton;
            m_prevBtn = new GButton(buttonStyle2);
            // Prev's right edge lands 5 pixels left of centre.
            this.m_prevBtn.Location = new Point((this.Width / 2) - this.m_prevBtn.Width - 5, this.m_nextBtn.Y);
            this.m_prevBtn.ImageAttributes = Bitmaps.ImageAttr;
            this.m_prevBtn.MarginRight = 5;
            this.m_prevBtn.PushButton = true;
            this.m_prevBtn.Enable = true;
            this.m_prevBtn.Click += new MouseEventHandler(this.m_prevBtn_Click);
            this.Add(m_prevBtn);

            // Step label, as wide as Next and centred on the canvas, 20 pixels below the
            // navigation buttons.
            this.m_screenInfoTxt = new GText("7/12");
            this.m_screenInfoTxt.AutoSize = false;
            this.m_screenInfoTxt.Width = this.m_nextBtn.Width;
            this.m_screenInfoTxt.Height = 30;
            this.m_screenInfoTxt.Location = new Point((this.Width / 2) - (this.m_nextBtn.Width / 2), this.m_nextBtn.Y + this.m_nextBtn.Height + 20);
            this.m_screenInfoTxt.TextAlignment = GContentAlignment.MiddleCenter;
            this.m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
            this.m_screenInfoTxt.ForeColor = Globals.ColorText7;
            this.Add(m_screenInfoTxt);
        }

        /// <summary>
        /// Stores the displayed level in the first settings record and commits it with
        /// AcceptChanges. The level then indexes Sounds.Volumes, and that entry is passed to
        /// waveOutSetVolume with a zero handle. The handlers keep the level between 0 and 5.
        /// </summary>
        public void UpdateSystemVolume()
        {
            XmlData.SoftwareParams.Par[0].Sound_Volume = Convert.ToByte(Convert.ToInt32(this.m_volume.Text));
            XmlData.SoftwareParams.Par[0].AcceptChanges();
            Zalvibex.Application.waveOutSetVolume(IntPtr.Zero, Sounds.Volumes[XmlData.SoftwareParams.Par[0].Sound_Volume]);
        }

        /// <summary>
        /// The factory profile is volume 2, the first three alerts on and the other six off; any
        /// stored value that differs counts as personalized. Personalize is selected first and the
        /// stored values are copied in only afterwards, because ToggleVisibility(true) forces the
        /// first three toggles on and would overwrite stored false values. When nothing differs,
        /// the controls keep the factory values set during construction.
        /// </summary>
        public void CheckDefault()
        {
            if (XmlData.SoftwareParams.Par[0].Sound_Volume != 2 ||
                XmlData.SoftwareParams.Par[0].Sound_Dis_Item == false ||
                XmlData.SoftwareParams.Par[0].Sound_EOT == false ||
                XmlData.SoftwareParams.Par[0].Sound_ET_BC == false ||
                XmlData.SoftwareParams.Par[0].Sound_US_BC == true ||
                XmlData.SoftwareParams.Par[0].Sound_LA_Eye == true ||
                XmlData.SoftwareParams.Par[0].Sound_NMES == true ||
                XmlData.SoftwareParams.Par[0].Sound_Diadyn == true ||
                XmlData.SoftwareParams.Par[0].Sound_Rect_Trian == true ||
                XmlData.SoftwareParams.Par[0].Sound_Diag == true)
            {
                // The event args are null here; MenuItem_Click does not read them.
                MenuItem_Click(m_personalizeBtn, null);
                m_volume.Text = XmlData.SoftwareParams.Par[0].Sound_Volume.ToString();
                m_disabledItemBtn.State = XmlData.SoftwareParams.Par[0].Sound_Dis_Item;
                m_endOfTreatmentBtn.State = XmlData.SoftwareParams.Par[0].Sound_EOT;
                m_electroBadContactBtn.State = XmlData.SoftwareParams.Par[0].Sound_ET_BC;
                m_ultraSoundBadContactBtn.State = XmlData.SoftwareParams.Par[0].Sound_US_BC;
                m_laserOutputTestEyeBtn.State = XmlData.SoftwareParams.Par[0].Sound_LA_Eye;
                m_ETNMESBtn.State = XmlData.SoftwareParams.Par[0].Sound_NMES;
                m_diadynamicBtn.State = XmlData.SoftwareParams.Par[0].Sound_Diadyn;
                m_rectTriangBtn.State = XmlData.SoftwareParams.Par[0].Sound_Rect_Trian;
                m_diagnosticsBtn.State = XmlData.SoftwareParams.Par[0].Sound_Diag;
            }
        }

        /// <summary>
        /// Copies the level and all nine toggle states into the first settings record, one field
        /// per toggle in m_toggleButtons order. It does not call AcceptChanges or change the output
        /// volume, as UpdateSystemVolume does.
        /// </summary>
        public void Save()
        {
            XmlData.SoftwareParams.Par[0].Sound_Volume = Convert.ToByte(Convert.ToInt32(this.m_volume.Text));
            XmlData.SoftwareParams.Par[0].Sound_Dis_Item = this.m_disabledItemBtn.State;
            XmlData.SoftwareParams.Par[0].Sound_EOT = this.m_endOfTreatmentBtn.State;
            XmlData.SoftwareParams.Par[0].Sound_ET_BC = this.m_electroBadContactBtn.State;
            XmlData.SoftwareParams.Par[0].Sound_US_BC = this.m_ultraSoundBadContactBtn.State;
            XmlData.SoftwareParams.Par[0].Sound_LA_Eye = this.m_laserOutputTestEyeBtn.State;
            XmlData.SoftwareParams.Par[0].Sound_NMES = this.m_ETNMESBtn.State;
            XmlData.SoftwareParams.Par[0].Sound_Diadyn = this.m_diadynamicBtn.State;
            XmlData.SoftwareParams.Par[0].Sound_Rect_Trian = this.m_rectTriangBtn.State;
            XmlData.SoftwareParams.Par[0].Sound_Diag = this.m_diagnosticsBtn.State;
        }

        /// <summary>
        /// Attached only in personalize mode. Finds the clicked toggle's index and, when its State
        /// is true, plays that alert's test sound: 0 plays 1, 1 plays 5, 2 and 3 play 4, 4 plays 2,
        /// and 5 to 8 play 3. An index not in the list (FindIndex gives -1) falls to the default,
        /// sound 1. A toggle whose State is false plays nothing, but the template is repainted
        /// either way.
        /// </summary>
        private void ToggleButton_Click(object sender, MouseEventArgs e)
        {
            GButton button = (GButton)sender;
            int j = this.m_toggleButtons.FindIndex(btn => btn.Equals(button));
            if (button.State == true)
            {
                switch (j)
                {
                    case 0:
                        Sounds.TestSound(1);
                        break;
                    case 1:
                        Sounds.TestSound(5);
                        break;
                    case 2:
                        Sounds.TestSound(4);
                        break;
                    case 3:
                        Sounds.TestSound(4);
                        break;
                    case 4:
                        Sounds.TestSound(2);
                        break;
                    case 5:
                        Sounds.TestSound(3);
                        break;
                    case 6:
                        Sounds.TestSound(3);
                        break;
                    case 7:
                        Sounds.TestSound(3);
                        break;
                    case 8:
                        Sounds.TestSound(3);
                        break;
                    default:
                        Sounds.TestSound(1);
                        break;
                }
            }
            this.m_wizard.GeneralTemplate.Refresh();
        }

        /// <summary>
        /// Steps the level up to at most 5; at 5 the text stays the same, but the level is still
        /// reapplied and sound 4 played so the current loudness is heard.
        /// </summary>
        private void m_volumeUp_Click(object sender, MouseEventArgs e)
        {
            int volume = Convert.ToInt32(this.m_volume.Text);
            if (volume == 5)
            {

            }
            else
            {
                volume++;
                this.m_volume.Text = volume.ToString();
            }

            this.UpdateSystemVolume();
            Sounds.TestSound(4);
            this.m_wizard.GeneralTemplate.Refresh();
        }

        /// <summary>
        /// Mirror of the up handler with a floor of 0.
        /// </summary>
        private void m_volumeDown_Click(object sender, MouseEventArgs e)
        {
            int volume = Convert.ToInt32(this.m_volume.Text);
            if (volume == 0)
            {

            }
            else
            {
                volume--;
                this.m_volume.Text = volume.ToString();
            }

            this.UpdateSystemVolume();
            Sounds.TestSound(4);
            this.m_wizard.GeneralTemplate.Refresh();
        }

        /// <summary>
        /// Handles clicks on both profile buttons and their labels, choosing the mode by list
        /// position: index 0 (personalize) calls ToggleVisibility(true) and index 1 calls
        /// ToggleVisibility(false). Every profile button is then cleared and the clicked one set,
        /// leaving exactly one selected. Because ToggleVisibility runs inside the loop, the mode
        /// switch happens before the button states change.
        /// </summary>
        private void MenuItem_Click(object sender, MouseEventArgs e)
        {
            int i = 0;

            GButton button;
            GText text;
            try
            {
                button = (GButton)sender;
            }
            catch
            {
                text = (GText)sender;
            }

            // Button path: after the states are set, the label to highlight is found by the
            // button's index.
            if (sender is GButton)
            {
                button = (GButton)sender;

                foreach (GButton btn in this.m_stateButtons)
                {
                    if (btn.Equals(button))
                    {
                        if (i == 0)
                        {
                            this.ToggleVisibility(true);
                        }
                        else
                        {
                            this.ToggleVisibility(false);
                        }
                    }

                    btn.State = false;

                    i++;
                }

                button.State = true;
                int index = this.m_stateButtons.FindIndex(btn => btn.Equals(button));
                this.InvertTextColors(this.m_buttonTexts[index]);
            }
            else
            {
                // Label path: the label is highlighted first, then its index in m_buttonTexts
                // picks the button at the same index in m_stateButtons.
                text = (GText)sender;
                this.InvertTextColors(text);
                int index = this.m_buttonTexts.FindIndex(txt => txt.Equals(text));
                button = this.m_stateButtons[index];

                foreach (GButton btn in this.m_stateButtons)
                {
                    if (btn.Equals(button))
                    {
                        if (i == 0)
                        {
                            this.ToggleVisibility(true);
                        }
                        else
                        {
                            this.ToggleVisibility(false);
                        }
                    }

                    btn.State = false;

                    i++;
                }

                button.State = true;
            }
            // One repaint after all state and colour changes.
            this.m_wizard.GeneralTemplate.Refresh();
        }

        /// <summary>
        /// Resets both labels to normal colours, then draws the chosen one inverted, white on
        /// ColorText7, so only one label looks selected.
        /// </summary>
        private void InvertTextColors(GText textToInvert)
        {
            foreach (GText text in this.m_buttonTexts)
            {
                text.ForeColor = Globals.ColorText7;
                text.BackColor = Color.White;
            }
            textToInvert.ForeColor = Color.White;
            textToInvert.BackColor = Globals.ColorText7;
        }

        private void m_prevBtn_Click(object sender, MouseEventArgs e)
        {
            this.OnPrevClicked(e);
        }

        /// <summary>
        /// Save runs before the event so that handlers find the page's values already in the
        /// settings record.
        /// </summary>
        private void m_nextBtn_Click(object sender, MouseEventArgs e)
        {
            this.Save();
            this.OnNextClicked(e);
        }

        /// <summary>
        /// Raises the event only when there is a subscriber, with this page as the sender.
        /// </summary>
        protected virtual void OnPrevClicked(MouseEventArgs e)
        {
            if (this.PrevClicked != null)
            {
                this.PrevClicked(this, e);
            }
        }

        protected virtual void OnNextClicked(MouseEventArgs e)
        {
            if (this.NextClicked != null)
            {
                this.NextClicked(this, e);
            }
        }

        /// <summary>
        /// Reloads every string from XmlData with the same ids used at construction, then
        /// re-measures the label heights and both pane widths, since new text may be wider or
        /// narrower. The left pane is re-anchored by its right edge because its width may change.
        /// The right pane keeps its left edge at centre + 10, so only its width is reset. The title
        /// and volume row positions are not recomputed.
        /// </summary>
        public void UpdateAllTexts()
        {
            this.m_leftPaneTitle.Text = XmlData.Get_String(31019);
            this.m_rightPaneTitle.Text = XmlData.Get_String(31025);
            this.m_title.Text = XmlData.Get_String(31018);
            this.m_personalizeTxt.Text = XmlData.Get_String(31030);
            this.m_factorysettingsTxt.Text = XmlData.Get_String(31004);
            this.m_volumeTxt.Text = XmlData.Get_String(31068) + " ";

            // One loop covers the five left rows (31020 to 31024) and, for i below 4, the four
            // right rows (31026 to 31029).
            for (int i = 0; i < 5; i++)
            {
                this.m_leftPaneSubtitles[i].Text = XmlData.Get_String(31020 + i);
                if (i < 4)
                {
                    this.m_rightPaneSubtitles[i].Text = XmlData.Get_String(31026 + i);
                }
            }

            this.m_buttonTexts.ForEach(txt => txt.Height = this.GetTextHeight(txt));

            this.SetWidths(m_leftPaneTitle, m_leftPaneSubtitles, m_leftLines, m_leftHorLayouts, this.m_leftPane);
            this.m_leftPane.Right = (this.Width / 2) - 10;

            this.SetWidths(m_rightPaneTitle, m_rightPaneSubtitles, m_rightLines, m_rightHorLayouts, this.m_rightPane);
        }
    }
}
