/*
 * Builds a fixed-size wizard page with four centered informational texts and two text-based
 * navigation controls placed side by side below them. Every string is loaded by number from
 * XmlData.Get_String, and UpdateAllTexts reloads the same numbers and re-sizes the controls.
 * Clicks on either control reach PrevClicked or NextClicked subscribers through the On… methods,
 * with the page as sender. m_wizard must be set before InitializeComponents runs, because
 * GetTextWidth draws on its GeneralTemplate image.
 */
namespace Zalvibex.Wizard
{
  using GLib.UI;
  using GLib.UI.Layout;
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  public class RegisterNewDeviceLayout : GCanvas, IWizardLayout
  {
    #region Private Fields

    /// <summary>
    /// Only used to reach GeneralTemplate.Image, on which GetTextWidth measures the button texts.
    /// </summary>
    private FormWizard m_wizard;

    private GText m_title;
    private GText m_infoURL;
    private GText m_info;
    private GText m_listTitle;
    private GText m_list;

    private GText m_nextBtn;
    private GText m_prevBtn;
    #endregion Private Fields

    #region Public Methods

    public RegisterNewDeviceLayout(FormWizard wizard)
    {
      m_wizard = wizard;

      this.Location = new Point(0, 0);
      // width 800, height 597
      this.Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);

      // Must run after m_wizard is assigned, since the button sizing inside it measures text
      // through the wizard.
      InitializeComponents();
    }

    public void InitializeComponents()
    {
      // Title comes first because InitializeInfo places m_infoURL relative to m_title.Bottom.
      InitializeTitle();
      InitializeInfo();
      InitializeNavigations();
    }

    /// <summary>
    /// Initializes the title texts
    /// </summary>
    public void InitializeTitle()
    {
      m_title = new GText(XmlData.Get_String(31054));
      m_title.AutoSize = false;
      m_title.Width = 350;
      m_title.Height = 30;
      // Horizontal centering: with the 800 px width noted in the constructor, x = 400 - 175 = 225.
      m_title.Location = new Point(this.Width / 2 - m_title.Width / 2, 55);
      m_title.TextAlignment = GContentAlignment.MiddleCenter;
      m_title.Font = Globals.FontBigTextTxt;
      m_title.ForeColor = Globals.ColorText7;
      this.Add(m_title);
    }

    public void InitializeInfo()
    {
      m_infoURL = new GText(XmlData.Get_String(31061));
      m_infoURL.AutoSize = false;
      m_infoURL.Width = 350;
      m_infoURL.Height = 20;
      // Sits 70 px below the title, and m_info is stacked directly under it with no gap.
      m_infoURL.Location = new Point(this.Width / 2 - m_infoURL.Width / 2, m_title.Bottom + 70);
      m_infoURL.TextAlignment = GContentAlignment.MiddleCenter;
      m_infoURL.Font = Globals.FontTextBoldTxt23;
      m_infoURL.ForeColor = Globals.ColorText7;
      this.Add(m_infoURL);

      m_info = new GText(XmlData.Get_String(31067));
      m_info.AutoSize = false;
      m_info.Width = 350;
      m_info.Height = 20;
      m_info.Location = new Point(this.Width / 2 - m_info.Width / 2, m_infoURL.Bottom);
      m_info.TextAlignment = GContentAlignment.MiddleCenter;
      m_info.Font = Globals.FontTextTxt;
      m_info.ForeColor = Globals.ColorText7;
      this.Add(m_info);

      m_listTitle = new GText(XmlData.Get_String(31065));
      m_listTitle.AutoSize = false;
      m_listTitle.Width = 350;
      m_listTitle.Height = 20;
      // Placed from the page height rather than from the text above it: with height 597, y = 597 /
      // 2 - 30 = 298 - 30 = 268.
      m_listTitle.Location = new Point(this.Width / 2 - m_listTitle.Width / 2, this.Height / 2 - 30);
      m_listTitle.TextAlignment = GContentAlignment.MiddleCenter;
      m_listTitle.Font = Globals.FontTextBoldTxt;
      m_listTitle.ForeColor = Globals.ColorText7;
      this.Add(m_listTitle);

      m_list = new GText(XmlData.Get_String(31066));
      m_list.AutoSize = false;
      m_list.Width = 350;
      m_list.Height = 100;
      m_list.Location = new Point(this.Width / 2 - m_list.Width / 2, m_listTitle.Bottom + 10);
      // Top alignment keeps several lines of list text starting at the top of the 100 px box.
      m_list.TextAlignment = GContentAlignment.TopCenter;
      m_list.Font = Globals.FontTextTxt;
      m_list.ForeColor = Globals.ColorText7;
      this.Add(m_list);
    }

    /// <summary>
    /// Initializes the navigation buttons
    /// </summary>
    public void InitializeNavigations()
    {
      // create navigation buttons
      m_nextBtn = new GText(XmlData.Get_String(31056));
      m_nextBtn.AutoSize = false;
      m_nextBtn.TextAlignment = GContentAlignment.MiddleCenter;
      m_nextBtn.Font = Globals.FontTextTxt21;
      m_nextBtn.ForeColor = Color.White;
      m_nextBtn.BackColor = Globals.ColorText7;

      // Adds 30 px of padding to the measured text. The width is not assigned yet because it has
      // to match the previous button, which is measured below.
      int buttonWidthNext = GetTextWidth(m_nextBtn) + 30;

      m_nextBtn.Height = 40;
      // The left edge is 5 px right of the page center. The previous button's right edge ends 5 px
      // left of it, leaving a 10 px gap.
      m_nextBtn.Location = new Point(this.Width / 2 + 5, 480);
      m_nextBtn.Enable = true;
      m_nextBtn.Click += new MouseEventHandler(this.m_nextBtn_Click);
      this.Add(m_nextBtn);

      m_prevBtn = new GText(XmlData.Get_String(31055));
      m_prevBtn.AutoSize = false;
      m_prevBtn.TextAlignment = GContentAlignment.MiddleCenter;
      m_prevBtn.Font = Globals.FontTextTxt21;
      m_prevBtn.ForeColor = Color.White;
      m_prevBtn.BackColor = Globals.ColorText7;

      int buttonWidthPrev = GetTextWidth(m_prevBtn) + 30;

      // Both buttons take the wider of the two widths. Example: if next measures 60 and prev 80,
      // the padded widths are 90 and 110, so both become 110.
      m_prevBtn.Width = Math.Max(buttonWidthNext, buttonWidthPrev);
      m_nextBtn.Width = Math.Max(buttonWidthNext, buttonWidthPrev);
      m_prevBtn.Height = 40;
      // Must follow the width assignment. With width 110 on an 800 px page, x = 400 - 110 - 5 =
      // 285.
      m_prevBtn.Location = new Point(this.Width / 2 - m_prevBtn.Width - 5, m_nextBtn.Y);
      m_prevBtn.Enable = true;
      m_prevBtn.Click += new MouseEventHandler(this.m_prevBtn_Click);
      this.Add(m_prevBtn);
    }

    /// <summary>
    /// Measures the text by drawing on the template image. The result is truncated to whole pixels.
    /// </summary>
    public int GetTextWidth(GText text)
    {
      // A new Graphics is created for each call and disposed by the using block. The result
      // depends on the font and on the template image's drawing surface.
      using (Graphics g = Graphics.FromImage(m_wizard.GeneralTemplate.Image))
        return (int)g.MeasureString(text.Text, text.Font).Width;
    }

    private void m_prevBtn_Click(Object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // Re-raises through OnPrevClicked so subscribers receive this page, not the control, as
      // sender.
      OnPrevClicked(e);
    }

    private void m_nextBtn_Click(Object sender, System.Windows.Forms.MouseEventArgs e)
    {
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
      // With no subscribers the click is dropped silently; OnNextClicked below behaves the same
      // way.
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
    /// Reloads the same string numbers used at construction time. The new strings may have
    /// different lengths, so the buttons are measured again.
    /// </summary>
    public void UpdateAllTexts()
    {
      m_title.Text = XmlData.Get_String(31054);
      m_infoURL.Text = XmlData.Get_String(31061);
      m_info.Text = XmlData.Get_String(31067);
      m_listTitle.Text = XmlData.Get_String(31065);
      m_list.Text = XmlData.Get_String(31066);
      m_nextBtn.Text = XmlData.Get_String(31056);
      m_prevBtn.Text = XmlData.Get_String(31055);

      int buttonWidthNext = GetTextWidth(m_nextBtn) + 30;
      int buttonWidthPrev = GetTextWidth(m_prevBtn) + 30;

      m_prevBtn.Width = Math.Max(buttonWidthNext, buttonWidthPrev);
      m_nextBtn.Width = Math.Max(buttonWidthNext, buttonWidthPrev);
      // Only the previous button is moved, because its x depends on the shared width. The next
      // button's x depends only on the page center.
      m_prevBtn.Location = new Point(this.Width / 2 - m_prevBtn.Width - 5, m_nextBtn.Y);
    }
  }
} //namespace
