/*
 * Paints an NMES sub-window onto the template image and lets the user pick one of up to eleven
 * values on it. A caller first runs InitSubWindow, then passes the title, values, positions, curve
 * ID and marker state through Set_NMES_Data, and calls DrawFormElements to repaint. A repaint
 * draws the curve from XML coordinate rows or a bitmap, then the value labels. In Animation mode
 * it also draws one or two markers, and each marker's state moves one step per repaint. Clicking
 * an editable value sets SelectionIndex and raises NMES_SelectionIndex_Changed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using static Zalvibex.Globals;

namespace Zalvibex
{
  public class NMESWindow : SubWindow
  {
    #region Enums
    /// <summary>
    /// Chooses how labels in the upper area are drawn and whether markers are animated.
    /// </summary>
    public enum WindowType
    {
      /// <summary>
      /// Labels in the upper area get a square behind them, coloured by selection state.
      /// </summary>
      ExpertTimes,
      /// <summary>
      /// Labels get a background-coloured box behind them, and the channel markers are drawn.
      /// </summary>
      Animation
    }
    #endregion

    #region Variables

    public WindowType _WindowType;
    /// <summary>
    /// -1 means no curve. IDs 7 to 10 show the background bitmap, and any other ID draws lines from
    /// its XML coordinate rows.
    /// </summary>
    private int _NMES_Coordinates_ID = -1;
    private FormMain.Channel_ID _CH_ID;
    private bool _bALT_Sync_Selected;
    /// <summary>
    /// Taken from the first two coordinate rows when the last segment is scaled by _On2_Amplitude.
    /// </summary>
    private int Y_base = -1;
    private int Y_Top = -1;
    /// <summary>
    /// Animation runs only while this equals 5. Any other level resets both channels' marker state.
    /// </summary>
    private byte _CurrentLevel;

    /// <summary>
    /// The three arrays and _WindowContent are indexed together. Slot i holds position, editability
    /// and visibility of value i.
    /// </summary>
    private Point[] _ValuePositions = new Point[11];
    private bool[] _IsEditables = new bool[11];
    private bool[] _IsVisibles = new bool[11];

    /// <summary>
    /// Number of steps the marker has moved along its current segment. It runs from 0 up to the
    /// step count for its channel.
    /// </summary>
    private int Marker_Offset_CHA;
    private int Marker_Offset_CHB;
    private int _Nr_Of_Marker_Steps_CHA;
    private int _Nr_Of_Marker_Steps_CHB;

    /// <summary>
    /// Index of the coordinate segment the marker travels on. Segment n runs from row n to row n+1.
    /// </summary>
    private byte _Current_Marker_Position_CHA = 0;
    private byte _Current_Marker_Position_CHB = 0;
    // 255 means no segment has been read yet, so segment 0 is read like any other.
    private byte _Previous_Marker_Position_CHA = 255;
    private byte _Previous_Marker_Position_CHB = 255;

    /// <summary>
    /// Half the 10-pixel marker ellipse, subtracted so the ellipse is centred on the computed
    /// point.
    /// </summary>
    private byte Marker_Size = 5;
    /// <summary>
    /// Endpoints of the current channel A segment. They are cached and read again only when the
    /// segment index changes.
    /// </summary>
    private int X1_CHA;
    private int X2_CHA;
    private int Y1_CHA;
    private int Y2_CHA;
    private int X1_CHB;
    private int X2_CHB;
    private int Y1_CHB;
    private int Y2_CHB;

    private int _NrOfValues;

    /// <summary>
    /// Percentage height for the last curve segment; -1 leaves the curve as stored.
    /// </summary>
    private double _On2_Amplitude;

    #endregion

    #region Events

    public event System.EventHandler NMES_SelectionIndex_Changed;

    #endregion

    #region Methods

    public void InitSubWindow(bool Close_Button, WindowType WindowType)
    {
      // DrawFormElements runs with _NMES_Coordinates_ID still -1 and _NrOfValues still 0, so only
      // the frame and title appear until data is set.
      base.InitSubWindow(Close_Button);
      _WindowType = WindowType;
      SelectionIndex = -1;
      DrawFormElements();
    }

    /// <summary>
    /// Stores the data without repainting. Passing arrays longer than 11 makes CopyTo throw for the
    /// 11-slot arrays; shorter arrays leave the remaining slots as they were.
    /// </summary>
    public void Set_NMES_Data(FormMain.Channel_ID CH_ID, bool bALT_Sync_Selected, string Title, byte CurrentLevel, int NMES_Coordinates_ID, byte Marker_Position_CHA, byte Marker_Position_CHB, int Nr_Of_Marker_Steps_CHA, int Nr_Of_Marker_Steps_CHB, string Bmp, string[] Values, bool[] IsEditables, bool[] IsVisibles, Point[] ValuePositions, double On2_Amplitude, bool Enabled)
    {
      _CH_ID = CH_ID;
      _bALT_Sync_Selected = bALT_Sync_Selected;
      _Title = Title;
      _CurrentLevel = CurrentLevel;
      _NMES_Coordinates_ID = NMES_Coordinates_ID;
      _Current_Marker_Position_CHA = Marker_Position_CHA;
      _Current_Marker_Position_CHB = Marker_Position_CHB;
      _Nr_Of_Marker_Steps_CHA = Nr_Of_Marker_Steps_CHA;
      _Nr_Of_Marker_Steps_CHB = Nr_Of_Marker_Steps_CHB;
      _BackgroundBmp = Bitmaps.LoadPictureFromDisk(HelpPics + Bmp + ".jpg", true);

      Values.CopyTo(_WindowContent, 0);
      IsEditables.CopyTo(_IsEditables, 0);
      IsVisibles.CopyTo(_IsVisibles, 0);
      ValuePositions.CopyTo(_ValuePositions, 0);

      // Every repaint and click test walks all eleven slots, whatever lengths were passed in.
      _NrOfValues = 11;

      _On2_Amplitude = On2_Amplitude;
    }

    public override void DrawFormElements()
    {
      #region Fakes
      Graphics _TemporaryGraphics = Graphics.FromImage(SubWindowTemplate.Image);
      SolidBrush BrushText1;
      // The brushes of fixed colours are made once per redraw and disposed at its end.
      SolidBrush BrushColorText1 = new SolidBrush(ColorText1);
      SolidBrush BrushColorText4 = new SolidBrush(ColorText4);
      SolidBrush BrushBackground = new SolidBrush(ColorSubWindowBackground);
      #endregion

      #region Background
      BrushText1 = new SolidBrush(ColorText1);
      _TemporaryGraphics.DrawImage(Bitmaps.Window, 0, 0);
      #endregion

      #region Close Button

      if (_Close_Button == false)
      {
        _TemporaryGraphics.DrawImage(Bitmaps.Close_Hide, 440, 0);
      }

      #endregion

      #region Title

      _TemporaryGraphics.DrawString(_Title, FontListTxt, BrushColorText1, SubWindow_Title.X, SubWindow_Title.Y);

      #endregion

      #region Graphics

      int X1 = 0;
      int X2 = 0;
      int Y1 = 0;
      int Y2 = 0;

      // Curve IDs 7 to 10 show a picture instead of drawn lines, so Y1 stays 0 for the marker
      // calculation.
      if (_NMES_Coordinates_ID >= 7 && _NMES_Coordinates_ID <= 10)
      {
        _TemporaryGraphics.DrawImage(_BackgroundBmp, ClearSubWindow_Pos.X + 1, ClearSubWindow_Pos.Y);
      }
      else if (_NMES_Coordinates_ID != -1)
      {
        Pen _TemporaryPen = new Pen(ColorText1, 2);
        // Draws one line between each pair of neighbouring rows. With fewer than two rows, nothing
        // is drawn.
        for (int inx = 0; inx < XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows().Length - 1; inx++)
        {
          X1 = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[inx].X;
          X2 = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[inx + 1].X;
          Y1 = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[inx].Y;
          Y2 = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[inx + 1].Y;

          // The last segment is replaced by a flat line at a scaled height. With Y_base 200, Y_Top
          // 100 and amplitude 40, the line sits at 200 - 100*40/100 = 160, with a vertical drop to
          // 200 at its end.
          if ((_On2_Amplitude != -1) && (inx == XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows().Length - 2))
          {
            Y_base = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[0].Y;
            Y_Top = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[1].Y;

            Y1 = Y2 = Y_base - (int)((Y_base - Y_Top) * _On2_Amplitude / 100);
            _TemporaryGraphics.DrawLine(_TemporaryPen, X2, Y2, X2, Y_base);
          }
          _TemporaryGraphics.DrawLine(_TemporaryPen, X1, Y1, X2, Y2);

          // Curve 3 is drawn a second time, 90 pixels higher. The channel A marker uses the same
          // offset when alternate sync is selected.
          if (_NMES_Coordinates_ID == 3)
          {
            _TemporaryGraphics.DrawLine(_TemporaryPen, X1, Y1 - 90, X2, Y2 - 90);
          }
        }
        _TemporaryPen.Dispose();
      }

      #endregion

      #region Selection Background

      int i;
      int Width;
      int Height;

      for (i = 0; i < _NrOfValues; i++)
      {
        Width = (int)(_TemporaryGraphics.MeasureString(_WindowContent[i], FontListTxt).Width);
        Height = (int)(_TemporaryGraphics.MeasureString(_WindowContent[i], FontListTxt).Height);

        if (_IsVisibles[i])
        {
          // The previous brush is disposed before the next one is made, so at most one label brush
          // is alive. The last one is disposed at the end of the method.
          BrushText1.Dispose();
          if (_IsEditables[i])
          {
            if (SelectionIndex == i)
            {
              BrushText1 = new SolidBrush(ColorSubWindowTimeSelected);
            }
            else
            {
              BrushText1 = new SolidBrush(ColorSubWindowTime);
            }
          }
          else
          {
            BrushText1 = new SolidBrush(ColorSubWindowDisabled);
          }

          // Labels with Y below 200 get a box behind them; lower labels are drawn as plain text.
          if (_ValuePositions[i].Y < 200)
          {
            if (_WindowType == WindowType.ExpertTimes)
            {
              // A square NMES_Time_Width on each side, centred on the label's X.
              _TemporaryGraphics.FillRectangle(BrushText1, _ValuePositions[i].X - (NMES_Time_Width / 2), _ValuePositions[i].Y - Height + 6, NMES_Time_Width, NMES_Time_Width);
              _TemporaryGraphics.DrawString(_WindowContent[i], FontListTxt, BrushColorText4, _ValuePositions[i].X - (Width / 2), _ValuePositions[i].Y);
            }
            else
            {
              // Fills a box 2 pixels wider on each side than the text, to blank the curve behind
              // it.
              _TemporaryGraphics.FillRectangle(BrushBackground, _ValuePositions[i].X - (Width / 2) - 2, _ValuePositions[i].Y - 2, Width + 4, Height + 5);
              _TemporaryGraphics.DrawString(_WindowContent[i], FontListTxt, BrushColorText1, _ValuePositions[i].X - (Width / 2), _ValuePositions[i].Y);
            }
          }
          else
          {
            _TemporaryGraphics.DrawString(_WindowContent[i], FontListTxt, BrushColorText1, _ValuePositions[i].X - (Width / 2), _ValuePositions[i].Y);
          }
        }
      }

      #endregion

      #region Animation

      Point Animated_Marker_Position;
      if ((_NMES_Coordinates_ID != -1) && (_WindowType == WindowType.Animation))
      {
        // Hides the close button in Animation mode, whatever _Close_Button says.
        _TemporaryGraphics.DrawImage(Bitmaps.Close_Hide, 440, 0);

        if (_bALT_Sync_Selected)
        {
          // Y1 still holds the last segment's start Y from the curve loop. That is the scaled
          // height when an amplitude is set, which the marker follows on segment 3.
          Animated_Marker_Position = Calculate_Animated_Marker_Position_CHA(Y1);
          // X of 0 means no marker, so a point computed at exactly X 0 is not drawn either.
          if (Animated_Marker_Position.X != 0)
          {
            _TemporaryGraphics.FillEllipse(BrushColorText1, Animated_Marker_Position.X, Animated_Marker_Position.Y - 90, 10, 10);
          }

          Animated_Marker_Position = Calculate_Animated_Marker_Position_CHB(Y1);
          if (Animated_Marker_Position.X != 0)
          {
            _TemporaryGraphics.FillEllipse(BrushColorText1, Animated_Marker_Position.X, Animated_Marker_Position.Y, 10, 10);
          }
        }
        else
        {
          if (_CH_ID == FormMain.Channel_ID.CH_A)
          {
            Animated_Marker_Position = Calculate_Animated_Marker_Position_CHA(Y1);
            if (Animated_Marker_Position.X != 0)
            {
              _TemporaryGraphics.FillEllipse(BrushColorText1, Animated_Marker_Position.X, Animated_Marker_Position.Y, 10, 10);
            }
          }
          else if (_CH_ID == FormMain.Channel_ID.CH_B)
          {
            Animated_Marker_Position = Calculate_Animated_Marker_Position_CHB(Y1);
            if (Animated_Marker_Position.X != 0)
            {
              _TemporaryGraphics.FillEllipse(BrushColorText1, Animated_Marker_Position.X, Animated_Marker_Position.Y, 10, 10);
            }
          }
        }
      }

      #endregion

      SubWindowTemplate.Refresh();

      _TemporaryGraphics.Dispose();
      BrushText1.Dispose();
      BrushColorText1.Dispose();
      BrushColorText4.Dispose();
      BrushBackground.Dispose();
    }

    /// <summary>
    /// Moves the channel A marker one step along its current segment on each call and returns where
    /// to draw it. With X1 100, X2 160, 4 steps and offset 2, X is 100 + 2*60/4 - 5 = 125. Integer
    /// division runs after the multiplication.
    /// </summary>
    private Point Calculate_Animated_Marker_Position_CHA(int Han_Stim_Y)
    {
      Point Return_Point = new Point(0, 0);

      if (_CurrentLevel == 5)
      {
        // Only segments that have an end row are animated. Past the last one, (0,0) is returned.
        if (_Current_Marker_Position_CHA < XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows().Length - 1)
        {
          // When a new segment starts, the offset restarts from 0 and its endpoints are read once.
          if (_Current_Marker_Position_CHA != _Previous_Marker_Position_CHA)
          {
            Marker_Offset_CHA = 0;

            X1_CHA = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[_Current_Marker_Position_CHA].X;
            Y1_CHA = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[_Current_Marker_Position_CHA].Y;

            if (_Current_Marker_Position_CHA < XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows().Length)
            {
              X2_CHA = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[_Current_Marker_Position_CHA + 1].X;
              Y2_CHA = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[_Current_Marker_Position_CHA + 1].Y;
            }
            else
            {
              X2_CHA = X1_CHA;
              Y2_CHA = Y1_CHA;
            }
          }

          // With zero or negative steps, no point is produced and the previous index is not
          // updated, so the segment is read again next call.
          if (_Nr_Of_Marker_Steps_CHA > 0)
          {
            if (X1_CHA != X2_CHA)
            {
              Return_Point.X = X1_CHA + Marker_Offset_CHA * (X2_CHA - X1_CHA) / _Nr_Of_Marker_Steps_CHA - Marker_Size;
            }
            else
            {
              Return_Point.X = X1_CHA - Marker_Size;
            }

            // On segment 3 with an amplitude set, the marker follows the scaled flat line instead
            // of the stored rows.
            if (_On2_Amplitude != -1 && _Current_Marker_Position_CHA == 3)
            {
              Return_Point.Y = Han_Stim_Y - Marker_Size;
            }
            else if (Y1_CHA != Y2_CHA)
            {
              Return_Point.Y = Y1_CHA + Marker_Offset_CHA * (Y2_CHA - Y1_CHA) / _Nr_Of_Marker_Steps_CHA - Marker_Size;
            }
            else
            {
              Return_Point.Y = Y1_CHA - Marker_Size;
            }

            // The offset stops at the step count, so the marker rests at the segment end until a
            // new position is set.
            if (Marker_Offset_CHA < _Nr_Of_Marker_Steps_CHA)
            {
              Marker_Offset_CHA++;
            }
            _Previous_Marker_Position_CHA = _Current_Marker_Position_CHA;
          }
        }
      }
      else
      {
        _Previous_Marker_Position_CHA = 255;
        _Current_Marker_Position_CHA = 0;
        Marker_Offset_CHA = 0;
      }
      return Return_Point;
    }

    /// <summary>
    /// Same stepping as channel A, using channel B's own offset, segment cache and positions.
    /// </summary>
    private Point Calculate_Animated_Marker_Position_CHB(int Han_Stim_Y)
    {
      Point Return_Point = new Point(0, 0);

      if (_CurrentLevel == 5)
      {
        if (_Current_Marker_Position_CHB < XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows().Length - 1)
        {
          if (_Current_Marker_Position_CHB != _Previous_Marker_Position_CHB)
          {
            Marker_Offset_CHB = 0;

            X1_CHB = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[_Current_Marker_Position_CHB].X;
            Y1_CHB = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[_Current_Marker_Position_CHB].Y;

            if (_Current_Marker_Position_CHB < XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows().Length)
            {
              X2_CHB = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[_Current_Marker_Position_CHB + 1].X;
              Y2_CHB = XmlData.XMLNMESCoordinates.NMES.FindByID(_NMES_Coordinates_ID).GetLineCoordinatesRows()[_Current_Marker_Position_CHB + 1].Y;
            }
            else
            {
              X2_CHB = X1_CHB;
              Y2_CHB = Y1_CHB;
            }
          }

          if (_Nr_Of_Marker_Steps_CHB > 0)
          {
            if (X1_CHB != X2_CHB)
            {
              Return_Point.X = X1_CHB + Marker_Offset_CHB * (X2_CHB - X1_CHB) / _Nr_Of_Marker_Steps_CHB - Marker_Size;
            }
            else
            {
              Return_Point.X = X1_CHB - Marker_Size;
            }

            if (_On2_Amplitude != -1 && _Current_Marker_Position_CHB == 3)
            {
              Return_Point.Y = Han_Stim_Y - Marker_Size;
            }
            else if (Y1_CHB != Y2_CHB)
            {
              Return_Point.Y = Y1_CHB + Marker_Offset_CHB * (Y2_CHB - Y1_CHB) / _Nr_Of_Marker_Steps_CHB - Marker_Size;
            }
            else
            {
              Return_Point.Y = Y1_CHB - Marker_Size;
            }

            if (Marker_Offset_CHB < _Nr_Of_Marker_Steps_CHB)
            {
              Marker_Offset_CHB++;
            }
            _Previous_Marker_Position_CHB = _Current_Marker_Position_CHB;
          }
        }
      }
      else
      {
        _Previous_Marker_Position_CHB = 255;
        _Current_Marker_Position_CHB = 0;
        Marker_Offset_CHB = 0;
      }
      return Return_Point;
    }

    public override void DeselectEvent()
    {
      // A handler must be attached before this runs, since the event is raised directly.
      NMES_SelectionIndex_Changed(this, EventArgs.Empty);
    }

    public override void SubWindowTemplate_MouseDown(object sender, MouseEventArgs e)
    {
      base.SubWindowTemplate_MouseDown(sender, e);

      #region Version 3.7

      for (int i = 0; i < _NrOfValues; i++)
      {
        // The hit box spans 20 pixels either side of the value and from 10 above to 30 below its
        // Y. Only visible, editable values respond. When boxes overlap, the last matching index
        // wins, and the event fires once per match.
        if ((e.X > (_ValuePositions[i].X - 20)) && (e.X < (_ValuePositions[i].X + 20)) && (e.Y > (_ValuePositions[i].Y - 10)) && (e.Y < (_ValuePositions[i].Y + 30)) && _IsVisibles[i] && _IsEditables[i])
        {
          SelectionIndex = i;
          NMES_SelectionIndex_Changed(this, EventArgs.Empty);
        }
      }

      #endregion
    }

    #endregion
  }
}
