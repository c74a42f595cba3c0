using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// The vacuum accessory's bar on the treatment screen: the pump, the channels that treat with
    /// vacuum electrodes, the pressure and the water warning. It shows while the accessory is
    /// detected and the selected channel is on an electrotherapy treatment. A paused channel has
    /// its vacuum reduced after a delay.
    /// </summary>
    public class FormVaco : UserControl
    {
        #region VARIABLES

        public PictureBox VacoTemplate;
        public bool Pump_ON;
        public bool CHA_VAC;
        public bool CHB_VAC;

        private FormMain FormMain;
        private Rectangle PumpButton = new Rectangle(150, 3, 90, 28);
        private Rectangle CHAButton = new Rectangle(245, 3, 50, 28);
        private Rectangle CHBButton = new Rectangle(300, 3, 50, 28);
        private Rectangle MinusButton = new Rectangle(360, 3, 28, 28);
        private Rectangle PlusButton = new Rectangle(444, 3, 28, 28);

        /// <summary>
        /// Pressure in mbar: the first set level, and the reduced one of that level.
        /// </summary>
        private const int PRESSURE = 300;
        private const int PRESSURE_REDUCED = 100;
        private const int PRESSURE_STEP = 50;
        /// <summary>
        /// The level the user set; a reduction comes back to it.
        /// </summary>
        private int Pressure_Set = PRESSURE;
        /// <summary>
        /// Seconds a paused channel keeps its full vacuum.
        /// </summary>
        private const int REDUCE_DELAY = 30;
        private System.Threading.Timer[] ReduceTimers = new System.Threading.Timer[2];

        #endregion

        public FormVaco(FormMain FormMain)
        {
            this.FormMain = FormMain;
            Bounds = new Rectangle(308, Globals.FormGeneral_Pos.Y + 336, 480, 34);
            Visible = false;
            VacoTemplate = FormMain.AddTemplate(this, new Rectangle(0, 0, Width, Height), VacoTemplate_MouseDown);
            FormMain.VACMod.CurrentVacParameters.Pressure = PRESSURE;
        }

        #region METHODS

        /// <summary>
        /// Shows or hides the bar for the selected channel's treatment and draws it.
        /// </summary>
        public void DrawLevel_1()
        {
            Channel CH = FormMain.SelectedChannel;
            bool Shown = FormMain.VACMod.VAC_Detected && CH != null && CH.Current_Menu == FormMain.MenuType.Treatment && !FormMain.bLevel_6 &&
                (CH.SelectedTherapyType == Channel.TherapyTypes.ET || FormMain.bCO_Selected);
            Visible = Shown;
            if (!Shown)
                return;
            BringToFront();

            Graphics g = Graphics.FromImage(VacoTemplate.Image);
            g.Clear(Globals.ColorOutputWindow);
            SolidBrush TextBrush = new SolidBrush(Globals.ColorText1);
            if (FormMain.VACMod.CurrentVacStatus.H2O)
            {
                g.FillRectangle(new SolidBrush(Globals.Color_LA), 0, 0, 145, Height);
                g.DrawString(XmlData.Get_String(6013), Globals.FontTextBoldTxt, new SolidBrush(Globals.ColorText4), new RectangleF(2, 0, 143, Height));
            }
            else
                g.DrawString(XmlData.Get_String(3148), Globals.FontTextBoldTxt, TextBrush, 6, 9);
            FormMain.DrawButton(g, PumpButton, FormMain.VACMod.CurrentVacStatus.Pump ? "ON" : "OFF", Globals.FontTextBoldTxt, Pump_ON);
            FormMain.DrawButton(g, CHAButton, "A", Globals.FontTextBoldTxt, CHA_VAC);
            FormMain.DrawButton(g, CHBButton, "B", Globals.FontTextBoldTxt, CHB_VAC);
            FormMain.DrawButton(g, MinusButton, "-", Globals.FontTextBoldTxt, false);
            FormMain.DrawButton(g, PlusButton, "+", Globals.FontTextBoldTxt, false);
            string Pressure = FormMain.VACMod.CurrentVacParameters.Pressure.ToString();
            // The dashboard look shows the pressure as a bar between the buttons.
            if (XmlData.SoftwareParams.Par[0].Vaco_Dashboard)
            {
                g.FillRectangle(new SolidBrush(Globals.Color_ET_Dark), 394, 26, 44, 6);
                g.FillRectangle(new SolidBrush(Globals.Color_ET_Light), 394, 26, 44 * FormMain.VACMod.CurrentVacParameters.Pressure / 600, 6);
            }
            g.DrawString(Pressure, Globals.FontTextTxt, TextBrush, 416 - g.MeasureString(Pressure, Globals.FontTextTxt).Width / 2, 8);
            g.Dispose();
            VacoTemplate.Refresh();
        }

        /// <summary>
        /// The pump runs while it is switched on for a channel that treats with vacuum; water in
        /// the unit stops it.
        /// </summary>
        public void Update_Pump_Status()
        {
            // Only the last wish counts: a start still pending is not followed by an older stop.
            bool Run = Pump_ON && (CHA_VAC && Treats(FormMain.Channel_A) || CHB_VAC && Treats(FormMain.Channel_B)) && !FormMain.VACMod.CurrentVacStatus.H2O;
            FormMain.VACMod.bStart_Pump = Run;
            FormMain.VACMod.bStop_Pump = !Run;
        }

        /// <summary>
        /// A channel on an electrotherapy or combination, or the partner of an alternating or
        /// synchronous one, may treat with vacuum.
        /// </summary>
        private bool Treats(Channel CH)
        {
            return CH.SelectedTherapyType == Channel.TherapyTypes.ET || CH.SelectedTherapyType == Channel.TherapyTypes.CO || FormMain.bALT_Sync_Selected;
        }

        /// <summary>
        /// Follows the module's status: the water flag stops the pump and sounds the alarm; the
        /// bar shows the pump and the pressure as they change.
        /// </summary>
        public void Handle_Vaco_Status()
        {
            VacoModule VAC = FormMain.VACMod;
            VacoModule.VacStatus Status = VAC.CurrentVacStatus;
            Sounds.Loop_Wav_4_H2O = Status.H2O;
            if (Status.H2O != VAC.PreviousVacStatus.H2O)
                Update_Pump_Status();
            if (!Status.Equals(VAC.PreviousVacStatus) || VAC.CurrentVacParameters.Pressure != VAC.PreviousVacParameters.Pressure)
            {
                VAC.PreviousVacStatus = Status;
                VAC.PreviousVacParameters = VAC.CurrentVacParameters;
                DrawLevel_1();
            }
        }

        /// <summary>
        /// A channel starts: its full vacuum comes back and no reduction is pending.
        /// </summary>
        public void Disable_VacoReduce_Delay(FormMain.Channel_ID ID)
        {
            if (ReduceTimers[(int)ID] != null)
            {
                ReduceTimers[(int)ID].Dispose();
                ReduceTimers[(int)ID] = null;
            }
            Channel CH = ID == FormMain.Channel_ID.CH_A ? FormMain.Channel_A : FormMain.Channel_B;
            if (CH.FormTreatment.Handle_Warnings.bVacoReduced)
            {
                CH.FormTreatment.Handle_Warnings.bVacoReduced = false;
                Set_Pressure(Pressure_Set);
            }
        }

        /// <summary>
        /// A channel paused with vacuum on: its vacuum is reduced after the delay.
        /// </summary>
        public void Handle_Pump_At_Level4(FormMain.Channel_ID ID)
        {
            if (!Pump_ON || !(ID == FormMain.Channel_ID.CH_A ? CHA_VAC : CHB_VAC))
                return;
            Channel CH = ID == FormMain.Channel_ID.CH_A ? FormMain.Channel_A : FormMain.Channel_B;
            ReduceTimers[(int)ID] = new System.Threading.Timer(delegate (object State)
            {
                CH.FormTreatment.Handle_Warnings.bVacoReduced = true;
                Set_Pressure(Pressure_Set * PRESSURE_REDUCED / PRESSURE);
            }, null, REDUCE_DELAY * 1000, System.Threading.Timeout.Infinite);
        }

        private void Set_Pressure(int Pressure)
        {
            FormMain.VACMod.CurrentVacParameters.Pressure = Pressure;
            FormMain.VACMod.bSet_Parameters = true;
        }

        private void VacoTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            if (PumpButton.Contains(e.Location))
                Pump_ON = !Pump_ON;
            else if (CHAButton.Contains(e.Location))
                CHA_VAC = !CHA_VAC;
            else if (CHBButton.Contains(e.Location))
                CHB_VAC = !CHB_VAC;
            else if (MinusButton.Contains(e.Location))
                Set_Pressure(Pressure_Set = Math.Max(PRESSURE_STEP, Pressure_Set - PRESSURE_STEP));
            else if (PlusButton.Contains(e.Location))
                Set_Pressure(Pressure_Set = Math.Min(600, Pressure_Set + PRESSURE_STEP));
            else
                return;
            Update_Pump_Status();
            FormMain.Update_Treatment_Vaco_Status(Pump_ON && CHA_VAC, Pump_ON && CHB_VAC);
            DrawLevel_1();
        }

        #endregion
    }
}
