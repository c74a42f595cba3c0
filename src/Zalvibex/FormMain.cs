using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// The 800x600 main window: title bar, the selected channel's menu forms and the two outputs.
    /// </summary>
    public class FormMain : Form
    {
        public PictureBox OutputCHA;
        public PictureBox OutputCHB;

        public FormMain()
        {
            Globals.FormMain = this;
            Text = "Zalvibex";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = new Rectangle(0, 0, 800, 600);
            BackColor = Color.White;

            OutputCHA = CreateOutput(Globals.OutputCHA_Rect);
            OutputCHB = CreateOutput(Globals.OutputCHB_Rect);
        }

        private PictureBox CreateOutput(Rectangle bounds)
        {
            PictureBox box = new PictureBox();
            box.Bounds = bounds;
            box.Image = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(box.Image))
                g.Clear(Globals.ColorOutputWindow);
            Controls.Add(box);
            return box;
        }
    }
}
