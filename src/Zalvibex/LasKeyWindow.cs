/*
 * A sub-window with an on-screen keypad for entering a laser key code. Each mouse press on the
 * picture is mapped by fixed pixel ranges to a digit, backspace or ENTER, and the window is then
 * redrawn with the code so far. ENTER compares the code with the Laser_Key stored in
 * XmlData.SoftwareParams and raises LaserKey_Entered either way. Handlers tell a match from a
 * mismatch by WrongKeyCode, and on a match the window hides itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    public class LasKeyWindow : SubWindow
    {
        //---------------------------------------------------------------------
        // Variablen
        //---------------------------------------------------------------------
        string StrLaserKey = "";

        /// <summary>
        /// Set by a rejected ENTER and cleared by any digit or backspace, so it describes only the
        /// latest attempt.
        /// </summary>
        public bool WrongKeyCode;
        /// <summary>
        /// Set from outside. While it is false, the ENTER image is not drawn and ENTER presses are
        /// ignored.
        /// </summary>
        public bool CorrectLaserConnected;

        //---------------------------------------------------------------------
        // Event: Daten eingegeben
        //---------------------------------------------------------------------
        public event EventHandler LaserKey_Entered;

        //---------------------------------------------------------------------
        // Funktionen
        //---------------------------------------------------------------------
        public override void InitSubWindow(bool Close_Button)
        {
            // Clearing after the base init means every reopening starts with an empty code.
            base.InitSubWindow(Close_Button);

            ClearStrLaserKey();
        }

        public override void DrawFormElements()
        {
            Graphics grfx = Graphics.FromImage(SubWindowTemplate.Image);
            SolidBrush SolidBrushPen = new System.Drawing.SolidBrush(Globals.ColorText1);
            
            // Für Focus Übergang
            using (SolidBrush Background = new SolidBrush(Globals.ColorSubWindowBackground))
                grfx.FillRectangle(Background, 0, 0,
                    Zalvibex.Bitmaps.Window.Width, Zalvibex.Bitmaps.Window.Height);

            // Titel
            grfx.DrawString(XmlData.Get_String(10011), Globals.FontListTxt, SolidBrushPen,
                                 Globals.SubWindow_Title.X + 21, Globals.SubWindow_Title.Y - 3);

            // Bildschirm
            grfx.DrawImage(Bitmaps.LoadPictureFromDisk("Pics_SubWindow\\Laser_Key.jpg", false),
                                Globals.Laser_Key_Code_Template_Pos.X, Globals.Laser_Key_Code_Template_Pos.Y);

            // ENTER
            if (CorrectLaserConnected)
            {
                // The picture's top-left corner lies inside the ENTER hit zone checked in the
                // mouse handler.
                grfx.DrawImage(Bitmaps.LoadPictureFromDisk("Pics_SubWindow\\Enter_Key.jpg", false), 192, 208);
            }

            // Laser Key anzeigen
            using (SolidBrush KeyBrush = new System.Drawing.SolidBrush(Globals.ColorSelection))
                grfx.DrawString(StrLaserKey, Globals.FontBigTextTxt, KeyBrush,
                                    Globals.Laser_Key_Code_Value_Pos.X, Globals.Laser_Key_Code_Value_Pos.Y);

            // Refresh
            SubWindowTemplate.Refresh();

            // Dispose
            grfx.Dispose();
            SolidBrushPen.Dispose();
        }

        public void ClearStrLaserKey()
        {
            StrLaserKey = "";
        }

        //---------------------------------------------------------------------
        // MouseDown Funktionen
        //---------------------------------------------------------------------
        public override void SubWindowTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            base.SubWindowTemplate_MouseDown(sender, e);

            // The backspace zone is checked before the length cap, so a full 12-digit code can
            // still be shortened; "1234" becomes "123". It lies left of the "0" key, so one press
            // never also adds a digit.
            if ((e.Y > 199) && (e.Y < 226)
                && (e.X > 45) && (e.X < 85) 
                && (StrLaserKey.Length > 0))
            {
                StrLaserKey = StrLaserKey.Substring(0, StrLaserKey.Length - 1);
                WrongKeyCode = false;
            }

            // Caps the code at 12 digits. While full, no digit or ENTER is taken, so a full entry
            // only reacts to backspace, which the redraw below shows at once.
            if (StrLaserKey.Length < 12)
            {
                // Each row has three key columns, at X 36..99, 106..169 and 176..234. The bounds
                // are exclusive, so presses in the gaps between keys do nothing.
                if ((e.Y > 40) && (e.Y < 85))
                {
                    if ((e.X > 35) && (e.X < 100)) { StrLaserKey += "7"; WrongKeyCode = false; }
                    if ((e.X > 105) && (e.X < 170)) { StrLaserKey += "8"; WrongKeyCode = false; }
                    if ((e.X > 175) && (e.X < 235)) { StrLaserKey += "9"; WrongKeyCode = false; }
                }

                if ((e.Y > 90) && (e.Y < 135))
                {
                    if ((e.X > 35) && (e.X < 100)) { StrLaserKey += "4"; WrongKeyCode = false; }
                    if ((e.X > 105) && (e.X < 170)) { StrLaserKey += "5"; WrongKeyCode = false; }
                    if ((e.X > 175) && (e.X < 235)) { StrLaserKey += "6"; WrongKeyCode = false; }
                }

                if ((e.Y > 140) && (e.Y < 185))
                {
                    if ((e.X > 35) && (e.X < 100)) { StrLaserKey += "1"; WrongKeyCode = false; }
                    if ((e.X > 105) && (e.X < 170)) { StrLaserKey += "2"; WrongKeyCode = false; }
                    if ((e.X > 175) && (e.X < 235)) { StrLaserKey += "3"; WrongKeyCode = false; }
                }

                if ((e.Y > 190) && (e.Y < 240))
                {
                    if ((e.X > 115) && (e.X < 155)) { StrLaserKey += "0"; WrongKeyCode = false; }

                    // ENTER does nothing until CorrectLaserConnected is set, even with a complete
                    // code.
                    if ((e.X > 190) && (e.X < 225) && CorrectLaserConnected)
                    {
                        // Exact string comparison against the key in the first parameter set.
                        if (StrLaserKey == (XmlData.SoftwareParams.Par[0].Laser_Key))
                        {
                            LaserKey_Entered(this, EventArgs.Empty);
                            this.Hide();
                        }
                        else
                        {
                            // The event also fires for a wrong code, with WrongKeyCode already
                            // true, so handlers can react to it. The window stays open.
                            WrongKeyCode = true;
                            LaserKey_Entered(this, EventArgs.Empty);
                            Sounds.Wav_1.Play();
                        }
                    }
                }
            }

            // Redraws after every press, even one outside any key, so the shown code and ENTER
            // image stay current.
            DrawFormElements();
        }
    }
}
