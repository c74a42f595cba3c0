/*
 * Builds a white wizard panel that shows a sample layout: a bold heading with three fixed lines, a
 * second bold heading with three more, and a back button. Both headings come from XmlData and can
 * be reread through UpdateAllTexts, while the other lines are literals. Clicking the button raises
 * BackClicked on this panel and passes on the mouse arguments.
 */
using System.Drawing;
using GLib.UI;
using GLib.UI.Layout;
using System.Windows.Forms;

namespace Zalvibex.Wizard
{
    /// <summary>
    /// Last next step, gives preview of site.
    /// </summary>
    public class Step6_PreviewPanel : GPanel, IWizardLayout
    {
        /// <summary>
        /// Supplies the back button's image, so it must be set before InitializeBackButton runs,
        /// which the constructor ensures.
        /// </summary>
        FormWizard m_wizard;
        GText m_higherTitle;
        GText m_lowerTitle;
        GText m_higher1;
        GText m_higher2;
        GText m_higher3;
        GText m_lower1;
        GText m_lower2;
        GText m_lower3;
        GButton m_back;
        
        #region c'tors

        /// <summary>
		/// Constructor.
		/// </summary>
        public Step6_PreviewPanel(FenrobexBox master, FormWizard wizard)
			: base(master)
		{
            m_wizard = wizard;
            
            // Size is set before InitializeComponents because every text position and the button
            // position are computed from Width and Height.
            Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);
            Title = "Example";
           
            Location = new Point(0, 0);
            BackColor = Color.White;

            InitializeComponents();
        }
        #endregion

        public void InitializeComponents()
        {
            InitializeTexts();
            InitializeBackButton();
        }

        public void InitializeTexts()
        {
            m_higherTitle = new GText(XmlData.Get_String(31012));
            m_higherTitle.Font = Globals.FontTextBoldTxt;
            m_higherTitle.AutoSize = false;
            m_higherTitle.TextAlignment = GContentAlignment.MiddleLeft;
            m_higherTitle.ForeColor = Globals.ColorText7;
            // Each following line is placed at the Bottom of the one above and takes this title's
            // height of 20, so the block grows downward from a third of the panel height, with its
            // left edge at the horizontal middle. With a height of 300, the title spans 100 to 120
            // and the three lines start at 120, 140 and 160.
            m_higherTitle.Location = new Point(Width / 2, Height / 3);
            m_higherTitle.Height = 20;
            Add(m_higherTitle);

            m_higher1 = new GText("Welcome to the practice of <name>");
            m_higher1.Font = Globals.FontTextTxt;
            m_higher1.AutoSize = false;
            m_higher1.TextAlignment = GContentAlignment.MiddleLeft;
            m_higher1.ForeColor = Globals.ColorText7;
            m_higher1.Location = new Point(m_higherTitle.X, m_higherTitle.Bottom);
            m_higher1.Height = m_higherTitle.Height;
            Add(m_higher1);

            m_higher2 = new GText("< move a bit to get fit >");
            m_higher2.Font = Globals.FontTextTxt;
            m_higher2.AutoSize = false;
            m_higher2.TextAlignment = GContentAlignment.MiddleLeft;
            m_higher2.ForeColor = Globals.ColorText7;
            m_higher2.Location = new Point(m_higher1.X, m_higher1.Bottom);
            m_higher2.Height = m_higherTitle.Height;
            Add(m_higher2);

            m_higher3 = new GText("manual & sports physiotherapy");
            m_higher3.Font = Globals.FontTextTxt;
            m_higher3.AutoSize = false;
            m_higher3.TextAlignment = GContentAlignment.MiddleLeft;
            m_higher3.ForeColor = Globals.ColorText7;
            m_higher3.Location = new Point(m_higher2.X, m_higher2.Bottom);
            m_higher3.Height = m_higherTitle.Height;
            Add(m_higher3);

            m_lowerTitle = new GText(XmlData.Get_String(31015));
            m_lowerTitle.Font = Globals.FontTextBoldTxt;
            m_lowerTitle.AutoSize = false;
            m_lowerTitle.TextAlignment = GContentAlignment.MiddleLeft;
            m_lowerTitle.ForeColor = Globals.ColorText7;
            // The extra 10 pixels separate the two blocks, so with a height of 300 the lower title
            // starts at 190. The lower lines chain down from it in the same way.
            m_lowerTitle.Location = new Point(m_higherTitle.X, m_higher3.Bottom + 10);
            m_lowerTitle.Height = m_higherTitle.Height;
            Add(m_lowerTitle);

            m_lower1 = new GText("Mon till Fri: 9:00 - 20:30  Wed closed");
            m_lower1.Font = Globals.FontTextTxt;
            m_lower1.AutoSize = false;
            m_lower1.TextAlignment = GContentAlignment.MiddleLeft;
            m_lower1.ForeColor = Globals.ColorText7;
            m_lower1.Location = new Point(m_lowerTitle.X, m_lowerTitle.Bottom);
            m_lower1.Height = m_higherTitle.Height;
            Add(m_lower1);

            m_lower2 = new GText("Only after appointment");
            m_lower2.Font = Globals.FontTextTxt;
            m_lower2.AutoSize = false;
            m_lower2.TextAlignment = GContentAlignment.MiddleLeft;
            m_lower2.ForeColor = Globals.ColorText7;
            m_lower2.Location = new Point(m_lower1.X, m_lower1.Bottom);
            m_lower2.Height = m_higherTitle.Height;
            Add(m_lower2);

            m_lower3 = new GText("www.info@physio.example  012-345 678 90");
            m_lower3.Font = Globals.FontTextTxt;
            m_lower3.AutoSize = false;
            m_lower3.TextAlignment = GContentAlignment.MiddleLeft;
            m_lower3.ForeColor = Globals.ColorText7;
            m_lower3.Location = new Point(m_lower2.X, m_lower2.Bottom);
            m_lower3.Height = m_higherTitle.Height;
            Add(m_lower3);
        }

        public void InitializeBackButton()
        {
            // One image is used for the normal, clicked and disabled states, so the button looks
            // the same in each.
            m_back = new GButton(new GButtonStyle
                {
                    NormalImage = m_wizard.PrevStepButton,
                    ClickedImage = m_wizard.PrevStepButton,
                    DisabledImage = m_wizard.PrevStepButton,
                });
            // The button is centred using its own width, which must already be known from the
            // style. With a height of 300 its top is at 205.
            m_back.Location = 
                new Point(Width / 2 - m_back.Width / 2, Height * 3 / 4 - 20);
            m_back.ImageAttributes = Bitmaps.ImageAttr;
            m_back.PushButton = true;
            m_back.Enable = true;
            m_back.Click += m_back_Click;
            Add(m_back);
        }

        /// <summary>
        /// Forwards the click through OnBackClicked, so subscribers see this panel as the sender.
        /// </summary>
        void m_back_Click(object sender, MouseEventArgs e)
        {
            OnBackClicked(e);
        }

        #region Events

        public event MouseEventHandler BackClicked;
        protected virtual void OnBackClicked(MouseEventArgs e)
        {
            // With no subscriber, the click is ignored.
            if (BackClicked != null)
                BackClicked(this, e);
        }

        #endregion Events

        /// <summary>
        /// Only the two headings are reread from XmlData. The six fixed lines keep their text.
        /// </summary>
        public void UpdateAllTexts()
        {
            m_higherTitle.Text = XmlData.Get_String(31012);
            m_lowerTitle.Text = XmlData.Get_String(31015);
        }
    }
}
