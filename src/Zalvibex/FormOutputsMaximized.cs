/*
 * Covers the screen below Globals.FormGeneral_Pos with a hidden panel that is split into two
 * 400-pixel-wide halves, each a template picture from FormMain.AddTemplate. A press on either half
 * tells FormMain to select channel A or channel B.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// Both outputs enlarged over the menus (level 6); a touch on an output selects its channel.
    /// </summary>
    public class FormOutputsMaximized : UserControl
    {
        public PictureBox OutputCHA;
        public PictureBox OutputCHB;

        private FormMain FormMain;

        public FormOutputsMaximized(FormMain FormMain)
        {
            this.FormMain = FormMain;
            // With FormGeneral_Pos at (0, 40), the panel is 800 x 560 and reaches the bottom of
            // the 600-pixel screen.
            Bounds = new Rectangle(Globals.FormGeneral_Pos, new Size(800, 600 - Globals.FormGeneral_Pos.Y));
            Visible = false;
            OutputCHA = FormMain.AddTemplate(this, new Rectangle(0, 0, 400, Height), Output_MouseDown);
            OutputCHB = FormMain.AddTemplate(this, new Rectangle(400, 0, 400, Height), Output_MouseDown);
        }

        private void Output_MouseDown(object sender, MouseEventArgs e)
        {
            // Any sender other than OutputCHA selects channel B.
            FormMain.Select_Channel(sender == OutputCHA ? FormMain.Channel_A : FormMain.Channel_B);
        }
    }
}
