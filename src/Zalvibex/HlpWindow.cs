/*
 * Draws a help sub-window made of a frame bitmap, a background fill, a title and a body. The body
 * joins the stored content lines into one string, which DrawString wraps inside a 440 by 200
 * rectangle.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    public class HlpWindow : SubWindow
    {
        public override void DrawFormElements()
        {
           // Everything is drawn into the template's image, not onto the screen; the Refresh call
           // afterwards shows it.
           Graphics grfx = Graphics.FromImage(SubWindowTemplate.Image);
           SolidBrush SolidBrushPen = new System.Drawing.SolidBrush(Globals.ColorText1);

           // Fenster Frame
           grfx.DrawImage(Bitmaps.Window, 0, 0);

           // Inhaltlicher Teil in Standardfarbe
            using (SolidBrush Background = new SolidBrush(Globals.ColorSubWindowBackground))
                grfx.FillRectangle(Background,
                                   Globals.ClearSubWindow_Pos.X, Globals.ClearSubWindow_Pos.Y,
                                   Globals.ClearSubWindow_Width, Globals.ClearSubWindow_Height);

           // SubWindow Titel
           grfx.DrawString(_Title, Globals.FontListTxt,
                                SolidBrushPen, Globals.SubWindow_Title.X,
                                               Globals.SubWindow_Title.Y);

           // Text
           grfx.DrawString(Prepare_Help_String(), Globals.FontTextTxt,
                                SolidBrushPen, new RectangleF(Globals.SubWindow_Text_Full.X,
                                                              Globals.SubWindow_Text_Full.Y + 14,
                                                              440, 200));

           // Refresh
           SubWindowTemplate.Refresh();

           // Dispose
           grfx.Dispose();
           SolidBrushPen.Dispose();
        }

        /// <summary>
        /// Joins the first 16 content slots, skipping null ones and trimming each. A line ending in
        /// a hyphen joins the next line with no space; any other line gets a trailing space. For
        /// example, "Laser-" and "diode" give "Laserdiode ", while "Laser" and "on" give "Laser on
        /// ".
        /// </summary>
        private string Prepare_Help_String()
        {
            string RetString = "";

            for (int i = 0; i < 16; i++)
            {
                if (_WindowContent[i] != null)
                {
                    string OutString = _WindowContent[i];

                    OutString = OutString.Trim();
                    // Only a hyphen at the very end is dropped, not one inside the line.
                    OutString = OutString.EndsWith("-") ? OutString.Substring(0, OutString.Length - 1) : OutString + " ";
                    RetString += OutString;
                }
            }

            return RetString;
        }
    }
}
