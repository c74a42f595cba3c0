using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// The program memory of a channel.
    /// </summary>
    public class FormMemory : UserControl
    {
        public enum States { LoadState, SaveState }

        private Channel ThisChannel;
        private FormMain FormMain;
        public States State;

        public FormMemory(Channel ThisChannel, FormMain FormMain)
        {
            this.ThisChannel = ThisChannel;
            this.FormMain = FormMain;
            Size = new Size(800, Globals.FormGeneral_Height);
            Visible = false;
        }

        public void InitMemoryForm(States State)
        {
            this.State = State;
        }

        public void ShowMemory()
        {
            Show();
            BringToFront();
        }
    }
}
