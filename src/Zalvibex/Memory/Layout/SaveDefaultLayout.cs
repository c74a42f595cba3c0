/*
 * A screen panel, placed at the level-2 position and sized to the work area, stacks a title and
 * one memory row of the Default program type in a vertical layout, with Apply and Cancel buttons
 * at the bottom left. Callers pass in a Program through Show or the DefaultProgram setter. Both
 * store it and run OnProgramChanged, which loads it into the memory row, matches the title width
 * to the row and raises ProgramChanged. Button clicks are passed on as ApplyClicked and
 * CancelClicked. ProgramID, ProgramName and ProgramType are read from the memory row, and
 * WaveDetails from the stored program.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GLib;
using GLib.UI;
using GLib.UI.Layout;



namespace Zalvibex.Memory.Layout
{

  public class SaveDefaultLayout : GCanvas
  {
    #region Constructor

    public SaveDefaultLayout()
    {
      Location = new System.Drawing.Point(Globals.Level2_Pos.X, Globals.Level2_Pos.Y);
      Size = Globals.WorkScreenSize;

      // This call must come after Size is set, because it uses Width and Height to size the layout
      // and place the buttons.
      InitializeComponents();
    }
    #endregion

    #region Methods

    private void InitializeComponents()
    {
      m_vertLayout.Width = Width;
      Add(m_vertLayout);

      m_title1.Text = XmlData.Get_String(XmlData.Str_Idx.Save_as_Default);
      m_title1.Height = 20;
      m_title1.MarginTop = 10;
      m_title1.MarginBottom = 10;
      m_title1.Font = Globals.FontListTxt;
      m_title1.ForeColor = Globals.ColorText1;
      m_title1.TextAlignment = GContentAlignment.MiddleLeft;

      m_vertLayout.Add(m_title1);

      m_defaultMemory.DrawTopLine = true;
      m_vertLayout.Add(m_defaultMemory);

      // initialize Apply button
      GButtonStyle buttonStyle = new GButtonStyle();
      buttonStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage(@"Apply", Bitmaps.PictureStates.Normal);
      buttonStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage(@"Apply", Bitmaps.PictureStates.Selected);
      buttonStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage(@"Apply", Bitmaps.PictureStates.Disabled);

      m_apply = new GButton(buttonStyle);
      m_apply.X = 10;
      // Places the button 10 pixels above the bottom edge; for example, a Height of 400 and a
      // button height of 40 give Y = 350.
      m_apply.Y = Height - m_apply.Height - 10;
      m_apply.PushButton = true;
      m_apply.Click += new MouseEventHandler(Apply_Click);
      Add(m_apply);

      // initialize Cancel button
      buttonStyle.NormalImage = Bitmaps.MemoryPicDb.GetImage(@"Cancel", Bitmaps.PictureStates.Normal);
      buttonStyle.ClickedImage = Bitmaps.MemoryPicDb.GetImage(@"Cancel", Bitmaps.PictureStates.Selected);
      buttonStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage(@"Cancel", Bitmaps.PictureStates.Disabled);

      m_cancel = new GButton(buttonStyle);
      // Cancel sits to the right of Apply with a 10-pixel gap, so X = 10 + Apply width + 10.
      m_cancel.X = 10 + m_apply.Width + 10;
      m_cancel.Y = Height - m_cancel.Height - 10;
      m_cancel.PushButton = true;
      m_cancel.Click += new MouseEventHandler(Cancel_Click);
      Add(m_cancel);

      // The title takes the memory row's width here and again in OnProgramChanged, after a program
      // is loaded into the row.
      m_title1.Width = m_defaultMemory.Width;

    }

    private void Apply_Click(Object sender, MouseEventArgs e)
    {
      OnApplyClicked(e);
    }

    private void Cancel_Click(Object sender, MouseEventArgs e)
    {
      OnCancelClicked(e);
    }

    /// <summary>
    /// Stores the program and refreshes before showing the panel; with a null program the row keeps
    /// its old content and no ProgramChanged event is raised.
    /// </summary>
    public void Show(Program program)
    {
      m_defaultProgram = program;
      OnProgramChanged(new EventArgs());
      Visible = true;
    }


    public void Hide()
    {
      Visible = false;
    }

    #endregion Methods

    #region Events

    public event EventHandler ProgramChanged;
    protected virtual void OnProgramChanged(EventArgs e)
    {
      // null before first set
      if (null == m_defaultProgram)
      {
        // Returning here skips both the row update and the event, so subscribers are only notified
        // when a program is present.
        return;
      }

      // update layout with program
      m_defaultMemory.Program = m_defaultProgram;

      m_title1.Width = m_defaultMemory.Width;

      // call delegates on subscribing functions
      if (null != ProgramChanged)
      {
        ProgramChanged(this, e);
      }
    }


    public event EventHandler ApplyClicked;
    protected virtual void OnApplyClicked(EventArgs e)
    {
      // call delegates on subscribing functions
      if (null != ApplyClicked)
      {
        ApplyClicked(this, e);
      }
    }


    public event EventHandler CancelClicked;
    protected virtual void OnCancelClicked(EventArgs e)
    {
      // call delegates on subscribing functions
      if (null != CancelClicked)
      {
        CancelClicked(this, e);
      }
    }

    public override void OnSizeChanged(EventArgs e)
    {
      // call parent function
      base.OnSizeChanged(e);

      // Only the vertical layout follows resizes; the buttons keep the positions computed at
      // construction.
      m_vertLayout.Width = this.Width;
   }

    #endregion Events

    #region Properties

    public Program DefaultProgram
    {
      set
      {
        m_defaultProgram = value;
        OnProgramChanged(new EventArgs());
      }
      get
      {
        return m_defaultProgram;
      }
    }

    public uint ProgramID
    {
      get
      {
        // The row's ID is cast to uint for callers.
        return (uint)m_defaultMemory.ProgramID;
      }
    }

    public string ProgramName
    {
      get
      {
        return m_defaultMemory.ProgramName;
      }
    }

    public XmlData.CustomProgramTypes ProgramType
    {
      get
      {
        return m_defaultMemory.ProgramType;
      }
    }

    public string WaveDetails
    {
      get
      {
        if (null == m_defaultProgram)
        {
          // Without a stored program there are no details to report, so null is returned instead
          // of dereferencing.
          return null;
        }
        return m_defaultProgram.WaveDetails;
      }
    }

    #endregion Properties

    #region Attributes

    private GButton m_apply;
    private GButton m_cancel;

    private Program m_defaultProgram;

    private GVLayout m_vertLayout = new GVLayout();
    private GText m_title1 = new GText();
    private MemoryRowLayout m_defaultMemory = new MemoryRowLayout(0, XmlData.CustomProgramTypes.Default, false);
    #endregion Attributes

  }// End of class SaveDefaultLayout

}// End of namespace Zalvibex.Memory.Layout
