/*
 * Sub-window that paints a result panel onto its template image. InitSubWindow runs the base
 * setup, clears the image to white and then calls DrawFormElements, which draws the window bitmap,
 * the close icon, the title and three content lines, then refreshes the template.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Zalvibex
{
    public class DiagResultWindow : SubWindow
    {
        /// <summary>
        /// Starts at -1, as do AQ and CHR, while RH_PulseTime starts at 0.
        /// </summary>
        public double RH = -1;
        public double RH_PulseTime ;
        public double AQ = -1;
        public double CHR = -1;

        public override void InitSubWindow(bool Close_Button)
        {
            base.InitSubWindow(Close_Button);
            Graphics Gr = Graphics.FromImage(SubWindowTemplate.Image);
            Brush WhiteBrush = new SolidBrush(Color.White);
            Gr.FillRectangle(WhiteBrush, 0, 0, SubWindowTemplate.Width, SubWindowTemplate.Height);
            WhiteBrush.Dispose();
            Gr.Dispose();
            DrawFormElements();
        }

        public override void DrawFormElements()
        {
            Graphics Gr = Graphics.FromImage(SubWindowTemplate.Image);
            Gr.DrawImage(Bitmaps.Window, 0, 0);

            SolidBrush b = new SolidBrush(Globals.ColorText1);
            Gr.DrawImage(Bitmaps.Close_Hide, 440, 0);
            Gr.DrawString(_Title, Globals.FontListTxt, b, Globals.SubWindow_Title.X, Globals.SubWindow_Title.Y);
            // Reads indexes 0 to 2, so _WindowContent needs at least three entries before this
            // runs.
            Gr.DrawString(_WindowContent[0], Globals.FontTextTxt, b, Globals.Rheobase_Line_1.X, Globals.Rheobase_Line_1.Y);
            Gr.DrawString(_WindowContent[1], Globals.FontTextTxt, b, Globals.Rheobase_Line_2.X, Globals.Rheobase_Line_2.Y);
            Gr.DrawString(_WindowContent[2], Globals.FontTextTxt, b, Globals.Rheobase_Line_3.X, Globals.Rheobase_Line_3.Y);

            SubWindowTemplate.Refresh();
            Gr.Dispose();
            b.Dispose();
        }

    }
}
