/*
 * Builds the sixth wizard page, where two lines of startup text are shown in bordered fields, sent
 * to a separate input screen for editing, previewed and written back to the first software
 * parameter record. A click on either field sets HigherPart and raises GoToInputClicked. A handler
 * can then use the public show, send, set and hide methods to move text to and from the input
 * screen, whose Apply and Cancel are passed on as InputApplyClicked and InputCancelClicked. Sizes
 * come from measuring strings on the wizard's general template image, so the canvas size must be
 * set before the controls are built. Next saves before raising NextClicked, while Previous only
 * raises PrevClicked.
 */
namespace Zalvibex.Wizard
{
    using GLib.UI;
    using GLib.UI.Layout;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class Step6_StartInfo : GCanvas, IWizardLayout
    {
        /// <summary>
        /// Chooses the field that input screen transfers read from and write to: true for the upper
        /// field, false for the lower one; GoToInput sets it on each field click.
        /// </summary>
        public bool HigherPart;
        /// <summary>
        /// Horizontal row holding the eye picture and the preview label; a click anywhere on it
        /// opens the preview panel.
        /// </summary>
        private GHLayout m_horLayout = new GHLayout();
        private FormWizard m_wizard;
        private GText m_title;
        private GText m_subtitle;
        private GText m_higherPartTitle;
        private GText m_higherPartSubtitle;
        private GTextBox m_higherPartEntryField;
        private GText m_lowerPartTitle;
        private GText m_lowerPartSubtitle;
        private GTextBox m_lowerPartEntryField;
        private GText m_preview;
        private GPictureBox m_eye;
        /// <summary>
        /// Child of this canvas, hidden until the preview row is clicked and hidden again by its
        /// own BackClicked event.
        /// </summary>
        private Step6_PreviewPanel m_panel;
        /// <summary>
        /// Lives on the wizard's general template rather than on this canvas, so hiding this page
        /// does not hide it; ShowInputScreen and HideInputScreen switch the two by hand.
        /// </summary>
        private Step6_Input m_inputScreen;
        private GButton m_nextBtn;
        private GText m_screenInfoTxt;
        private GButton m_prevBtn;

        public Step6_StartInfo(FormWizard wizard)
        {
            // Points at the lower field until one of the fields is clicked.
            this.HigherPart = false;
            this.m_wizard = wizard;
            this.Location = new Point(0, 0);
            // The size must be set before InitializeComponents, since every position built there
            // is derived from base.Width and base.Height.
            this.Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);
            this.InitializeComponents();
        }

        public void AssignFonts()
        {
            // Display fonts are applied only after InitializeInputTextWidths has measured with the
            // temporary font from ResetFonts; the main title, subtitle, preview label and page
            // counter keep the fonts given to them at creation.
            this.m_higherPartTitle.Font = Globals.FontTextBoldTxt;
            this.m_higherPartSubtitle.Font = Globals.FontTextTxt;
            this.m_higherPartEntryField.Font = Globals.FontListItalicTxt;
            this.m_lowerPartTitle.Font = Globals.FontTextBoldTxt;
            this.m_lowerPartSubtitle.Font = Globals.FontTextTxt;
            this.m_lowerPartEntryField.Font = Globals.FontListItalicTxt;
        }

        public void CheckDefault()
        {
            // A stored value that is not the empty string replaces the field text; otherwise the
            // field keeps what it had, such as the placeholder.
            if (XmlData.SoftwareParams.Par[0].Startup_Info_1 != "")
            {
                this.m_higherPartEntryField.Text = XmlData.SoftwareParams.Par[0].Startup_Info_1;
            }
            if (XmlData.SoftwareParams.Par[0].Startup_Info_2 != "")
            {
                this.m_lowerPartEntryField.Text = XmlData.SoftwareParams.Par[0].Startup_Info_2;
            }
        }

        public void InitializeComponents()
        {
            // Order matters: InitializePreview places its row between the lower entry field and
            // the Next button, so the inputs and the navigation must exist first.
            this.InitializeInputScreen();
            this.InitializeTitles();
            this.InitializeInputs();
            this.InitializeNavigations();
            this.InitializePreview();
        }

        public void InitializeInputScreen()
        {
            this.m_inputScreen = new Step6_Input(this.m_wizard);
            this.m_inputScreen.Visible = false;
            // The input screen's buttons are only forwarded from here; applying or discarding its
            // text is left to handlers of InputApplyClicked and InputCancelClicked.
            this.m_inputScreen.ApplyClicked += new EventHandler(this.m_inputScreen_ApplyClicked);
            this.m_inputScreen.CancelClicked += new EventHandler(this.m_inputScreen_CancelClicked);
            this.m_wizard.GeneralTemplate.Add(this.m_inputScreen);
        }

        public void InitializeInputs()
        {
            this.m_higherPartTitle = new GText(XmlData.Get_String(0x7924));
            this.m_higherPartSubtitle = new GText(XmlData.Get_String(0x7925));
            // Both entry fields start with the same placeholder string; Save and
            // SendCurrentTextToInputScreen compare against it to tell untouched fields from real
            // text.
            this.m_higherPartEntryField = new GTextBox(XmlData.Get_String(0x7926));
            this.m_lowerPartTitle = new GText(XmlData.Get_String(0x7927));
            this.m_lowerPartSubtitle = new GText(XmlData.Get_String(0x7928));
            this.m_lowerPartEntryField = new GTextBox(XmlData.Get_String(0x7926));
            this.m_higherPartTitle.AutoSize = false;
            this.m_higherPartTitle.MultiLine = true;
            this.m_higherPartTitle.TextAlignment = GContentAlignment.MiddleRight;
            this.m_higherPartTitle.ForeColor = Globals.ColorText7;
            base.Add(this.m_higherPartTitle);
            this.m_higherPartSubtitle.AutoSize = false;
            this.m_higherPartSubtitle.MultiLine = true;
            this.m_higherPartSubtitle.TextAlignment = GContentAlignment.MiddleRight;
            this.m_higherPartSubtitle.ForeColor = Globals.ColorText7;
            base.Add(this.m_higherPartSubtitle);
            this.m_higherPartEntryField.AutoSize = false;
            this.m_higherPartEntryField.MultiLine = true;
            this.m_higherPartEntryField.BorderColor = Globals.ColorText7;
            this.m_higherPartEntryField.BorderStyle = BorderStyle.FixedSingle;
            this.m_higherPartEntryField.TextAlignment = GContentAlignment.MiddleRight;
            this.m_higherPartEntryField.ForeColor = Globals.ColorText7;
            // Passing true selects the upper field; the lower field's handler passes false.
            this.m_higherPartEntryField.Click += delegate (object sender, MouseEventArgs e) {
                this.GoToInput(sender, e, true);
            };
            base.Add(this.m_higherPartEntryField);
            this.m_lowerPartTitle.AutoSize = false;
            this.m_lowerPartTitle.MultiLine = true;
            this.m_lowerPartTitle.TextAlignment = GContentAlignment.MiddleRight;
            this.m_lowerPartTitle.ForeColor = Globals.ColorText7;
            base.Add(this.m_lowerPartTitle);
            this.m_lowerPartSubtitle.AutoSize = false;
            this.m_lowerPartSubtitle.MultiLine = true;
            this.m_lowerPartSubtitle.TextAlignment = GContentAlignment.MiddleRight;
            this.m_lowerPartSubtitle.ForeColor = Globals.ColorText7;
            base.Add(this.m_lowerPartSubtitle);
            this.m_lowerPartEntryField.AutoSize = false;
            this.m_lowerPartEntryField.MultiLine = true;
            this.m_lowerPartEntryField.BorderColor = Globals.ColorText7;
            this.m_lowerPartEntryField.BorderStyle = BorderStyle.FixedSingle;
            this.m_lowerPartEntryField.TextAlignment = GContentAlignment.MiddleRight;
            this.m_lowerPartEntryField.ForeColor = Globals.ColorText7;
            this.m_lowerPartEntryField.Click += delegate (object sender, MouseEventArgs e) {
                this.GoToInput(sender, e, false);
            };
            base.Add(this.m_lowerPartEntryField);
            // Sizes and positions depend on the texts just set, so they are computed last.
            this.InitializeInputTextWidths();
        }

        public void InitializeInputTextWidths()
        {
            // All six texts are measured in one shared 12 point serif font, so the column width
            // does not depend on the display fonts assigned afterwards.
            this.ResetFonts();
            // Both titles share the wider measured width plus a fixed margin. For example, titles
            // measuring 120 and 150 give a width of 195 for both.
            int width = Math.Max(this.GetTextWidth(this.m_higherPartTitle), this.GetTextWidth(this.m_lowerPartTitle)) + 0x2d;
            this.m_higherPartTitle.Width = width;
            this.m_higherPartTitle.Height = this.GetTextHeight(this.m_higherPartTitle);
            // The title column is centred on the first third of the page width. On a 900 by 600
            // canvas, a 195 wide title starts at x 300 - 97 = 203 and y 200 - 15 = 185.
            this.m_higherPartTitle.Location = new Point((base.Width / 3) - (this.m_higherPartTitle.Width / 2), (base.Height / 3) - 15);
            this.m_higherPartSubtitle.Width = this.m_higherPartTitle.Width;
            this.m_higherPartSubtitle.Height = this.GetTextHeight(this.m_higherPartSubtitle);
            this.m_higherPartSubtitle.Location = new Point(this.m_higherPartTitle.X, this.m_higherPartTitle.Bottom);
            this.m_higherPartEntryField.Width = 370;
            this.m_higherPartEntryField.Height = 70;
            // The entry field starts 20 pixels left of the title's right edge, so it overlaps the
            // right-aligned title column, and it shares the title's top.
            this.m_higherPartEntryField.Location = new Point(this.m_higherPartTitle.Right - 20, this.m_higherPartTitle.Y);
            this.m_lowerPartTitle.Width = width;
            this.m_lowerPartTitle.Height = this.GetTextHeight(this.m_lowerPartTitle);
            // The lower group reuses the upper title's X so both groups line up, and it sits 15
            // pixels above the vertical centre.
            this.m_lowerPartTitle.Location = new Point(this.m_higherPartTitle.X, (base.Height / 2) - 15);
            this.m_lowerPartSubtitle.Width = this.m_lowerPartTitle.Width;
            this.m_lowerPartSubtitle.Height = this.GetTextHeight(this.m_lowerPartSubtitle);
            this.m_lowerPartSubtitle.Location = new Point(this.m_lowerPartTitle.X, this.m_lowerPartTitle.Bottom);
            this.m_lowerPartEntryField.Width = 370;
            this.m_lowerPartEntryField.Height = 70;
            this.m_lowerPartEntryField.Location = new Point(this.m_lowerPartTitle.Right - 20, this.m_lowerPartTitle.Y);
            // The measuring font of ResetFonts is held by no text once AssignFonts has run.
            Font font = this.m_higherPartTitle.Font;
            this.AssignFonts();
            font.Dispose();
        }

        public void InitializeNavigations()
        {
            // Next takes three picture states from the wizard picture store; Previous below uses
            // one image for all states.
            var buttonStyle = new GButtonStyle {
                NormalImage = this.m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Normal),
                ClickedImage = this.m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Selected),
                DisabledImage = this.m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Disabled)
            };
            this.m_nextBtn = new GButton(buttonStyle);
            // Next starts 5 pixels right of centre and Previous ends 5 pixels left of it, leaving
            // a 10 pixel gap on the centre line. Previous needs its own width first, so it is
            // placed after construction.
            this.m_nextBtn.Location = new Point((base.Width / 2) + 5, 480);
            this.m_nextBtn.ImageAttributes = Bitmaps.ImageAttr;
            this.m_nextBtn.MarginLeft = 5;
            this.m_nextBtn.PushButton = true;
            this.m_nextBtn.Enable = true;
            this.m_nextBtn.Click += new MouseEventHandler(this.m_nextBtn_Click);
            base.Add(this.m_nextBtn);
            buttonStyle = new GButtonStyle {
                NormalImage = this.m_wizard.PrevStepButton,
                ClickedImage = this.m_wizard.PrevStepButton,
                DisabledImage = this.m_wizard.PrevStepButton
            };
            this.m_prevBtn = new GButton(buttonStyle);
            this.m_prevBtn.Location = new Point(((base.Width / 2) - this.m_prevBtn.Width) - 5, this.m_nextBtn.Y);
            this.m_prevBtn.ImageAttributes = Bitmaps.ImageAttr;
            this.m_prevBtn.MarginRight = 5;
            this.m_prevBtn.PushButton = true;
            this.m_prevBtn.Enable = true;
            this.m_prevBtn.Click += new MouseEventHandler(this.m_prevBtn_Click);
            base.Add(this.m_prevBtn);
            // The page counter is a fixed literal, centred in a box as wide as the Next button and
            // placed 20 pixels below the buttons.
            this.m_screenInfoTxt = new GText("6/12");
            this.m_screenInfoTxt.AutoSize = false;
            this.m_screenInfoTxt.Width = this.m_nextBtn.Width;
            this.m_screenInfoTxt.Height = 30;
            this.m_screenInfoTxt.Location = new Point((base.Width / 2) - (this.m_nextBtn.Width / 2), (this.m_nextBtn.Y + this.m_nextBtn.Height) + 20);
            this.m_screenInfoTxt.TextAlignment = GContentAlignment.TopCenter;
            this.m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
            this.m_screenInfoTxt.ForeColor = Globals.ColorText7;
            base.Add(this.m_screenInfoTxt);
        }

        public void InitializePreview()
        {
            this.m_eye = new GPictureBox();
            this.m_eye.Image = this.m_wizard.PreviewEye;
            this.m_preview = new GText(XmlData.Get_String(0x7929));
            this.m_preview.Font = Globals.FontTextTxt21;
            this.m_preview.BackColor = Globals.ColorText7;
            this.m_preview.ForeColor = Color.White;
            this.m_preview.TextAlignment = GContentAlignment.MiddleCenter;
            // The label gets 10 pixels beyond its measured text, and its height follows the eye
            // picture so the row is one picture tall.
            this.m_preview.Width = this.GetTextWidth(this.m_preview) + 10;
            this.m_preview.Height = this.m_eye.Height;
            this.m_horLayout.Add(this.m_eye);
            this.m_horLayout.Add(this.m_preview);
            this.m_horLayout.Width = this.m_eye.Width + this.m_preview.Width;
            // The row is centred across the page and, vertically, in the gap between the lower
            // entry field and the Next button. With the field bottom at 400, the button top at 480
            // and a 30 high eye, Y = 400 + (40 - 15) = 425, so the row fills 425 to 455.
            this.m_horLayout.Location = new Point((base.Width / 2) - (this.m_horLayout.Width / 2), this.m_lowerPartEntryField.Bottom + (((this.m_nextBtn.Top - this.m_lowerPartEntryField.Bottom) / 2) - (this.m_eye.Height / 2)));
            this.m_horLayout.Height = this.m_eye.Height;
            this.m_horLayout.Click += new MouseEventHandler(this.GoToPreview);
            base.Add(this.m_horLayout);
            // The preview panel is given the general template and the wizard, but it is added to
            // this canvas and starts hidden.
            this.m_panel = new Step6_PreviewPanel(this.m_wizard.GeneralTemplate, this.m_wizard);
            this.m_panel.BackClicked += new MouseEventHandler(this.m_panel_BackClicked);
            this.m_panel.Visible = false;
            base.Add(this.m_panel);
        }

        public void InitializeTitles()
        {
            this.m_title = new GText(XmlData.Get_String(0x7922));
            this.m_title.AutoSize = false;
            this.m_title.Width = 350;
            this.m_title.Height = 30;
            this.m_title.Location = new Point((base.Width / 2) - (this.m_title.Width / 2), 0x37);
            this.m_title.TextAlignment = GContentAlignment.TopCenter;
            this.m_title.Font = Globals.FontBigTextTxt;
            this.m_title.ForeColor = Globals.ColorText7;
            base.Add(this.m_title);
            this.m_subtitle = new GText(XmlData.Get_String(0x7923));
            this.m_subtitle.AutoSize = false;
            this.m_subtitle.MultiLine = true;
            this.m_subtitle.Width = 400;
            this.m_subtitle.Height = this.GetTextHeight(this.m_subtitle);
            // Placed 10 pixels under the title's bottom and centred on the page like the title.
            this.m_subtitle.Location = new Point((base.Width / 2) - (this.m_subtitle.Width / 2), (this.m_title.Y + this.m_title.Height) + 10);
            this.m_subtitle.TextAlignment = GContentAlignment.TopRight;
            this.m_subtitle.Font = Globals.FontTextTxt;
            this.m_subtitle.ForeColor = Globals.ColorText7;
            base.Add(this.m_subtitle);
        }

        public int GetTextHeight(GText text)
        {
            // Measures on a Graphics built from the general template image, so that image must
            // exist before any layout runs.
            Graphics graphics = Graphics.FromImage(this.m_wizard.GeneralTemplate.Image);
            SizeF textSize = graphics.MeasureString(text.Text, text.Font);
            graphics.Dispose();
            // Wrapping is estimated from the one-line width. Text measuring 250 by 20 in a 100
            // wide box gives 250 / 100 truncated to 2, plus 1, so 3 lines and a height of 60. Text
            // no wider than the box keeps its single line height.
            if (textSize.Width > text.Width)
            {
                int lineCount = ((int)(textSize.Width / text.Width)) + 1;
                return (int)(textSize.Height * lineCount);
            }
            return (int)textSize.Height;
        }

        public int GetTextWidth(GText text)
        {
            using (Graphics graphics = Graphics.FromImage(this.m_wizard.GeneralTemplate.Image))
            {
                // Returns the single-line width, truncated to whole pixels.
                return (int)graphics.MeasureString(text.Text, text.Font).Width;
            }
        }

        /// <summary>
        /// The input screen and this page swap visibility here and, in the other direction, in
        /// ShowInputScreen; the input screen's text box is hidden and shown separately through its
        /// own methods.
        /// </summary>
        public void HideInputScreen()
        {
            this.m_inputScreen.Visible = false;
            this.m_inputScreen.HideTextBox();
            this.Visible = true;
        }

        /// <summary>
        /// Each raiser does nothing when no handler is attached and passes this page as the sender.
        /// </summary>
        protected virtual void OnApplyClicked(EventArgs e)
        {
            if (this.InputApplyClicked != null)
            {
                this.InputApplyClicked(this, e);
            }
        }

        protected virtual void OnCancelClicked(EventArgs e)
        {
            if (this.InputCancelClicked != null)
            {
                this.InputCancelClicked(this, e);
            }
        }

        protected virtual void OnGoToInputClicked(EventArgs e)
        {
            if (this.GoToInputClicked != null)
            {
                this.GoToInputClicked(this, e);
            }
        }

        protected virtual void OnNextClicked(MouseEventArgs e)
        {
            if (this.NextClicked != null)
            {
                this.NextClicked(this, e);
            }
        }

        protected virtual void OnPrevClicked(MouseEventArgs e)
        {
            if (this.PrevClicked != null)
            {
                this.PrevClicked(this, e);
            }
        }

        public void ResetFonts()
        {
            // One new font instance is shared by all six controls. InitializeInputTextWidths takes
            // it back from the upper title and disposes it after AssignFonts, so each call creates
            // and frees exactly one.
            Font font = new Font(FontFamily.GenericSerif, 12f, FontStyle.Regular);
            this.m_higherPartTitle.Font = font;
            this.m_higherPartSubtitle.Font = font;
            this.m_higherPartEntryField.Font = font;
            this.m_lowerPartTitle.Font = font;
            this.m_lowerPartSubtitle.Font = font;
            this.m_lowerPartEntryField.Font = font;
        }

        public void Save()
        {
            // A field still holding the placeholder leaves the stored value as it was rather than
            // clearing it.
            if (!this.m_higherPartEntryField.Text.Equals(XmlData.Get_String(0x7926)))
            {
                XmlData.SoftwareParams.Par[0].Startup_Info_1 = this.m_higherPartEntryField.Text;
            }
            if (!this.m_lowerPartEntryField.Text.Equals(XmlData.Get_String(0x7926)))
            {
                XmlData.SoftwareParams.Par[0].Startup_Info_2 = this.m_lowerPartEntryField.Text;
            }
        }

        public void SendCurrentTextToInputScreen()
        {
            // A field showing the placeholder sends nothing, so the input screen keeps whatever
            // input it already holds.
            if (this.HigherPart)
            {
                if (!this.m_higherPartEntryField.Text.Equals(XmlData.Get_String(0x7926)))
                {
                    this.m_inputScreen.SetInput(this.m_higherPartEntryField.Text);
                }
            }
            else if (!this.m_lowerPartEntryField.Text.Equals(XmlData.Get_String(0x7926)))
            {
                this.m_inputScreen.SetInput(this.m_lowerPartEntryField.Text);
            }
        }

        public void SetTextFromInputScreen()
        {
            if (this.HigherPart)
            {
                // Whatever the input screen returns is copied unchanged into the field chosen by
                // HigherPart.
                this.m_higherPartEntryField.Text = this.m_inputScreen.GetInput();
            }
            else
            {
                this.m_lowerPartEntryField.Text = this.m_inputScreen.GetInput();
            }
        }

        public void ShowInputScreen()
        {
            // Hides this page first, then shows the input screen on the general template and its
            // text box.
            this.Visible = false;
            this.m_inputScreen.Visible = true;
            this.m_inputScreen.ShowTextBox();
        }

        public void UpdateAllTexts()
        {
            this.m_title.Text = XmlData.Get_String(0x7922);
            this.m_subtitle.Text = XmlData.Get_String(0x7923);
            this.m_higherPartTitle.Text = XmlData.Get_String(0x7924);
            this.m_higherPartSubtitle.Text = XmlData.Get_String(0x7925);
            // Both entry fields are reset to the placeholder in the current language, and
            // CheckDefault at the end puts stored values back, so text edited but not saved is
            // dropped.
            this.m_higherPartEntryField.Text = XmlData.Get_String(0x7926);
            this.m_lowerPartTitle.Text = XmlData.Get_String(0x7927);
            this.m_lowerPartSubtitle.Text = XmlData.Get_String(0x7928);
            this.m_lowerPartEntryField.Text = XmlData.Get_String(0x7926);
            this.m_preview.Text = XmlData.Get_String(0x7929);
            this.m_inputScreen.UpdateAllTexts();
            this.m_panel.UpdateAllTexts();
            // Re-measured because new language strings change the title widths and heights.
            this.InitializeInputTextWidths();
            // The preview label is remeasured, and its row takes the new width and is centred again.
            this.m_preview.Width = this.GetTextWidth(this.m_preview) + 10;
            this.m_horLayout.Width = this.m_eye.Width + this.m_preview.Width;
            // Only X changes; the row keeps the vertical position set in InitializePreview.
            this.m_horLayout.Location = new Point((base.Width / 2) - (this.m_horLayout.Width / 2), this.m_horLayout.Y);
            this.CheckDefault();
        }

        /// <summary>
        /// Passes straight to the input screen; this page keeps no keyboard state of its own.
        /// </summary>
        public void UpdateKeyboard()
        {
            this.m_inputScreen.UpdateKeyboard();
        }

        private void GoToInput(object sender, MouseEventArgs e, bool part)
        {
            // Recorded before the event is raised, so a handler calling
            // SendCurrentTextToInputScreen already sees the right field.
            this.HigherPart = part;
            this.OnGoToInputClicked(e);
        }

        private void GoToPreview(object sender, MouseEventArgs e)
        {
            // Showing the panel is followed by a refresh of the general template so that the
            // change is drawn.
            this.m_panel.Visible = true;
            this.m_wizard.GeneralTemplate.Refresh();
        }

        private void m_inputScreen_ApplyClicked(object sender, EventArgs e)
        {
            this.OnApplyClicked(e);
        }

        private void m_inputScreen_CancelClicked(object sender, EventArgs e)
        {
            this.OnCancelClicked(e);
        }

        private void m_nextBtn_Click(object sender, MouseEventArgs e)
        {
            // Saving first means NextClicked handlers already find both fields in the parameter
            // record.
            this.Save();
            this.OnNextClicked(e);
        }

        private void m_panel_BackClicked(object sender, MouseEventArgs e)
        {
            this.m_panel.Visible = false;
            this.m_wizard.GeneralTemplate.Refresh();
        }

        private void m_prevBtn_Click(object sender, MouseEventArgs e)
        {
            // Previous raises its event without saving, so edits stay only in the fields.
            this.OnPrevClicked(e);
        }

        /// <summary>
        /// Synchronized makes the add and remove accessors run under a lock on this instance, so
        /// subscriptions from several threads do not interleave.
        /// </summary>
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler GoToInputClicked;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler InputApplyClicked;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler InputCancelClicked;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event MouseEventHandler NextClicked;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event MouseEventHandler PrevClicked;
    }
}
