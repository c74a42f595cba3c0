/*
 * A sub window that shows a bitmap, up to eight lines of text, a centred title and optional
 * previous and next buttons. Callers set the data with Set_ETPL_Data and then call
 * DrawFormElements to paint it onto the inherited SubWindowTemplate image. A click on a shown
 * button stores 0 or 1 in SelectionIndex and raises ETPL_SelectionIndex_Changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    public class ETPLWindow : SubWindow
    {
        private Bitmap _ETPL = new Bitmap(1, 1);
        private bool _Prev = false;
        private bool _Next = false;

        public event EventHandler ETPL_SelectionIndex_Changed;

        public void Set_ETPL_Data(string Title, string[] WindowContent, Bitmap ETPL, bool Prev, bool Next)
        {
            _Title = Title;
            // Copies into the existing inherited array, so it must be at least as long as
            // WindowContent or CopyTo throws; slots past the new array's length keep their earlier
            // values.
            WindowContent.CopyTo(_WindowContent, 0);
            // Only the reference is stored, so the caller's bitmap is the one drawn later.
            _ETPL = ETPL;
            _Prev = Prev;
            _Next = Next;
        }

        public override void DrawFormElements()
        {
            Graphics G1 = Graphics.FromImage(SubWindowTemplate.Image);
            SolidBrush blackBrush = new SolidBrush(Globals.ColorText1);

            G1.DrawImage(Bitmaps.Window, 0, 0);

            using (SolidBrush Background = new SolidBrush(Globals.ColorSubWindowBackground))
                G1.FillRectangle(Background, Globals.ClearSubWindow_Pos.X, Globals.ClearSubWindow_Pos.Y, Globals.ClearSubWindow_Width, Globals.ClearSubWindow_Height);

            G1.DrawImage(_ETPL, Globals.ETPL_Pos.X, Globals.ETPL_Pos.Y);
            // The text is wrapped inside a 270 by 200 pixel box that starts at
            // SubWindow_Text_Right.
            G1.DrawString(Prepare_EP_String(), Globals.FontTextTxt, blackBrush, new RectangleF(Globals.SubWindow_Text_Right.X, Globals.SubWindow_Text_Right.Y, 270.0f, 200.0f));

            // Button images are loaded from disk on every redraw.
            if (_Next) { G1.DrawImage(Bitmaps.LoadPictureFromDisk("Pics_SubWindow\\Button_Next.jpg", false), 430, 200); }
            if (_Prev) { G1.DrawImage(Bitmaps.LoadPictureFromDisk("Pics_SubWindow\\Button_Prev.jpg", false), 230, 200); }

            // Centres the title on x = 340; a title 100 pixels wide starts at x = 290.
            G1.DrawString(_Title, Globals.FontListTxt, blackBrush, 340 - (G1.MeasureString(_Title, Globals.FontListTxt).Width / 2), 205);

            SubWindowTemplate.Refresh();
            G1.Dispose();
            blackBrush.Dispose();
        }

        /// <summary>
        /// Joins slots 0 to 7 of _WindowContent, skipping nulls, into one line per entry, each
        /// ending with CRLF. Line breaks inside an entry become spaces, and a single Replace pass
        /// halves runs of spaces, so four spaces become two.
        /// </summary>
        private string Prepare_EP_String()
        {
            string Output = "";
            for (int i = 0; i < 8; i++)
            {
                if (_WindowContent[i] != null)
                {
                    string Entry = _WindowContent[i];
                    Entry = Entry.Replace("\r\n", " ");
                    Entry = Entry.Replace("  ", " ");
                    Output += Entry;
                    Output += "\r\n";
                }
            }
            return (Output);
        }

        public override void SubWindowTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            base.SubWindowTemplate_MouseDown(sender, e);

            // Only clicks below y = 190 on a shown button count. x between 200 and 300 is the
            // previous button (index 0), and x above 400 is the next button (index 1).
            if (e.Y > 190)
            {
                if (_Prev && e.X > 200 && e.X < 300)
                {
                    SelectionIndex = 0;
                    // The event is invoked directly, so a handler must be attached before the
                    // first click on a button.
                    ETPL_SelectionIndex_Changed(this, EventArgs.Empty);
                }

                // The x ranges of the two buttons do not overlap, so one click selects at most one
                // of them.
                if (_Next && e.X > 400)
                {
                    SelectionIndex = 1;
                    ETPL_SelectionIndex_Changed(this, EventArgs.Empty);
                }
            }
        }
    }
}
