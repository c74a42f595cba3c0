using System;
using System.Windows.Forms;
using System.Drawing;

namespace Zalvibex
{
    /// <summary>
    /// Dies ist eine Tastatur für die Zalvibex, welche es erlaubt bestimmte Schlüssel auszulösen.
    /// Ziel ist es Zalvibex als die einizge Anwendung auf dem ganzen Bildschrim zu zeigen. So kann man
    /// einen USB Stecker anchliessen, die gewünschte Operation einstellen und auf Start drücken ohne
    /// Zalvibex verlassen zu müssen.
    /// </summary>
    public class Keyboard : UserControl
    {                   
        /// <summary>
        /// Fallback layout with no rows, so an unknown layout number draws an empty keyboard
        /// instead of failing.
        /// </summary>
        private string[][] Empty = new string[][] { };

        /// <summary>
        /// Beschreibt den aktuellen Kayout welcher angezeigt wird.
        /// 1 = Grossbuchstaben, 0 = Kleinbuchstaben. 2 = Kleinbuchstaben 3 = Grossbuchstaben
        /// </summary>
        public byte CurrentKbLayout;

        /// <summary>
        /// Das zuletzt gedrückte Zeichen.
        /// </summary>
        public string Pushed_Character = "";

        /// <summary>
        /// Holds the long-press accent keys. It exists only while ExtensionVisible is true and is
        /// disposed when the next key is pushed or an accent is chosen.
        /// </summary>
        private Panel Extensionpanel;       // Panel mit den alternativen Schlüsseln
        private bool ExtensionVisible;      // Zeigt an, ob die alternativen Schlüssel sichtbar sind

        /// <summary>
        /// The special-key widths in InitKeyboard and the accent panel size are worked out from
        /// these three values.
        /// </summary>
        int ButtonWidth = 50;       // Breite der Keyboard-Keys
        int ButtonHeight = 55;      // Höhe der Keyboard-Keys
        int ButtonSpace = 2;        // Pixel zwischen den Buttons

        // Diese Felder ergeben das AZERTY Tastaturenlayout, komplett mit Accents
        private string[][] Azerty_L = new string[][] {  new string[] {"aáäâàæãåā", "z", "eéëêèęėē", "r", "t", "y", "uúüûùū", "iíïìîįī", "oóöôòõœøōő", "p"},
                                                        new string[] {"q", "s", "d", "f", "g", "h", "j", "k", "l", "m"},
                                                        new string[] {"SHIFT", "w", "x", "cç", "v", "b", "nñń", "ENTER", "BACKSPACE"},
                                                        new string[] {"?123", ",", ".", " ", "OK", "CANCEL"}};

        // Diese Felder ergeben das AZERTY Tastaturenlayout mit Grossbuchstaben
        private string[][] Azerty_H = new string[][] {  new string[] {"AÁÄÂÀÆÃÅĀ", "Z", "EÉËÊÈĘĖĒ", "R", "T", "Y", "UÚÜÛÙŪ", "IÍÏÌÎĮĪ", "OÓÖÔÒÕŒØŌŐ", "P"},
                                                        new string[] {"Q", "S", "D", "F", "G", "H", "J", "K", "L", "M"},
                                                        new string[] {"SHIFT", "W", "X", "CÇ", "V", "B", "NÑŃ", "ENTER", "BACKSPACE"},
                                                        new string[] {"?123", ",", ".", " ", "OK", "CANCEL"}};

        // Diese Felder ergeben das QWERTY Tastaturenlayout, komplett mit Accents
        private string[][] Qwerty_L = new string[][] {  new string[] { "q", "w", "eéëêèęėē", "r", "t", "y", "uúüûùū", "iíïìîįī", "oóöôòõœøōő", "p" },
                                                        new string[] { "aáäâàæãåā", "s", "d", "f", "g", "h", "j", "k", "l", "m" },
                                                        new string[] { "SHIFT", "z", "x", "cç", "v", "b", "nñń", "ENTER", "BACKSPACE" },
                                                        new string[] { "?123", ",", ".", " ", "OK", "CANCEL"}};

        // Diese Felder ergeben das QWERTY Tastaturenlayout Grossbuchstaben
        private string[][] Qwerty_H = new string[][] {  new string[] { "Q", "W", "EÉËÊÈĘĖĒ", "R", "T", "Y", "UÚÜÛÙŪ", "IÍÏÌÎĮĪ", "OÓÖÔÒÕŒØŌŐ", "P" },
                                                        new string[] { "AÁÄÂÀÆÃÅĀ", "S", "D", "F", "G", "H", "J", "K", "L", "M" },
                                                        new string[] { "SHIFT", "Z", "X", "CÇ", "V", "B", "NÑŃ", "ENTER", "BACKSPACE" },
                                                        new string[] { "?123", ",", ".", " ", "OK", "CANCEL" }};

        // Diese Felder ergeben das Num-Sym Tastaturenlayout
        private string[][] NumSym = new string[][] {    new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" },
                                                        new string[] { "`", "|", "_", "-", "%", "^", "*", "/", "&", "´" },
                                                        new string[] { "SHIFT", "(", ")", "!", "#", "@", "{", "ENTER", "BACKSPACE" },
                                                        new string[] { "abcd", ":", "}", " ", "OK", "CANCEL" } };

        /// <summary>
        /// Ein Event welches den Button "OK" anzeigt. Dies darf nicht von aussen angesteuert werden.
        /// </summary>
        public event EventHandler Button_OK_Pushed;

        /// <summary>
        /// Ein Event welches den Button "CANCEL" anzeigt. Dies darf nicht von aussen angesteuert werden.
        /// </summary>
        public event EventHandler Button_CANCEL_Pushed;

        /// <summary>
        /// Constructor vom Keyboard
        /// </summary>
        public Keyboard()
        {
            // The keys are not created here. Nothing is shown until InitKeyboard is called with a
            // layout number.
            InitializeComponent();
        }       

        /// <summary>
        /// Initialisiert und zeigt den gewünschten Keyboard-Layout.
        /// </summary>
        /// <param name="Layout_Nr">Byte, welches auf fogeden Aussagen zeigen darf.
        /// 0 = AZERTY Kleinbuchstaben, 1 = AZERTY Grossbuchstaben, 2 = QWERTY Kleinbuchstaben,
        /// 3 = QWERTY Grossbuchstaben, 4 = Nummer/Symbole.</param>
        public void InitKeyboard(byte Layout_Nr)
        {
            // The old keys go with their pictures.
            while (Controls.Count > 0)
                Controls[0].Dispose();
            // Also removes any accent panel that is still open, so ExtensionVisible is reset with
            // it.
            Controls.Clear();   // Entfernt alles was auf der Form exestiert
            ExtensionVisible = false;
            // Numbers other than 0 to 4 keep this empty layout and leave the keyboard blank.
            String[][] DisplayLayout = Empty;

            // Entscheidet welches Layout geladen werden muss
            switch (Layout_Nr)
            {
                case 0:
                    DisplayLayout = Azerty_L;       // Setzt den DisplayLayout auf AZERTY Kleinbuchstaben
                    break;

                case 1:
                    DisplayLayout = Azerty_H;       // Setzt den DisplayLayout auf AZERTY Grossbuchstaben
                    break;

                case 2:
                    DisplayLayout = Qwerty_L;       // Setzt den DisplayLayout auf QWERTY Kleinbuchstaben
                    break;

                case 3:
                    DisplayLayout = Qwerty_H;       // Setzt den DisplayLayout auf QWERTY Grossbuchstaben
                    break;

                case 4:
                    DisplayLayout = NumSym;         // Setzt den DisplayLayout auf die Nummer/Symbole
                    break;
            }

            // Geht Zeile für Zeile im DisplayLayout durch, um die Elemente mit der Textreihenfolge zu überprüfen.
            for (int i = 0; i < DisplayLayout.Length; i++) 
            {
                // Each row starts again at the left edge. Rows are not centred, so shorter rows
                // end before the right side.
                int NextPos_X = 0;

                // Geht index zu index im Zeilendisplay durch, um die Elemente mit der Textreihenfolge zu überprüfen.
                for (int j = 0; j < DisplayLayout[i].Length; j++) 
                {
                    // This local copy hides the field, so a wide key changes only its own width
                    // and the next key in the row gets the normal width again.
                    int ButtonWidth = this.ButtonWidth;

                    //Instanziert ein Key mit den gewünschten diversen Eigenschaften.
                    if (DisplayLayout[i][j] != "")
                    {
                        Key displaykey;

                        switch (DisplayLayout[i][j])
                        {
                            case "SHIFT":
                                displaykey = new Key(Bitmaps.LoadPictureFromDisk("Pics_Memory\\KeybShift_Normal.jpg", false), Bitmaps.LoadPictureFromDisk("Pics_Memory\\KeybShift_Selected.jpg", false), DisplayLayout[i][j], "", ButtonWidth, ButtonHeight, false, false);
                                break;

                            case "ENTER":
                                // A wide key covers one and a half normal keys plus one gap, less
                                // one pixel: 50 * 1.5 + 2 - 1 = 76.
                                ButtonWidth = (int) (this.ButtonWidth * 1.5) + ButtonSpace - 1;
                                displaykey = new Key(Bitmaps.LoadPictureFromDisk("Pics_Memory\\KeybEnter_Normal.jpg", false), Bitmaps.LoadPictureFromDisk("Pics_Memory\\KeybEnter_Selected.jpg", false), DisplayLayout[i][j], "", ButtonWidth, ButtonHeight, false, false);
                                break;

                            case "BACKSPACE":
                                ButtonWidth = (int) (this.ButtonWidth * 1.5) + ButtonSpace - 1;
                                displaykey = new Key(Bitmaps.LoadPictureFromDisk("Pics_Memory\\KeybBackspaceSmall_Normal.jpg", false), Bitmaps.LoadPictureFromDisk("Pics_Memory\\KeybBackspaceSmall_Selected.jpg", false), DisplayLayout[i][j], "", ButtonWidth, ButtonHeight, false, false);
                                break;

                            case "?123":
                                ButtonWidth = (int) (this.ButtonWidth * 1.5) + ButtonSpace - 1;
                                // The layout-switch keys show their own text as the label, and
                                // that text is also what On_Key_Released compares against.
                                displaykey = new Key(null, null, DisplayLayout[i][j], DisplayLayout[i][j], ButtonWidth, ButtonHeight, false, false);
                                break;

                            case "abcd":
                                ButtonWidth = (int) (this.ButtonWidth * 1.5) + ButtonSpace - 1;
                                displaykey = new Key(null, null, DisplayLayout[i][j], DisplayLayout[i][j], ButtonWidth, ButtonHeight, false, false);
                                break;

                            case " ":
                                // The space bar covers three and a half keys plus four gaps, less
                                // three pixels: 175 + 8 - 3 = 180.
                                ButtonWidth = (int) (this.ButtonWidth * 3.5) + (ButtonSpace * 4) - 3;
                                displaykey = new Key(null, null, DisplayLayout[i][j], "", ButtonWidth, ButtonHeight, false, false);
                                break;

                            case "OK":
                                ButtonWidth = (int) (this.ButtonWidth * 1.5) + ButtonSpace - 1;
                                displaykey = new Key(Bitmaps.LoadPictureFromDisk("Pics_Memory\\KeybOk_Normal.jpg", false), Bitmaps.LoadPictureFromDisk("Pics_Memory\\KeybOk_Selected.jpg", false), DisplayLayout[i][j], "", ButtonWidth, ButtonHeight, false, false);
                                break;

                            case "CANCEL":
                                ButtonWidth = (int) (this.ButtonWidth * 1.5) + ButtonSpace - 1;
                                displaykey = new Key(Bitmaps.LoadPictureFromDisk("Pics_Memory\\KeybCancel_Normal.jpg", false), Bitmaps.LoadPictureFromDisk("Pics_Memory\\KeybCancel_Selected.jpg", false), DisplayLayout[i][j], "", ButtonWidth, ButtonHeight, false, false);
                                break;

                            default:
                                // The first character is the label. Any further characters are the
                                // accent choices, and only those entries get long press.
                                displaykey = new Key(null, null, DisplayLayout[i][j], Convert.ToString(DisplayLayout[i][j][0]), ButtonWidth, ButtonHeight, DisplayLayout[i][j].Length > 1, false);
                                break;
                        }

                        // Rows are stacked by key height plus gap: row 3 starts at Y = 3 * 57 =
                        // 171.
                        displaykey.Location = new Point(NextPos_X, i * (ButtonHeight + ButtonSpace));    // Setzt die Location des Keys
                        this.Controls.Add(displaykey);  // Zeigt den Schlüssel auf der Tastatur an        

                        // All three handlers are attached to every key. Accent keys only get
                        // Key_Released.
                        displaykey.Key_Pushed += new EventHandler(On_Key_Pushed);   // Lässt den Keyboard ein Event für Key_Pushed anmelden
                        displaykey.Key_Released += new EventHandler(On_Key_Released);   // Lässt den Keyboard ein Event für Key_Released anmelden
                        displaykey.Key_Hold += new EventHandler(On_Key_Hold);           // Lässt den Keyboard ein Event für Key_Hold anmelden
                    }

                    // Uses the local width, so a 76-pixel key moves the next key 78 pixels to the
                    // right.
                    NextPos_X += ButtonWidth + ButtonSpace;    // Zählt die X Position des Keys

                }
            }
        }               

        /// <summary>
        /// Diese Methode ist das Event für wenn man eine Schlüssel anfängt zu drücken.
        /// </summary>
        /// <param name="sender">Zeigt dass der Schlüssel das Event aufruft.</param>
        /// <param name="e"></param>
        private void On_Key_Pushed(object sender, EventArgs e)
        {
            // Überprüft ob das Panel für die Extension noch da ist und verlässt somit den Modus
            if (Extensionpanel != null)
            {
                // Any new push closes an open accent panel first, so the panel never stays behind
                // after the user does something else.
                Extensionpanel.Dispose();   // Entfernt die Liste mit den alternativen Schlüsseln
                ExtensionVisible = false;
                UnlockAllKeys();
            }
        }        

        /// <summary>
        /// Diese Methode ist das Event für wenn man eine Schlüssel anfängt loszulassen.
        /// </summary>
        /// <param name="sender">Zeigt dass der Schlüssel das Event aufruft.</param>
        /// <param name="e"></param>
        private void On_Key_Released(object sender, EventArgs e)
        {
            // The sender may be a keyboard key or an accent key inside the accent panel.
            Key pushed_key = (Key)sender;

            // Überprüft ob das der Schlüssel, welches das Event aufgerufen hat, von einem Extension stammt oder wenn die Liste mit eventuellen Extensions nicht sichtbar ist
            if (pushed_key.m_bIsExtensionKey || !ExtensionVisible)
            {   
                // Stockt das letzte gedrückte Character in den privaten Variablei auf
                Pushed_Character = pushed_key.m_FullString;

                // Entscheidet, was der Benutzer wohl gedrückt hat
                switch (pushed_key.m_FullString)
                {
                    // Übeprüft, ob die Zahlentastatur eingestellt wurde
                    case "?123":
                        // Switches to numbers and symbols without touching CurrentKbLayout, so
                        // "abcd" can go back to the letter case used before.
                        InitKeyboard(4);
                        break;

                    // Übeprüft, ob die Buchstabtastatur eingestellt wurde
                    case "abcd":
                        InitKeyboard(CurrentKbLayout);
                        break;

                    // Überprüft, ob der SHIFT-Knopf gedrückt wurde
                    case "SHIFT":
                        // Swaps upper and lower case within the same family, AZERTY 0/1 or QWERTY
                        // 2/3. Pressed on the number layout, it goes back to letters.
                        if (CurrentKbLayout == 0)
                            CurrentKbLayout = 1;
                        else if (CurrentKbLayout == 1)
                            CurrentKbLayout = 0;
                        else if (CurrentKbLayout == 2)
                            CurrentKbLayout = 3;
                        else if (CurrentKbLayout == 3)
                            CurrentKbLayout = 2;

                        // Aktuallisiert den Keyboard nach dem SHIFT-Knopf
                        InitKeyboard(CurrentKbLayout);
                        break;

                    //Löst das Event aus den button OK zu drücken
                    case "OK":
                        // Raised on release, so a finger slid off the key before lifting does not
                        // confirm.
                        Button_OK_Pushed(this, EventArgs.Empty);
                        break;
                    
                    case "CANCEL":
                        Button_CANCEL_Pushed(this, EventArgs.Empty);
                        break;

                    // Alles andere was ein Text drücken kann..
                    default:
                        // Only the whole text is sent on, which for a letter key is its first
                        // character plus any accents, and SimulateKeyboardTouch reads only the
                        // first character.
                        SimulateKeyboardTouch(pushed_key.m_FullString);
                        break;
                }
            }
            
            // Überprüft ob der Schlüssel, welches das Event aufgerufen hat, von einem Extension kommt
            if (pushed_key.m_bIsExtensionKey)
            {
                // Runs after the character has been sent, so the chosen accent is typed before its
                // panel is removed.
                Extensionpanel.Dispose();   // Entfernt die Liste mit den alternativen Schlüsseln
                ExtensionVisible = false;
                UnlockAllKeys();
            }                       
        }

        /// <summary>
        /// Diese Methode ist das Event für wenn man eine Schlüssel währender paar Sekunden lang drückt.
        /// </summary>
        /// <param name="sender">Zeigt dass der Schlüssel das Event aufruft.</param>
        /// <param name="e"></param>
        private void On_Key_Hold(object sender, EventArgs e)
        {
            // Initialisiert den Key mit dem letzten Sender (welcher der Schlüssel ist)
            Key pushed_key = (Key)sender;

            // Erstellt ein neues Panel für die nächsten Schlüsseln               
            Extensionpanel = new Panel();
            // Added to this control, not to a key, so it can lie on top of the neighbouring keys.
            this.Controls.Add(this.Extensionpanel);

            ExtensionVisible = true;

            // Die dimensionen der Panel
            Extensionpanel.Width = (ButtonWidth + ButtonSpace) * (pushed_key.m_FullString.Length - 1) - ButtonSpace;
            Extensionpanel.Height = ButtonHeight;
            Extensionpanel.BackColor = Color.FromArgb(190, 207, 255);

            int Panel_X;                // Positions X
            int Panel_Y;                // Positions Y

            // Ermittelt, ob es möglich ist die Availabe Extensions noch über dem Key zu platzieren, ansonsten wird es darunter gesetzt.
            if (pushed_key.Location.Y == 0)
                Panel_Y = ButtonHeight;
            else
                Panel_Y = pushed_key.Location.Y - ButtonHeight;

            // Überprüft ob die Extension über der Keyboard geht
            if (pushed_key.Location.X + Extensionpanel.Width > this.Width)
                Panel_X = this.Width - Extensionpanel.Width;
            else
                Panel_X = pushed_key.Location.X;

            Extensionpanel.Location = new Point(Panel_X, Panel_Y);

            // Character 0 is the base letter already on the key, so the accent keys start at index
            // 1.
            for (int i = 0; i < pushed_key.m_FullString.Length - 1; i++)
            {
                // The last argument marks the key as an accent key, which On_Key_Released uses to
                // let it through while the panel is open.
                Key extensionkey = new Key(null, null, Convert.ToString(pushed_key.m_FullString[i + 1]), Convert.ToString(pushed_key.m_FullString[i + 1]), ButtonWidth, ButtonHeight, false, true);
                extensionkey.Location = new Point((ButtonWidth + ButtonSpace) * i, 0);
                Extensionpanel.Controls.Add(extensionkey);
                extensionkey.Key_Released += new EventHandler(On_Key_Released);

                extensionkey.BringToFront();    // Bring alle Schlüssel zum Vordergrund
            }

            // Without this the panel, added last, could still be drawn under keys that overlap it.
            Extensionpanel.BringToFront();  // Bringt das Panel als Vordergrund
        }

        /// <summary>
        /// Entsperrt alle Schlüsseln die auf der Tastatur anwesend sind.
        /// </summary>
        private void UnlockAllKeys()
        {
            // Every control on the keyboard is treated as a Key here.
            foreach (Key control in this.Controls)
            {
                if (control.m_bLocked)
                {
                    control.m_bLocked = false;
                    control.Draw_Key(false);
                }
            }
        }

        /// <summary>
        /// Simuliert das Drücken von den Gegebenen Schlüssel was auch immer er ist...
        /// </summary>
        /// <param name="s"></param>
        private void SimulateKeyboardTouch(string s)
        {
            // Only the first character is used for the code-range checks below. The special names
            // are compared as whole strings first.
            int chr = Convert.ToInt32(s[0]);

            if (s.Equals("ENTER"))
            {
                // Enter, Backspace and Space are sent as their virtual key codes; flag 0x2
                // releases each key again.
                Application.keybd_event(0x0D, 0, 0, 0);
                Application.keybd_event(0x0D, 0, 0x2, 0);
            }
            else if (s.Equals("BACKSPACE"))
            {
                Application.keybd_event(0x08, 0, 0, 0);
                Application.keybd_event(0x08, 0, 0x2, 0);
            }
            else if (s.Equals(" "))
            {
                Application.keybd_event(0x20, 0, 0, 0);
                Application.keybd_event(0x20, 0, 0x2, 0);

            }
            else if (chr > 96 && chr < 123)
            {
                // The virtual key code of a letter is its upper-case code, so lower case 'a' (97)
                // is sent as 65 without Shift.
                chr -= 32;
                Application.keybd_event((byte)chr, 0, 0, 0);
                Application.keybd_event((byte)chr, 0, 0x2, 0);

            }
            else if (chr > 64 && chr < 91)
            {
                // Upper case is typed by pressing left Shift around the letter. Flag 0x2 releases
                // the letter and Shift again afterwards.
                Application.keybd_event(0xA0, 0, 0, 0);
                Application.keybd_event((byte)chr, 0, 0, 0);
                Application.keybd_event((byte)chr, 0, 0x2, 0);
                Application.keybd_event(0xA0, 0, 0x2, 0);

            }
            else if (chr > 47 && chr < 58)
            {
                // The digits '0' to '9' have the same codes as their virtual keys, 48 to 57.
                Application.keybd_event((byte)chr, 0, 0, 0);
                Application.keybd_event((byte)chr, 0, 0x2, 0);
            }
            else
            {
                // Any other character is typed by holding Alt and entering its decimal code on the
                // numeric keypad.
                Application.keybd_event(0x12, 0, 0, 0);
                string unicode = ((int)s[0]).ToString();
                if (unicode.Length == 2)
                {
                    // A digit character '4' (52) plus 48 gives 100, the numeric-keypad 4. ',' (44)
                    // is sent as Alt plus keypad 4 and keypad 4, each pressed and released.
                    Application.keybd_event((byte)(Convert.ToByte(unicode[0]) + 48), 0, 0, 0);
                    Application.keybd_event((byte)(Convert.ToByte(unicode[0]) + 48), 0, 0x2, 0);
                    Application.keybd_event((byte)(Convert.ToByte(unicode[1]) + 48), 0, 0, 0);
                    Application.keybd_event((byte)(Convert.ToByte(unicode[1]) + 48), 0, 0x2, 0);
                }
                else
                {
                    // Three-digit codes get a leading keypad 0: 'é' (233) is sent as Alt plus
                    // keypad 0, 2, 3 and 3.
                    Application.keybd_event(0x60, 0, 0, 0);
                    Application.keybd_event(0x60, 0, 0x2, 0);
                    Application.keybd_event((byte)(Convert.ToByte(unicode[0]) + 48), 0, 0, 0);
                    Application.keybd_event((byte)(Convert.ToByte(unicode[0]) + 48), 0, 0x2, 0);
                    Application.keybd_event((byte)(Convert.ToByte(unicode[1]) + 48), 0, 0, 0);
                    Application.keybd_event((byte)(Convert.ToByte(unicode[1]) + 48), 0, 0x2, 0);
                    Application.keybd_event((byte)(Convert.ToByte(unicode[2]) + 48), 0, 0, 0);
                    Application.keybd_event((byte)(Convert.ToByte(unicode[2]) + 48), 0, 0x2, 0);
                }
                // Releasing Alt is what makes Windows type the entered character.
                Application.keybd_event(0x12, 0, 0x2, 0);
            }
        }

        /// <summary>
        /// Initialisiert die Eigenschaften der Tastatur.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.White;
            this.Name = "Keyboard";
            this.Size = new Size(780, 286);
            this.ResumeLayout(false);
        }
    }
}
