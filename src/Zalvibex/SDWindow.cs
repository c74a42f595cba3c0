/*
 * Draws the SD curve sub-window: a background picture, a row of labels above the graph, and up to
 * two point series plotted across 18 fixed x positions. Callers fill the public fields, where -1
 * means "not shown", and then call DrawFormElements. It renders everything into the template's
 * bitmap and refreshes the template. InitSubWindow must run first, since it sizes the template and
 * creates that bitmap. Get_Y_Position maps an intensity to a pixel row on a logarithmic scale,
 * with hand-set rows for the smallest values.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Zalvibex
{
	public class SDWindow : SubWindow
    {

        


        public double SD_Intensity = -1;

        public int SD_X_ELTMod_Index;

        /// <summary>
        /// One value per x position for each series; -1 leaves that position without a point, and
        /// the lines drawn on either side of it join across the gap.
        /// </summary>
        public double[] SD_Intensities_Rect = Enumerable.Repeat(-1.0, 18).ToArray();
        public double[] SD_Intensities_Triang = Enumerable.Repeat(-1.0, 18).ToArray();
        /*
         * Definuje intenzitu v dane x-ove pozici. Pokud je danemu prvku v poli udelena hodnota -1, tak nebude interpretovano grafem
         */

        public int Last_Valid_Index_Rect = -1;
        /// <summary>
        /// Index of the point in each series that gets a value label, a dashed guide to the right
        /// edge and a marker picture; -1 or 17 means no point gets them.
        /// </summary>
        public int Last_Valid_Index_Trian = -1;

        /// <summary>
        /// Each of these labels is drawn only when its value is not -1.
        /// </summary>
        public double SD_RH = -1;
        public double SD_AQ = -1;
        public int SD_OPT = -1;
        public double SD_CHR = -1;

        /// <summary>
        /// Dashed outlines for the guide lines; the dash style is set in InitSubWindow.
        /// </summary>
        private Pen DashedPenRect = new Pen(Globals.ColorSubWindowRect,1);   //Kazda uziavka na ose Y ma svoji barvu
        private Pen DashedPenTrian = new Pen(Globals.ColorSubWindowTrian,1);   //Kazda uziavka na ose Y ma svoji barvu

        public double SD_RH_PulseTime;

        public override void InitSubWindow(Boolean Close_Button)
        {
            // The base call must come first because it creates SubWindowTemplate, which the next
            // lines resize.
            base.InitSubWindow(Close_Button);  //Zde se interni vytvori (v DrawForm) i this.SubWindowTemplate

            this.Location = new System.Drawing.Point(308, 0);
            this.Size = new System.Drawing.Size(Globals.SD_Curve_Width, Globals.SD_Curve_Height);
            this.SubWindowTemplate.Size = this.Size; 
            // A fresh bitmap matching the template size is the surface DrawFormElements paints on.
            this.SubWindowTemplate.Image = new Bitmap(this.SubWindowTemplate.Width, this.SubWindowTemplate.Height);
            SD_X_ELTMod_Index = 0;
            DashedPenRect.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            DashedPenTrian.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            DrawFormElements();
            
        }

        public override void DrawFormElements()
        {
            // The whole picture is rebuilt on each call, starting from the background image, so
            // any earlier drawing is covered.
            Graphics e = Graphics.FromImage(this.SubWindowTemplate.Image);
 
            SolidBrush Brush1 = new SolidBrush(Globals.ColorText1);            
            // The points, labels and lines of each curve share one brush and pen per redraw.
            SolidBrush BrushRect = new SolidBrush(Globals.ColorSubWindowRect);
            SolidBrush BrushTrian = new SolidBrush(Globals.ColorSubWindowTrian);
            Pen PenRect = new Pen(Globals.ColorSubWindowRect, 2);
            Pen PenTrian = new Pen(Globals.ColorSubWindowTrian, 2);

            e.DrawImage(Bitmaps.LoadPictureFromDisk("Pics_SubWindow" + "\\" + "SDCurve.jpg", false), 0, 0);

            int SD_Y_Position1 = -1;
            int SD_Y_Position2 = -1;
            int Prev_Valid_Index1 = -1;
            int Prev_Valid_Index2 = -1;

            #region Kreslení textu pod grafem

            // RH is stored in tenths, e.g. 125 is shown as "RH: 12.5 mA".
            if (SD_RH != -1) e.DrawString("RH: " + (SD_RH / 10.0).ToString("0.0") + " mA", Globals.FontTextTxt, Brush1, 79, 4);
            if (SD_CHR != -1)
            {
                // Above 1000 the value is shown in milliseconds, e.g. 2500 gives "CHR: 2.50 ms";
                // 1000 and below stay in microseconds.
                if (SD_CHR > 1000) e.DrawString("CHR: " + (SD_CHR / 1000.0).ToString("0.00") + " ms", Globals.FontTextTxt, Brush1, 170, 4);
                else e.DrawString("CHR: " + SD_CHR.ToString("0.00") + " µs", Globals.FontTextTxt, Brush1, 170, 4);
            }
            if (SD_AQ != -1) e.DrawString("AQ: " + SD_AQ.ToString("0.00"), Globals.FontTextTxt, Brush1, 275, 4);
            if (SD_OPT != -1)
            {
                // OPT is an int, so dividing by 1000 drops the fraction, e.g. 2500 gives "OPT: 2
                // ms".
                if (SD_OPT > 1000) e.DrawString("OPT: " + (SD_OPT / 1000).ToString() + " ms", Globals.FontTextTxt, Brush1, 351, 4);
                else e.DrawString("OPT: " + SD_OPT.ToString() + " µs", Globals.FontTextTxt, Brush1, 351, 4);
            }

            #endregion

            // Blanks the right-hand column where the value labels and marker pictures are drawn.
            e.FillRectangle(Brushes.White, 435, 0, 45, 290);

            #region Kreslení horni osy

            // Both series are walked together, position by position, and each keeps its own last
            // plotted index so that it joins only its own points.
            for (int i = 0; i < 18; i++)
            {
                #region Kresuje RUNDY
                if (SD_Intensities_Rect[i] != -1)
                {
                    SD_Y_Position1 = Get_Y_Position(SD_Intensities_Rect[i]);
                    e.FillEllipse(BrushRect, Globals.SD_X_Positions[i], SD_Y_Position1, 6, 6);

                    // Position 17 never gets a label, even when it is the last valid index.
                    if (i < 17 && i == Last_Valid_Index_Rect)
                    {
                        e.DrawString((SD_Intensities_Rect[i] / 10.0).ToString() + " mA",
                            Globals.FontTextTxt, BrushRect, 432, SD_Y_Position1 - 3);

                        e.DrawLine(DashedPenRect, Globals.SD_X_Positions[i], SD_Y_Position1 + 3, 430, SD_Y_Position1 + 3);
                        e.DrawImage(Bitmaps.LoadPictureFromDisk("Pics_SubWindow" + "\\" + "Rect.jpg", false), 440, SD_Y_Position1 + 13);
                    }

                    // Links this point back to the previous plotted point of the same series, so
                    // runs of -1 are bridged by a single segment; the +3 offsets aim at the centre
                    // of the 6-pixel dot.
                    if (i > 0 && Prev_Valid_Index1 != -1)
                    {
                        SD_Y_Position2 = Get_Y_Position(SD_Intensities_Rect[Prev_Valid_Index1]);
                        e.DrawLine(PenRect,
                            Globals.SD_X_Positions[i] + 3, SD_Y_Position1 + 3, Globals.SD_X_Positions[Prev_Valid_Index1] + 3, SD_Y_Position2 + 3);
                    }
                    Prev_Valid_Index1 = i;
                }

                #endregion
                #region Kreslení čtverci

                if (SD_Intensities_Triang[i] != -1)
                {
                    SD_Y_Position1 = Get_Y_Position(SD_Intensities_Triang[i]);
                    e.FillEllipse(BrushTrian, (float)Globals.SD_X_Positions[i], SD_Y_Position1, 6, 6);

                    if (i < 17 && i == Last_Valid_Index_Trian)
                    {
                        e.DrawString((SD_Intensities_Triang[i] / 10.0).ToString() + " mA",
                            Globals.FontTextTxt, BrushTrian, 432, SD_Y_Position1 - 34);

                        e.DrawLine(DashedPenTrian, Globals.SD_X_Positions[i], SD_Y_Position1 + 3, 433, SD_Y_Position1 + 3);
                        e.DrawImage(Bitmaps.LoadPictureFromDisk("Pics_SubWindow" + "\\" + "Trian.jpg", false), 440, SD_Y_Position1 - 18);
                    }

                    if (i > 0 && Prev_Valid_Index2 != -1)
                    {
                        SD_Y_Position2 = Get_Y_Position(SD_Intensities_Triang[Prev_Valid_Index2]);
                        e.DrawLine(PenTrian,
                            (float)Globals.SD_X_Positions[i] + 3, (float)SD_Y_Position1 + 3, (float)Globals.SD_X_Positions[Prev_Valid_Index2] + 3, (float)SD_Y_Position2 + 3);
                    }
                    Prev_Valid_Index2 = i;
                }
                #endregion
            }

            #endregion

            this.SubWindowTemplate.Refresh();
            e.Dispose();
            Brush1.Dispose();
            BrushRect.Dispose();
            BrushTrian.Dispose();
            PenRect.Dispose();
            PenTrian.Dispose();
        }

        /// <summary>
        /// Intensity is in tenths of a milliampere. Up to 5 it is fixed at the bottom row, 283.
        /// Exactly 6 to 9 use set rows. Any other value uses the log formula: at 10 the log is 0,
        /// so Y equals SD_Y_Min; at 100 it lies halfway; at 1000 the log is 2, so Y equals
        /// SD_Y_Max.
        /// </summary>
        private int Get_Y_Position(double Intensity)
        {
            //Provedete logaritmickou interpolaci
            
            if (Intensity <= 5) return 283;
            if (Intensity == 6) return 274;
            if (Intensity == 7) return 266;
            if (Intensity == 8) return 259;
            if (Intensity == 9) return 254;



            return Globals.SD_Y_Min - (int)(((Globals.SD_Y_Min - Globals.SD_Y_Max) / 2) * Math.Log10(Intensity / 10.0));
        
        }
    }
}
