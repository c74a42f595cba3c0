/*
 * Builds the closing wizard step: a canvas the size of the step view that shows a localized title,
 * two info texts, an image and Previous/Finish buttons. Controls are created in a set order
 * because each one's position is computed from the bounds of controls made before it. Clicks on
 * the two buttons are raised again as the PrevClicked and FinishClicked events, with this layout
 * as sender. UpdateAllTexts reloads every string and resizes the buttons, because their widths
 * come from the measured text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GLib;
using GLib.UI;
using GLib.UI.Layout;

namespace Zalvibex.Wizard
{
    public class CongratulationsLayout : GCanvas, IWizardLayout
    {
        /// <summary>
        /// Supplies the congratulations image and the template image used to measure text, so it
        /// must be assigned before InitializeComponents runs.
        /// </summary>
        private FormWizard m_wizard;
        private GText m_title;
        private GText m_info1;
        private GText m_info2;
        private GPictureBox m_img;

        private GText m_finishBtn;
        private GText m_prevBtn;

        public event MouseEventHandler PrevClicked;
        public event MouseEventHandler FinishClicked;

        #region INITIALIZING METHODS
        //----------------------------------------------------------------------------------------
        // CONSTRUCTOR
        public CongratulationsLayout(FormWizard wizard)
        {
            m_wizard = wizard;

            this.Location = new Point(0, 0);
            this.Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);
            // Runs after Size is set, since every centering formula below reads this.Width.
            InitializeComponents();
        }

        //----------------------------------------------------------------------------------------
        // Initialize components
        public void InitializeComponents()
        {
            // The order matters: the info texts are placed under m_title.Bottom, and the image
            // reads both m_info2.Bottom and m_prevBtn.Y.
            InitializeTitle();
            InitializeInfo();
            InitializeNavigations();

            m_img = new GPictureBox();
            m_img.Image = m_wizard.CongratulationsImg;
            // Centers the image horizontally, and vertically on the midpoint of the gap between
            // m_info2 and the buttons, raised by 10. For example, with m_info2.Bottom 300,
            // m_prevBtn.Y 480 and m_img.Height 100, Y is 300 - 10 + 90 - 50 = 330.
            m_img.Location = new Point((this.Width/2) - (m_img.Width/2),
                (m_info2.Bottom - 10 + (m_prevBtn.Y - m_info2.Bottom)/2) - (m_img.Height/2));
            this.Add(m_img);
        }

        //----------------------------------------------------------------------------------------
        // Initialize title
        public void InitializeTitle()
        {
            m_title = new GText(XmlData.Get_String(31057));
            m_title.AutoSize = false;
            m_title.Width = 350;
            m_title.Height = 50;
            // Centering uses integer division: with a canvas 800 wide and a control 350 wide, X is
            // 400 - 175 = 225.
            m_title.Location = new Point((this.Width/2) - (m_title.Width/2), 100);
            m_title.TextAlignment = GContentAlignment.MiddleCenter;
            m_title.Font = Globals.FontUltraBigTextTxt;
            m_title.ForeColor = Globals.ColorText7;

            this.Add(m_title);
        }

        //----------------------------------------------------------------------------------------
        // Initialize info texts
        public void InitializeInfo()
        {
            m_info1 = new GText(XmlData.Get_String(31062));
            m_info1.AutoSize = false;
            m_info1.Width = 350;
            m_info1.Height = 30;
            m_info1.Location = new Point((this.Width / 2) - (m_info1.Width / 2), m_title.Bottom + 10);
            m_info1.TextAlignment = GContentAlignment.MiddleCenter;
            m_info1.Font = Globals.FontTextTxt;
            m_info1.ForeColor = Globals.ColorText7;

            this.Add(m_info1);
          
            m_info2 = new GText(XmlData.Get_String(31064));
            // Multi-line with top alignment, so longer text wraps inside the fixed 470 by 50 box
            // instead of being centered vertically.
            m_info2.MultiLine = true;
            m_info2.AutoSize = false;
            m_info2.Width = 470;
            m_info2.Height = 50;
            m_info2.Location = new Point((this.Width / 2) - (m_info2.Width / 2), m_info1.Bottom + 30);
            m_info2.TextAlignment = GContentAlignment.TopCenter;
            m_info2.Font = Globals.FontTextTxt;
            m_info2.ForeColor = Globals.ColorText7;

            this.Add(m_info2);
        }

        //----------------------------------------------------------------------------------------
        // Initialize navigation buttons
        public void InitializeNavigations()
        {
            m_finishBtn = new GText(XmlData.Get_String(31058));
            m_finishBtn.AutoSize = false;
            m_finishBtn.TextAlignment = GContentAlignment.MiddleCenter;
            m_finishBtn.Font = Globals.FontTextTxt21;
            m_finishBtn.ForeColor = Color.White;
            m_finishBtn.BackColor = Globals.ColorText7;
            // Adds 30 pixels of padding to the measured text. The width is held here and assigned
            // only after the Previous text is measured, so both buttons can share it.
            int finishButtonWidth = GetTextWidth(m_finishBtn) + 30;
            m_finishBtn.Height = 40;
            // The left edge sits 5 pixels right of center, and the Previous button ends 5 pixels
            // left of it, which leaves a 10 pixel gap.
            m_finishBtn.Location = new Point((this.Width / 2) + 5, 480);
            m_finishBtn.Enable = true;
            m_finishBtn.Click += new MouseEventHandler(m_finishBtn_Click);

            this.Add(m_finishBtn);

            m_prevBtn = new GText(XmlData.Get_String(31055));
            m_prevBtn.AutoSize = false;
            m_prevBtn.TextAlignment = GContentAlignment.MiddleCenter;
            m_prevBtn.Font = Globals.FontTextTxt21;
            m_prevBtn.ForeColor = Color.White;
            m_prevBtn.BackColor = Globals.ColorText7;
            int prevButtonWidth = GetTextWidth(m_prevBtn) + 30;
            // Both buttons get the larger width. For example, texts of 60 and 80 pixels give 90
            // and 110, so both buttons become 110 wide.
            m_prevBtn.Width = Math.Max(finishButtonWidth, prevButtonWidth);
            m_finishBtn.Width = Math.Max(finishButtonWidth, prevButtonWidth); ;
            m_prevBtn.Height = 40;
            // X can be computed only once the width is known. Y copies the Finish button so the
            // two stay on one row.
            m_prevBtn.Location = new Point((this.Width / 2) - (m_prevBtn.Width) - 5, m_finishBtn.Y);
            m_prevBtn.Enable = true;
            m_prevBtn.Click += new MouseEventHandler(m_prevBtn_Click);

            this.Add(m_prevBtn);
        }

        #endregion



        #region EVENTHANDLING METHODS

        // Get text width in pixels
        public int GetTextWidth(GText text)
        {
            // Measures against a Graphics built from the wizard's template image and truncates the
            // result to whole pixels. The Graphics is disposed before returning.
            Graphics g = Graphics.FromImage(m_wizard.GeneralTemplate.Image);
            int width = (int)(g.MeasureString(text.Text, text.Font).Width);
            g.Dispose();
            return width;
        }

        //----------------------------------------------------------------------------------------
        // Previous clicked
        private void m_prevBtn_Click(object sender, MouseEventArgs e)
        {
            OnPrevClicked(e);
        }
        
        //----------------------------------------------------------------------------------------
        // Finish clicked
        private void m_finishBtn_Click(object sender, MouseEventArgs e)
        {
            OnFinishClicked(e);
        }

        //---------------------------------------------------------------
        // OnPrevClicked
        protected virtual void OnPrevClicked(MouseEventArgs e)
        {
            // With no subscribers the delegate is null, so the click is dropped.
            if (PrevClicked != null)
                PrevClicked(this, e);
        }

        //---------------------------------------------------------------
        // OnFinishClicked
        protected virtual void OnFinishClicked(MouseEventArgs e)
        {
            if (FinishClicked != null)
                FinishClicked(this, e);
        }

        #endregion

        //----------------------------------------------------------------------------------------
        // Update all texts
        public void UpdateAllTexts()
        {
            // Uses the same string IDs as initialization, so after a language change the control
            // texts match a freshly built layout.
            m_title.Text = XmlData.Get_String(31057);
            m_info1.Text = XmlData.Get_String(31062);
            m_info2.Text = XmlData.Get_String(31064);
            m_finishBtn.Text = XmlData.Get_String(31058);
            m_prevBtn.Text = XmlData.Get_String(31055);
            int finishButtonWidth = GetTextWidth(m_finishBtn) + 30;
            int prevButtonWidth = GetTextWidth(m_prevBtn) + 30;
            m_prevBtn.Width = Math.Max(finishButtonWidth, prevButtonWidth);
            m_finishBtn.Width = Math.Max(finishButtonWidth, prevButtonWidth); ;
            // Only the Previous button moves, because its X depends on its width. The Finish
            // button's left edge is fixed at center + 5, and the image and text boxes keep their
            // original positions.
            m_prevBtn.Location = new Point((this.Width / 2) - (m_prevBtn.Width) - 5, m_finishBtn.Y);
        }
    }
}
