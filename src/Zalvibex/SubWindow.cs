using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// Base of the treatment screen's sub windows (help, info, electrode placement, NMES curve,
    /// S-D curve, vector, diagnostics results, laser key). Each draws into SubWindowTemplate's
    /// image; a touch in the close area at the top right hides the window.
    /// </summary>
    public class SubWindow : UserControl
    {
        public PictureBox SubWindowTemplate;
        public string _Title = "";
        public string[] _WindowContent = new string[16];
        public Bitmap _BackgroundBmp = new Bitmap(1, 1);
        public bool _Close_Button;
        /// <summary>
        /// The selected value of the window, -1 if none.
        /// </summary>
        public int SelectionIndex = -1;

        /// <summary>
        /// Creates the template in the size of the window frame; derived windows resize it after
        /// this call.
        /// </summary>
        public virtual void InitSubWindow(bool Close_Button)
        {
            _Close_Button = Close_Button;
            if (SubWindowTemplate == null)
            {
                SubWindowTemplate = new PictureBox();
                SubWindowTemplate.MouseDown += new MouseEventHandler(SubWindowTemplate_MouseDown);
                Controls.Add(SubWindowTemplate);
            }
            SubWindowTemplate.Location = new Point(0, 0);
            SubWindowTemplate.Size = Bitmaps.Window.Size;
            SubWindowTemplate.Image = new Bitmap(SubWindowTemplate.Width, SubWindowTemplate.Height);
            Size = SubWindowTemplate.Size;
        }

        public virtual void DrawFormElements()
        {
        }

        public virtual void SubWindowTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.X > 440 && e.Y < 30)
                Hide();
        }

        /// <summary>
        /// Called when the selected value loses its selection.
        /// </summary>
        public virtual void DeselectEvent()
        {
        }
    }
}
