/*
 * Lets the user pick a new value for one entry of a ParameterStructure list. Edit_Parameter keeps
 * the list and index, starts EditedValue at the stored value, collects the option values whose
 * ParNr matches, then draws and shows the panel. DrawFormElements paints everything onto
 * ParamTemplate's image, formatting values through FormTreatment.ConstructParamValueString. Each
 * touch only changes EditedValue and redraws; the list passed in is never written here. OK hides
 * the panel and raises Value_Accepted, and the handler reads EditedValue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// The panel of the treatment screen that changes one parameter: minus and plus step the
    /// value between its limits, a parameter with options lists them, OK applies the value.
    /// </summary>
    public class FormParams : UserControl
    {
        #region TYPES

        /// <summary>
        /// One parameter of the treatment screen's lists. Element 0 also carries the list's
        /// length in NrOfPars.
        /// </summary>
        public struct ParameterStructure
        {
            public int ParNr;
            public double Value;
            public double Var_Min;
            public double Var_Max;
            public double Step;
            public int DpMode;
            public int Unit;
            /// <summary>
            /// String number of the parameter's name.
            /// </summary>
            public int StrNr;
            /// <summary>
            /// String number shown in place of the value where the value has no number (DpMode
            /// 56, parameter 144 at 0).
            /// </summary>
            public int REG12;
            public bool Enabled;
            public int NrOfPars;
        }

        public enum ValueType { Value, Min, Max }

        #endregion

        #region VARIABLES

        public PictureBox ParamTemplate;
        /// <summary>
        /// Raised by OK with the new value in EditedValue.
        /// </summary>
        public event EventHandler Value_Accepted;
        /// <summary>
        /// The value on show. It is reset from List[Index].Value by each Edit_Parameter call.
        /// </summary>
        public double EditedValue;

        private FormTreatment FormTreatment;
        private ParameterStructure[] List;
        private int Index;
        /// <summary>
        /// Empty means the parameter has no options, so it is stepped with minus and plus instead.
        /// </summary>
        private List<int> OptionValues = new List<int>();

        /// <summary>
        /// The same rectangles, in panel coordinates, are used to draw the buttons and to hit-test
        /// touches, so moving one moves both.
        /// </summary>
        private Rectangle MinusButton = new Rectangle(20, 150, 90, 60);
        private Rectangle PlusButton = new Rectangle(370, 150, 90, 60);
        private Rectangle OKButton = new Rectangle(195, 170, 90, 50);

        #endregion

        public FormParams(FormTreatment FormTreatment)
        {
            this.FormTreatment = FormTreatment;
            Size = Bitmaps.Window.Size;
            Visible = false;
            ParamTemplate = FormMain.AddTemplate(this, new Rectangle(0, 0, Width, Height), ParamTemplate_MouseDown);
        }

        /// <summary>
        /// Opens the panel on one parameter of a list.
        /// </summary>
        public void Edit_Parameter(ParameterStructure[] List, int Index)
        {
            this.List = List;
            this.Index = Index;
            // List stays null until this runs, so DrawFormElements and the touch handler need an
            // Edit_Parameter call first.
            EditedValue = List[Index].Value;
            OptionValues.Clear();
            foreach (Datafiles.SpecialParameters.OptionRow Row in XmlData.XMLSpecialParameters.Option.Rows)
                if (Row.ParNr == List[Index].ParNr)
                    OptionValues.Add(Row.Value);
            DrawFormElements();
            Show();
            BringToFront();
        }

        public void DrawFormElements()
        {
            Graphics g = Graphics.FromImage(ParamTemplate.Image);
            SolidBrush TextBrush = new SolidBrush(Globals.ColorText1);
            SolidBrush ButtonText = new SolidBrush(Globals.ColorText4);
            StringFormat Centered = new StringFormat();
            Centered.Alignment = StringAlignment.Center;
            Centered.LineAlignment = StringAlignment.Center;

            g.DrawImage(Bitmaps.Window, 0, 0);
            g.FillRectangle(new SolidBrush(Globals.ColorSubWindowBackground), Globals.ClearSubWindow_Pos.X, Globals.ClearSubWindow_Pos.Y, Globals.ClearSubWindow_Width, Globals.ClearSubWindow_Height);
            g.DrawString(XmlData.Get_String(List[Index].StrNr), Globals.FontListTxt, TextBrush, Globals.SubWindow_Title.X, Globals.SubWindow_Title.Y);

            // Cloning an array of structs copies the elements, so Shown can carry trial values
            // without touching the caller's list.
            ParameterStructure[] Shown = (ParameterStructure[])List.Clone();
            Shown[Index].Value = EditedValue;
            if (OptionValues.Count > 0)
            {
                // One touch field per option; the chosen one is marked.
                for (int i = 0; i < OptionValues.Count; i++)
                {
                    Rectangle r = OptionRect(i);
                    // The option is compared with EditedValue cut to an int, so a value of 2.7
                    // marks option 2.
                    g.FillRectangle(new SolidBrush(OptionValues[i] == (int)EditedValue ? Globals.ColorSelection : Globals.ColorButtonDisabled), r);
                    // The option's value is put into the copy so that ConstructParamValueString
                    // formats it exactly as that value would appear.
                    Shown[Index].Value = OptionValues[i];
                    g.DrawString(FormTreatment.ConstructParamValueString(Shown, Index, ValueType.Value), Globals.FontTextBoldTxt, ButtonText, r, Centered);
                }
            }
            else
            {
                g.DrawString(FormTreatment.ConstructParamValueString(Shown, Index, ValueType.Value), Globals.FontUltraBigTextTxt, TextBrush, new RectangleF(0, 45, Width, 70), Centered);
                // The limits are formatted from List, not Shown, because the Min and Max value
                // types do not depend on the value being edited.
                g.DrawString(FormTreatment.ConstructParamValueString(List, Index, ValueType.Min) + "  ...  " + FormTreatment.ConstructParamValueString(List, Index, ValueType.Max),
                    Globals.FontTextTxt, TextBrush, new RectangleF(0, 115, Width, 25), Centered);
                FormMain.DrawButton(g, MinusButton, "-", Globals.FontBigTextTxt, false);
                FormMain.DrawButton(g, PlusButton, "+", Globals.FontBigTextTxt, false);
            }
            FormMain.DrawButton(g, OKButton, "OK", Globals.FontBigTextTxt, false);

            g.Dispose();
            ParamTemplate.Refresh();
        }

        private Rectangle OptionRect(int i)
        {
            // Options fill three columns 150 px apart and rows 55 px apart. For example, i = 4
            // gives column 1, row 1, which is the rectangle (170, 105, 140, 45).
            return new Rectangle(20 + (i % 3) * 150, 50 + (i / 3) * 55, 140, 45);
        }

        private void ParamTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            ParameterStructure p = List[Index];
            // A step of zero or less is treated as 1, so minus and plus always move the value.
            double Step = p.Step > 0 ? p.Step : 1;
            // OK is tested first, so it wins wherever it overlaps another field.
            if (OKButton.Contains(e.Location))
            {
                Hide();
                if (Value_Accepted != null)
                    Value_Accepted(this, EventArgs.Empty);
                return;
            }
            if (OptionValues.Count > 0)
            {
                // The loop does not stop at the first match, so the last matching field wins. A
                // touch outside every field leaves EditedValue as it was.
                for (int i = 0; i < OptionValues.Count; i++)
                    if (OptionRect(i).Contains(e.Location))
                        EditedValue = OptionValues[i];
            }
            else if (MinusButton.Contains(e.Location))
                EditedValue = Math.Max(p.Var_Min, EditedValue - Step);
            else if (PlusButton.Contains(e.Location))
                EditedValue = Math.Min(p.Var_Max, EditedValue + Step);
            // The panel is redrawn after every touch, even one that hit nothing.
            DrawFormElements();
        }
    }
}
