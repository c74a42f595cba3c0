/*
 * Builds a wizard page where one of four therapy icons is chosen. Each icon sits above a circle
 * toggle button in a vertical layout, and clicking anywhere in a layout turns that toggle on and
 * all the others off. CheckDefault loads the initial choice from
 * XmlData.SoftwareParams.Par[0].Ther_Icons. Save writes the index of the chosen toggle back to
 * that field, and it runs on Next before NextClicked is raised. InitializeComponents must create
 * the icons before the layouts and the layouts before CheckDefault, because each step indexes the
 * lists built by the previous one.
 */
namespace Zalvibex.Wizard
{
  using GLib.UI;
  using GLib.UI.Layout;
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Windows.Forms;

  public class Step5_TherapyIcon : GCanvas, IWizardLayout
  {
    #region Private Fields

    private FormWizard m_wizard;

    private GText m_title;
    private GText m_subtitle;

    /// <summary>
    /// m_vertLayoutList, m_imgs and m_toggleBtnList are parallel lists. Index i in each refers to
    /// the same icon (0 to 3), and that index is the value saved.
    /// </summary>
    private List<GVLayout> m_vertLayoutList;

    private List<GPictureBox> m_imgs;
    private List<GButton> m_toggleBtnList;

    private GButton m_nextBtn;
    private GText m_screenInfoTxt;
    private GButton m_prevBtn;

    /// <summary>
    /// Holds the index loaded in CheckDefault; it is not read anywhere else.
    /// </summary>
    private Int32 m_default;

    #endregion Private Fields

    #region Public Methods

    public Step5_TherapyIcon(FormWizard wizard)
    {
      m_wizard = wizard;

      this.Location = new Point(0, 0);
      // width 800, height 597
      this.Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);

      InitializeComponents();
    }

    public void InitializeComponents()
    {
      // make controls
      InitializeTitle();
      // Must run before InitializeLayouts, which reads m_imgs[i] and m_toggleBtnList[i] for i = 0
      // to 3.
      InitializeIcons();
      InitializeLayouts();
      InitializeNavigations();

      // Needs m_vertLayoutList, so it must come after InitializeLayouts.
      CheckDefault();
    }

    /// <summary>
    /// Initializes the title texts
    /// </summary>
    public void InitializeTitle()
    {
      m_title = new GText(XmlData.Get_String(31009));
      m_title.AutoSize = false;
      m_title.Width = 250;
      m_title.Height = 30;
      m_title.Location = new Point(this.Width / 2 - m_title.Width / 2, 55);
      m_title.TextAlignment = GContentAlignment.MiddleCenter;
      m_title.Font = Globals.FontBigTextTxt;
      m_title.ForeColor = Globals.ColorText7;
      this.Add(m_title);

      m_subtitle = new GText(XmlData.Get_String(31069));
      m_subtitle.AutoSize = false;
      m_subtitle.Width = 250;
      m_subtitle.Height = 20;
      // Places the subtitle 10 px below the bottom of the title.
      m_subtitle.Location = new Point(this.Width / 2 - m_subtitle.Width / 2, m_title.Y + m_title.Height + 10);
      m_subtitle.TextAlignment = GContentAlignment.MiddleCenter;
      m_subtitle.Font = Globals.FontTextTxt;
      m_subtitle.ForeColor = Globals.ColorText7;
      this.Add(m_subtitle);
    }

    public void InitializeLayouts()
    {
      m_vertLayoutList = new List<GVLayout>();

      // The count of four is fixed, so m_imgs and m_toggleBtnList must each hold at least four
      // entries.
      for (int i = 0; i < 4; i++)
      {
        GVLayout vertLayout = new GVLayout();
        vertLayout.Add(m_imgs[i]);
        vertLayout.Add(m_toggleBtnList[i]);
        // x = center + (i - 2) * w + (2i - 3) * 13, where w is the icon width. For center 400 this
        // gives i=0: 400-2w-39, i=1: 400-w-13, i=2: 413, i=3: 400+w+39. Each gap is 26 px, and the
        // middle gap straddles the center. The icon's bottom edge lands on the vertical center.
        vertLayout.Location = new Point(this.Width / 2 + (i - 2) * m_imgs[i].Width + (-3 + 2 * i) * 13, this.Height / 2 - m_imgs[i].Height);
        vertLayout.Width = m_imgs[i].Width;
        // Adds half a button height below the toggle as extra space inside the layout.
        vertLayout.Height = m_imgs[i].Height + m_toggleBtnList[i].Height + m_toggleBtnList[i].Height / 2;

        // All four layouts share one handler, which tells them apart by sender.
        vertLayout.Click += new System.Windows.Forms.MouseEventHandler(this.MenuItem_Click);

        m_vertLayoutList.Add(vertLayout);
        this.Add(vertLayout);                                                             // Add to layout
      }
    }

    public void InitializeIcons()
    {
      m_imgs = new List<GPictureBox>();
      GPictureBox imgIt1 = new GPictureBox();
      // The TherapyIcon_1 to _4 order fixes which stored index means which icon.
      imgIt1.Image = m_wizard.TherapyIcon_1;
      m_imgs.Add(imgIt1);

      GPictureBox imgIt2 = new GPictureBox();
      imgIt2.Image = m_wizard.TherapyIcon_2;
      m_imgs.Add(imgIt2);

      GPictureBox imgIt3 = new GPictureBox();
      imgIt3.Image = m_wizard.TherapyIcon_3;
      m_imgs.Add(imgIt3);

      GPictureBox imgIt4 = new GPictureBox();
      imgIt4.Image = m_wizard.TherapyIcon_4;
      m_imgs.Add(imgIt4);

      // Each toggle gets its own style object, all using the same circle images.
      m_toggleBtnList = new List<GButton>();
      {
        GButtonStyle bs = new GButtonStyle();
        {
          bs.NormalImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Normal);
          bs.ClickedImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Selected);
          bs.DisabledImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Disabled);
        }
        GButton btn1 = new GButton(bs);
        {
          btn1.MarginTop = 10;
          btn1.MarginLeft = 10;
        }
        m_toggleBtnList.Add(btn1);
      }
      {
        GButtonStyle bs = new GButtonStyle();
        {
          bs.NormalImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Normal);
          bs.ClickedImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Selected);
          bs.DisabledImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Disabled);
        }
        GButton btn2 = new GButton(bs);
        {
          btn2.MarginTop = 10;
          btn2.MarginLeft = 10;
        }
        m_toggleBtnList.Add(btn2);
      }
      {
        GButtonStyle bs = new GButtonStyle();
        {
          bs.NormalImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Normal);
          bs.ClickedImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Selected);
          bs.DisabledImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Disabled);
        }
        GButton btn3 = new GButton(bs);
        {
          btn3.MarginTop = 10;
          btn3.MarginLeft = 10;
        }
        m_toggleBtnList.Add(btn3);
      }
      {
        GButtonStyle bs = new GButtonStyle();
        {
          bs.NormalImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Normal);
          bs.ClickedImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Selected);
          bs.DisabledImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.Cirkel.ToString(), Bitmaps.PictureStates.Disabled);
        }
        GButton btn4 = new GButton(bs);
        {
          btn4.MarginTop = 10;
          btn4.MarginLeft = 10;
        }
        m_toggleBtnList.Add(btn4);
      }

      // Set buttonstates to radiobutton
      m_toggleBtnList.ForEach(button =>
      {
        button.ImageAttributes = Bitmaps.ImageAttr;
        // Exclusivity does not come from the buttons themselves; MenuItem_Click clears every State
        // before setting one.
        button.PushButton = false;
        button.Enable = true;
      });
    }

    /// <summary>
    /// Initializes the navigation buttons
    /// </summary>
    public void InitializeNavigations()
    {
      // create navigation buttons
      GButtonStyle nextBtnStyle = new GButtonStyle();
      {
        // Normal Image
        nextBtnStyle.NormalImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.NextStep.ToString(), Bitmaps.PictureStates.Normal);
        // Clicked Image
        nextBtnStyle.ClickedImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.NextStep.ToString(), Bitmaps.PictureStates.Selected);
        // Disabled Image
        nextBtnStyle.DisabledImage = m_wizard.WizardPicDB.GetImage(Bitmaps.PictureNames.NextStep.ToString(), Bitmaps.PictureStates.Disabled);
      }
      m_nextBtn = new GButton(nextBtnStyle);
      {
        // Uses the same placement rule as the other wizard pages: the left edge is 5 px right of
        // the center, on row y = 480.
        m_nextBtn.Location = new Point(this.Width / 2 + 5, 480);
        m_nextBtn.ImageAttributes = Bitmaps.ImageAttr;
        m_nextBtn.MarginLeft = 5;
        m_nextBtn.PushButton = true;                        // Use always enabled button
        m_nextBtn.Enable = true;
        m_nextBtn.Click += new MouseEventHandler(this.m_nextBtn_Click);
      }
      this.Add(m_nextBtn);

      GButtonStyle prevBtnStyle = new GButtonStyle();
      {
        // Normal Image
        prevBtnStyle.NormalImage = m_wizard.PrevStepButton;
        // Clicked Image
        prevBtnStyle.ClickedImage = m_wizard.PrevStepButton;
        // Disabled Image
        prevBtnStyle.DisabledImage = m_wizard.PrevStepButton;
      }
      m_prevBtn = new GButton(prevBtnStyle);
      {
        // No width is assigned to m_prevBtn, so this uses the width it has after construction from
        // its style.
        m_prevBtn.Location = new Point(this.Width / 2 - m_prevBtn.Width - 5, m_nextBtn.Y);
        m_prevBtn.ImageAttributes = Bitmaps.ImageAttr;
        m_prevBtn.MarginRight = 5;
        m_prevBtn.PushButton = true;                        // Use always enabled button
        m_prevBtn.Enable = true;
        m_prevBtn.Click += new MouseEventHandler(this.m_prevBtn_Click);
      }
      this.Add(m_prevBtn);

      // A literal step counter; UpdateAllTexts does not change it.
      m_screenInfoTxt = new GText("5/12");
      m_screenInfoTxt.AutoSize = false;
      m_screenInfoTxt.Width = m_nextBtn.Width;
      m_screenInfoTxt.Height = 30;
      // Centered on the page with the next button's width, 20 px below the bottom of the
      // navigation row.
      m_screenInfoTxt.Location = new Point(this.Width / 2 - m_nextBtn.Width / 2, m_nextBtn.Y + m_nextBtn.Height + 20);
      m_screenInfoTxt.TextAlignment = GContentAlignment.MiddleCenter;
      m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
      m_screenInfoTxt.ForeColor = Globals.ColorText7;
      this.Add(m_screenInfoTxt);
    }

    public void CheckDefault()
    {
      // load default last pressed button
      m_default = Convert.ToInt32(XmlData.SoftwareParams.Par[0].Ther_Icons);
      // The stored byte becomes a list index, so only 0 to 3 select a layout; a larger value makes
      // the List indexer throw. The event args are null because MenuItem_Click does not use them.
      MenuItem_Click(m_vertLayoutList[m_default], null);
    }

    public void Save()
    {
      // Find returns the first toggle whose State is on, and IndexOf turns it back into a
      // position. Example: with the third toggle on, as MenuItem_Click leaves it, btnNr = 2.
      int btnNr = m_toggleBtnList.IndexOf(m_toggleBtnList.Find(button => button.State == true));
      // Stored as a byte and read back as an int index in CheckDefault.
      XmlData.SoftwareParams.Par[0].Ther_Icons = Convert.ToByte(btnNr);
    }

    private void MenuItem_Click(Object sender, MouseEventArgs e)
    {
      // Clearing every toggle first leaves at most one on after the loop below.
      foreach (GButton btn in m_toggleBtnList)
      {
        btn.State = false;
      }

      // The sender must be a GVLayout; the layouts' Click events and CheckDefault both pass one.
      GVLayout menuItem = (GVLayout)sender;
      for (int i = 0; i < 4; i++)
      {
        // Matches the sender against the four layouts to find the index of the toggle to turn on.
        if (menuItem.Equals(m_vertLayoutList[i]))
        {
          m_toggleBtnList[i].State = true;
        }
      }

      // Redraws the shared template so the changed toggle states become visible.
      m_wizard.GeneralTemplate.Refresh();
    }

    private void m_prevBtn_Click(Object sender, System.Windows.Forms.MouseEventArgs e)
    {
      OnPrevClicked(e);
    }

    private void m_nextBtn_Click(Object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // Saving first means NextClicked subscribers already see the new Ther_Icons value.
      Save();
      OnNextClicked(e);
    }

    #endregion Public Methods

    #region Public Delegates

    public event MouseEventHandler PrevClicked;

    public event MouseEventHandler NextClicked;

    #endregion Public Delegates

    #region Protected Methods

    protected virtual void OnPrevClicked(MouseEventArgs e)
    {
      if (PrevClicked != null)
      {
        PrevClicked(this, e);
      }
    }

    protected virtual void OnNextClicked(MouseEventArgs e)
    {
      if (NextClicked != null)
      {
        NextClicked(this, e);
      }
    }

    #endregion Protected Methods

    /// <summary>
    /// Only the two texts are refreshed, because the navigation buttons are image-based and the
    /// step counter is a literal.
    /// </summary>
    public void UpdateAllTexts()
    {
      m_title.Text = XmlData.Get_String(31009);
      m_subtitle.Text = XmlData.Get_String(31069);
    }
  }
} //namespace
