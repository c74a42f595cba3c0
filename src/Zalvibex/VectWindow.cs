/*
 * A sub window that draws a solid line at the current angle through a fixed centre and, when
 * requested, one or two dashed lines for a range around a rotation angle. Set_Vector_Data converts
 * the angles to drawing angles, and DrawFormElements paints them. InitSubWindow must run first,
 * because it sets the dash style of the dashed pen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;

namespace Zalvibex
{
    public class VectWindow : SubWindow
    {
        /// <summary>
        /// The centre point and half-length in pixels of every drawn line.
        /// </summary>
        private int Vector_X0 = 230;
        private int Vector_Y0 = 140;
        private int Vector_Length = 82;
        Pen DashedPenVector = new Pen(Globals.ColorText1, 1.0f);

        double Angle1;
        double Angle2;
        bool _ShowAngle12;
        double _Current_Angle;

        public override void InitSubWindow(bool Close_Button)
        {
            base.InitSubWindow(Close_Button);

            DashedPenVector.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

            Graphics G1 = Graphics.FromImage(SubWindowTemplate.Image);

            G1.DrawImage(Bitmaps.Window, 0, 0);

            G1.Dispose();
        }

        public override void DrawFormElements()
        {
            Graphics G1 = Graphics.FromImage(SubWindowTemplate.Image);

            G1.DrawImage(Bitmaps.Vector, Globals.Vector_Pos.X, Globals.Vector_Pos.Y);
            G1.DrawImage(Bitmaps.Close_Hide, 440, 0);

            using (Pen VectorPen = new Pen(Globals.ColorSubWindowVector, 2))
                G1.DrawLine(VectorPen, (Vector_X0 - (Int32)(Math.Sin(DegreeToRadian(_Current_Angle)) * Vector_Length)), (Vector_Y0 - (Int32)(Math.Cos(DegreeToRadian(_Current_Angle)) * Vector_Length)), (Vector_X0 + (Int32)(Math.Sin(DegreeToRadian(_Current_Angle)) * Vector_Length)), (Vector_Y0 + (Int32)(Math.Cos(DegreeToRadian(_Current_Angle)) * Vector_Length)));

            if (_ShowAngle12)
            {
                G1.DrawLine(DashedPenVector, (Vector_X0 - (Int32)(Math.Sin(DegreeToRadian(Angle1)) * Vector_Length)), (Vector_Y0 - (Int32)(Math.Cos(DegreeToRadian(Angle1)) * Vector_Length)), (Vector_X0 + (Int32)(Math.Sin(DegreeToRadian(Angle1)) * Vector_Length)), (Vector_Y0 + (Int32)(Math.Cos(DegreeToRadian(Angle1)) * Vector_Length)));
                // When the segment angle is 0, both angles match, so only one dashed line is
                // drawn.
                if (Angle1 != Angle2)
                {
                    G1.DrawLine(DashedPenVector, (Vector_X0 - (Int32)(Math.Sin(DegreeToRadian(Angle2)) * Vector_Length)), (Vector_Y0 - (Int32)(Math.Cos(DegreeToRadian(Angle2)) * Vector_Length)), (Vector_X0 + (Int32)(Math.Sin(DegreeToRadian(Angle2)) * Vector_Length)), (Vector_Y0 + (Int32)(Math.Cos(DegreeToRadian(Angle2)) * Vector_Length)));
                }
            }

            SubWindowTemplate.Refresh();
            G1.Dispose();
        }

        public void Set_Vector_Data(bool ShowAngle12, double Rot_Angle, double Seg_Angle, double Current_Angle)
        {
            _ShowAngle12 = ShowAngle12;
            // The angles are measured from 180. With Rot_Angle 30 and Seg_Angle 10, Angle1 is 140
            // and Angle2 is 160.
            Angle1 = 180 - (Rot_Angle + Seg_Angle);
            Angle2 = 180 - (Rot_Angle - Seg_Angle);
            _Current_Angle = 180 - Current_Angle;
        }

        private double DegreeToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }
    }
}
