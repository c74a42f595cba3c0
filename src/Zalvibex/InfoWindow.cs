/*
 * Draws an information sub-window onto SubWindowTemplate's image: the window bitmap, a cleared
 * content area and the title. Up to 16 content lines are then joined into one paragraph, which
 * DrawString wraps inside a 440 by 200 box placed 14 pixels below the text origin.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Zalvibex
{
    public class InfoWindow : SubWindow
    {
        public override void DrawFormElements()
        {
            Graphics g = Graphics.FromImage(SubWindowTemplate.Image);

            SolidBrush MyBrush = new SolidBrush(Globals.ColorText1);  // For text

            // Background ------------------------------------------------------------------------------
            g.DrawImage(Bitmaps.Window, 0, 0);

            // Delete areas ---------------------------------------------------------------------------
            using (SolidBrush Background = new SolidBrush(Globals.ColorSubWindowBackground))
                g.FillRectangle(Background, Globals.ClearSubWindow_Pos.X, Globals.ClearSubWindow_Pos.Y, Globals.ClearSubWindow_Width, Globals.ClearSubWindow_Height);

            // Draw Title -------------------------------------------------------------------------------
            g.DrawString(_Title, Globals.FontListTxt, MyBrush, Globals.SubWindow_Title.X, Globals.SubWindow_Title.Y);

            // Draw info text -------------------------------------------------------------------------
            g.DrawString(Prepare_Info_String(), Globals.FontTextTxt, MyBrush, new RectangleF(Globals.SubWindow_Text_Full.X, Globals.SubWindow_Text_Full.Y + 14, 440, 200));
            
            // The template is refreshed only after all drawing on its image is finished, so it
            // shows the complete window.
            SubWindowTemplate.Refresh();
            g.Dispose();
            MyBrush.Dispose();
        }

        private String Prepare_Info_String()
        {
            String TextToDisplay = "";
            // Null slots among the 16 are skipped. A slot that trims to empty still adds one
            // space, a slot holding only "-" adds nothing, and the result keeps a trailing space
            // unless its last line ends in a hyphen.
            for(Int32 i=0;i<16;i++)
            {
                if (_WindowContent[i] != null)
                {
                    String StringToAdd = _WindowContent[i];
                    StringToAdd = StringToAdd.Trim();
                    // A line ending in "-" is joined to the next without a space, others get a
                    // single space. For example "exam-" and "ple" give "example ".
                    StringToAdd = StringToAdd.EndsWith("-") ? StringToAdd.Substring(0, StringToAdd.Length - 1) : StringToAdd + " ";
                    TextToDisplay = TextToDisplay + StringToAdd;
                }
            }
            return TextToDisplay;
        }
    }
}
