/*
 * Builds and fills one row of a memory program list as a horizontal layout of a program number, a
 * name (a fixed label or an edit box), a therapy icon, a two-column info canvas, a clock-and-time
 * canvas and a program type icon. Assigning Program runs OnProgramChanged, which copies the
 * program's values and calls UpdateConfig. UpdateConfig turns the program's therapy number into an
 * entry of m_rowConfigs, then hands that entry to SetTherapyMethod, SetWaveInfo or
 * SetSequenceInfo, and SetClockInfo, which set icon keys, texts, visibility and positions. Config
 * entries holding '#' are resolved through the selected channel's treatment form parameter lists
 * and formatted by ConstructParamValueString. InitializeControls must run before any of these,
 * because they all write to the child controls it creates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Linq;
using GLib.UI;
using GLib.UI.Layout;

namespace Zalvibex.Memory
{
    /// <summary>
    /// One program row. It keeps the displayed state (ID, type, selection, cached wave and E-set
    /// strings) in fields and rebuilds its child controls whenever the program or program type
    /// changes.
    /// </summary>
    public class MemoryRowLayout: GHLayout
    {
        #region Members

        /// <summary>
        /// Row configurations
        /// </summary>
        protected struct RowConfig
        {
            /// <summary>
            /// Icon key for the therapy column. SetTherapyMethod writes it to the picture box
            /// unchanged.
            /// </summary>
            public string Therapy;
            /// <summary>
            /// Wave type entry. An empty string hides the column, a string containing '#' is
            /// resolved to a parameter value, and any other string is used as an icon key. A
            /// non-empty Program.WaveType takes precedence over it.
            /// </summary>
            public string WaveType;
            /// <summary>
            /// Wave detail entry. '#' means a parameter lookup, '@' means literal text after the
            /// first character, empty hides the column, and anything else is an icon key. A
            /// non-empty Program.WaveDetails takes precedence over it.
            /// </summary>
            public string WaveDetail;
            /// <summary>
            /// Icon key for the clock picture. An empty string hides the clock, and the time text
            /// then moves to x 0.
            /// </summary>
            public string Clock;
            /// <summary>
            /// When false, SetClockInfo hides the time text whatever time string it receives.
            /// </summary>
            public bool showTime;
        }

        // Wave parameter column width divider
        protected const int m_waveColMargin = 15;
        /// <summary>
        /// Width of the info canvas. Its half, 60, splits it into the wave type column on the left
        /// and the wave detail column on the right.
        /// </summary>
        protected const int m_info_Width = 120;

        // Controls
        protected GText m_ID;
        /// <summary>
        /// Only one of m_name and m_editName is created, chosen by m_editable in
        /// InitializeControls. The other stays null, so every access branches on m_editable.
        /// </summary>
        protected GText m_name;
        protected GTextBox m_editName;
        protected GPictureBox m_therapyMethod;
        /// <summary>
        /// Parent canvas for the four wave controls and the sequence text. Their locations are
        /// relative to this 120 x 30 area.
        /// </summary>
        protected GCanvas m_info;
        protected GPictureBox m_waveTypePic;
        protected GText m_waveTypeTxt;
        protected GPictureBox m_waveDetailsPic;
        protected GText m_waveDetailsTxt;
        protected GText m_sequenceDetailsTxt;
        /// <summary>
        /// Parent canvas, 70 wide, for the clock icon and the total time text.
        /// </summary>
        protected GCanvas m_clockInfo;
        protected GPictureBox m_clock;
        protected GText m_time;
        /// <summary>
        /// Program type icon. UpdateProgramType chooses its key. Empty fixed-text rows show it only
        /// while selected.
        /// </summary>
        protected GPictureBox m_disk;

        // Draw settings
        protected bool m_drawTopLine;
        /// <summary>
        /// Both line flags are read only at paint time. Changing them does not repaint the row.
        /// </summary>
        protected bool m_drawBottomLine;

        // Program data
        protected int m_programID;
        /// <summary>
        /// Set either from the program in OnProgramChanged or directly through ProgramType. With no
        /// program it is the only thing that decides the type icon and the sequential layout.
        /// </summary>
        protected XmlData.CustomProgramTypes m_programType;
        /// <summary>
        /// Null means an empty slot. The row then shows the placeholder name, its ID and no wave or
        /// clock content.
        /// </summary>
        protected Program m_program;
        protected bool m_editable;
        /// <summary>
        /// Changed only through the Selected property, whose setter always reapplies colors and
        /// image states.
        /// </summary>
        protected bool m_selected;

        // Configuration
        protected RowConfig m_config;

        // Row setting
        protected string m_programIDFormat = "D4";

        // General info
        protected string m_waveDetails = "";
        /// <summary>
        /// m_waveType and m_waveDetails hold either the program's strings or the last parsed '#'
        /// result. They are exposed read-only by the WaveType and WaveDetails properties.
        /// </summary>
        protected string m_waveType = "";
        /// <summary>
        /// Cached E-set text. It is filled from Program.ESet, or by GetESetValue when the program's
        /// value is empty and its therapy number is 35.
        /// </summary>
        protected string m_eSet = "";

        // Info column items locations
        protected int m_waveTypeX;
        /// <summary>
        /// Left edge of the detail column: 120 / 2 + 15 = 75. SetWaveInfo places detail text here.
        /// </summary>
        protected int m_waveDetailsX;
        /// <summary>
        /// Width of the wave icons, 30. It is also the icon width used when right-aligning them in
        /// each half.
        /// </summary>
        protected int m_waveColWidth;
       

        // Events
        public EventHandler ProgramChanged;
        /// <summary>
        /// Both events are raised after UpdateConfig, so handlers see the row already rebuilt.
        /// </summary>
        public EventHandler ProgramTypeChanged;

        // Row configurations
        protected readonly RowConfig[] m_rowConfigs =
        {
            new RowConfig() // 1 ET
            {
                // Entry n of this table serves therapy number n. UpdateConfig and ShowConfig read
                // m_rowConfigs[therapyNumber - 1], and only for numbers 1 through
                // m_rowConfigs.Length. Because RowConfig is a struct, reading an entry copies it,
                // so later edits to m_config never change the table.
                Therapy = "ET",
                WaveType = "S48N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 2 IO
            {
                Therapy = "IO",
                WaveType = "S103N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 3 ET
            {
                Therapy = "ET",
                WaveType = "S103N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            
            new RowConfig() // 4 ET
            {
                Therapy = "ET",
                WaveType = "S104N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 5 ET
            {
                Therapy = "ET",
                WaveType = "S105N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 6 ET
            {
                Therapy = "ET",
                WaveType = "S80N",
                WaveDetail = "S106N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 7 ET
            {
                Therapy = "ET",
                WaveType = "S80N",
                WaveDetail = "S411N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 8 ET
            {
                Therapy = "ET",
                WaveType = "S80N",
                WaveDetail = "S106N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 9 ET
            {
                Therapy = "ET",
                WaveType = "S80N",
                WaveDetail = "S109N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 10 ET
            {
                Therapy = "ET",
                WaveType = "S80N",
                WaveDetail = "S110N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 11 ET
            {
                Therapy = "ET",
                WaveType = "S104N",
                WaveDetail = "S111N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 12 ET
            {
                Therapy = "ET",
                WaveType = "S105N",
                WaveDetail = "S111N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 13 ET
            {
                Therapy = "ET",
                WaveType = "S80N",
                WaveDetail = "S111N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 14 ET
            {
                Therapy = "ET",
                WaveType = "S114N",
                WaveDetail = "S111N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 15 ET
            {
                Therapy = "ET",
                WaveType = "S51N",
                WaveDetail = "S111N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 16 ET
            {
                Therapy = "ET",
                WaveType = "S116N",
                WaveDetail = "S111N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 17 ET
            {
                Therapy = "ET",
                WaveType = "S251N",
                WaveDetail = "S111N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 18 ET
            {
                Therapy = "ET",
                WaveType = "S66N",
                WaveDetail = "@MF",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 19 ET
            {
                Therapy = "ET",
                WaveType = "S66N",
                WaveDetail = "@RS",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 20 ET
            {
                Therapy = "ET",
                WaveType = "S66N",
                WaveDetail = "@DF",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 21 ET
            {
                Therapy = "ET",
                WaveType = "S66N",
                WaveDetail = "@CP",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 22 ET
            {
                Therapy = "ET",
                WaveType = "S66N",
                WaveDetail = "@LP",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 23 ET
            {
                Therapy = "ET",
                WaveType = "S51N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 24 ET
            {
                Therapy = "ET",
                WaveType = "S251N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 25 ET
            {
                Therapy = "ET",
                WaveType = "S03N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 26 ET
            {
                Therapy = "ET",
                WaveType = "S252N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 27 S13N
            {
                Therapy = "S13N",
                WaveType = "S92N",
                WaveDetail = "@CHR",
                Clock = "",
                showTime = true
            },
            new RowConfig() // 28
            {
                Therapy = "",
                WaveType = "",
                WaveDetail = "",
                Clock = "",
                showTime = true
            },
            new RowConfig() // 29
            {
                Therapy = "",
                WaveType = "",
                WaveDetail = "",
                Clock = "",
                showTime = true
            },
            new RowConfig() // 30 S13N
            {
                Therapy = "S13N",
                WaveType = "",
                WaveDetail = "@S-D",
                Clock = "",
                showTime = true
            },
            new RowConfig() // 31 S13N
            {
                Therapy = "S13N",
                WaveType = "S412N",
                WaveDetail = "@AQ",
                Clock = "",
                showTime = true
            },
            new RowConfig() // 32 ET
            {
                Therapy = "ET",
                WaveType = "S104N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 33 IO
            {
                Therapy = "IO",
                WaveType = "S48N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 34 ET
            {
               Therapy = "ET",
                WaveType = "/",
                WaveDetail = "/",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 35 LA
            {
                Therapy = "LA",
                WaveType = "#115",
                WaveDetail = "@ESet:",
                Clock = "",
                showTime = true
            },
            new RowConfig() // 36 ET
            {
                Therapy = "ET",
                WaveType = "S89N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 37 ET
            {
                Therapy = "ET",
                WaveType = "S89N",
                WaveDetail = "S111N",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 38 ET
        {
                Therapy = "ET",
                WaveType = "S413N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 39 ET
            {
                Therapy = "ET",
                WaveType = "S413N",
                WaveDetail = "S111N",
                Clock = "",
                showTime = true
            },
            new RowConfig() // 40 US
            {
                Therapy = "US",
                WaveType = "#121",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 41 CO
            {
                Therapy = "CO",
                WaveType = "S51N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 42 CO
            {
                Therapy = "CO",
                WaveType = "S106N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 43 CO
            {
                Therapy = "CO",
                WaveType = "S411N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 44 CO
            {
                Therapy = "CO",
                WaveType = "S110N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 45 CO
            {
                Therapy = "CO",
                WaveType = "S106N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 46 CO
            {
                Therapy = "CO",
                WaveType = "S109N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 47
            {
                Therapy = "/",
                WaveType = "/",
                WaveDetail = "/",
                Clock = "/",
                showTime = false
            },
            new RowConfig() // 48 ET
            {
                Therapy = "ET",
                WaveType = "S69N",
                WaveDetail = "",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 49 CO
            {
                Therapy = "CO",
                WaveType = "S103N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 50 CO
            {
                Therapy = "CO",
                WaveType = "S104N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 51 CO
            {
                Therapy = "CO",
                WaveType = "S104N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 52 CO
            {
                Therapy = "CO",
                WaveType = "S105N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 53 CO
            {
                Therapy = "CO",
                WaveType = "S66N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 54
            {
                Therapy = "CO",
                WaveType = "S66N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 55
            {
                Therapy = "CO",
                WaveType = "S66N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 56
            {
                Therapy = "CO",
                WaveType = "S66N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 57
            {
                Therapy = "CO",
                WaveType = "S66N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 58
            {
                Therapy = "CO",
                WaveType = "S116N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 59
    {
                Therapy = "CO",
                WaveType = "S69N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
            new RowConfig() // 60
            {
                Therapy = "CO",
                WaveType = "S413N",
                WaveDetail = "#100",
                Clock = "S144",
                showTime = true
            },
        };
        #endregion

        #region Construct

        /// <summary>
        /// Constructs layout with wave type from channel configuration
        /// and empty other values.
        /// </summary>
        /// <param name="type">Program type</param>
        /// <param name="editable">Editable or fixed text</param>
        public MemoryRowLayout(int ID, XmlData.CustomProgramTypes type, bool editable)
        {
            // The program stays null on this path, so UpdateConfig shows only the formatted ID,
            // the placeholder name and the type icon key for the given type.
            m_programID = ID;
            m_programType = type;
            m_editable = editable;

            // Controls are created first because UpdateConfig writes m_ID.Text, m_disk and the
            // info controls directly.
            InitializeControls();
            UpdateConfig();
        }

        /// <summary>
        /// Constructs layout with values from the selected program
        /// </summary>
        /// <param name="program">Program of the layout</param>
        /// <param name="editable">Editable or fixed text</param>
        public MemoryRowLayout(Program program, bool editable)
        {
            // Controls must exist before Program is assigned, because the Program setter
            // immediately writes the ID, name and icons. Editable decides which name control
            // InitializeControls builds and the setter writes.
            m_editable = editable;
            InitializeControls();
            Program = program;

            // The Program setter has already run UpdateConfig through OnProgramChanged, and this
            // call repeats the same rebuild with the same program.
            UpdateConfig();
        }

        /// <summary>
        /// Creates and positions child controls
        /// </summary>
        void InitializeControls()
        {
            // Row height 40 with 2-pixel margins top and bottom. Every child below is 30 high.
            MarginTop = 2;
            MarginBottom = 2;

            Height = 40;

            // ID
            m_ID = new GText("Prg Num", 40, 30);
            m_ID.Font = Globals.FontListTxt;
            m_ID.ForeColor = Globals.ColorText1;
            m_ID.TextAlignment = GContentAlignment.MiddleCenter;
            Add(m_ID);


            // Name
            if (!m_editable)
            {
                m_name = new GText("Name", 160, 30);
                m_name.Font = Globals.FontListTxt;
                m_name.ForeColor = Globals.ColorText1;
                m_name.TextAlignment = GContentAlignment.MiddleCenter;
                // m_program is still null here in both constructors, so the name always starts as
                // string 3149. OnProgramChanged writes the real name afterwards.
                m_name.Text = (m_program == null) ? XmlData.Get_String(3149) : m_program.CustomProgramName;
                Add(m_name);
            }
            else // Editable
            {
                m_editName = new GTextBox("Name", 160, 30);
                m_editName.Font = Globals.FontListTxt;
                m_editName.Text = (m_program == null) ? XmlData.Get_String(3149) : m_program.CustomProgramName;
                m_editName.BackColor = Globals.ColorSelection;
                m_editName.Cursor = true;
                m_editName.TextAlignment = GContentAlignment.MiddleCenter;
                Add(m_editName);
            }

            // Therapy method
            m_therapyMethod = new GPictureBox(m_config.Therapy, Bitmaps.PictureStates.Normal, Bitmaps.MemoryPicDb);
            // The key given to the constructor above comes from m_config, which still holds its
            // struct default at this point. SetTherapyMethod writes the real key during
            // UpdateConfig.
            m_therapyMethod.Size = new Size(30, 30);
            m_therapyMethod.ImageAttributes = Bitmaps.ImageAttr; // Color attributes
            m_therapyMethod.MarginLeft = 5;
            m_therapyMethod.MarginRight = 5;
            Add(m_therapyMethod);

            // Info column
            m_info = new GCanvas();
            // The fixed 120 width is what the column math in SetWaveInfo and SetSequenceInfo is
            // built around.
            m_info.Width = m_info_Width; // = 120
            m_info.Height = 30;
            Add(m_info);

            // Column anchors: type at x 15 and details at 60 + 15 = 75. The width of 30 matches
            // the wave icons.
            m_waveTypeX = m_waveColMargin;
            m_waveDetailsX = m_info.Width / 2 + m_waveColMargin;
            m_waveColWidth = 30;

            // Channel wave
            m_waveTypePic = new GPictureBox(m_config.WaveType, Bitmaps.PictureStates.Normal, Bitmaps.MemoryPicDb);
            m_waveTypePic.Size = new Size(m_waveColWidth, 30);
            m_waveTypePic.ImageAttributes = Bitmaps.ImageAttr; // Color attributes
            // All info and clock controls start hidden. SetWaveInfo, SetSequenceInfo and
            // SetClockInfo decide what becomes visible.
            m_waveTypePic.Visible = false;
            m_info.Add(m_waveTypePic);

            // Channel wave txt
            m_waveTypeTxt = new GText("", 0, 30);
            m_waveTypeTxt.Font = Globals.FontListTxt;
            m_waveTypeTxt.ForeColor = Globals.ColorText1;
            m_waveTypeTxt.TextAlignment = GContentAlignment.MiddleRight;
            m_waveTypeTxt.Visible = false;
            m_info.Add(m_waveTypeTxt);

            // Wave shape details
            m_waveDetailsPic = new GPictureBox(m_config.WaveDetail, Bitmaps.PictureStates.Normal, Bitmaps.MemoryPicDb);
            m_waveDetailsPic.Size = new Size(m_waveColWidth, 30);
            m_waveDetailsPic.ImageAttributes = Bitmaps.ImageAttr; // Color attributes
            m_waveDetailsPic.Visible = false;
            m_info.Add(m_waveDetailsPic);

            m_waveDetailsTxt = new GText("", 0, 30);
            m_waveDetailsTxt.Font = Globals.FontListTxt;
            m_waveDetailsTxt.ForeColor = Globals.ColorText1;
            m_waveDetailsTxt.TextAlignment = GContentAlignment.MiddleRight;
            m_waveDetailsTxt.Visible = false;
            m_info.Add(m_waveDetailsTxt);

            // Sequential info
            m_sequenceDetailsTxt = new GText("", 0, 30);
            m_sequenceDetailsTxt.Font = Globals.FontListTxt;
            m_sequenceDetailsTxt.ForeColor = Globals.ColorText1;
            m_sequenceDetailsTxt.TextAlignment = GContentAlignment.MiddleCenter;
            m_sequenceDetailsTxt.Visible = false;
            m_info.Add(m_sequenceDetailsTxt);

            // Create total clock and time
            m_clockInfo = new GCanvas();
            // 70 pixels hold a 30-pixel clock, a 5-pixel gap and the time text. SetClockInfo sizes
            // the text to the space that remains.
            m_clockInfo.Width = 70;
            m_clockInfo.Height = 30;
            m_clockInfo.MarginLeft = 5;
            Add(m_clockInfo);

            // Total clock
            m_clock = new GPictureBox(m_config.Clock, Bitmaps.PictureStates.Normal, Bitmaps.MemoryPicDb);
            m_clock.Size = new Size(30, 30);
            m_clock.ImageAttributes = Bitmaps.ImageAttr; // Color attributes
            m_clock.Visible = false;
            m_clockInfo.Add(m_clock);

            // Total time
            string time = !m_config.showTime ? "" :
                (m_program == null) ? "" : m_program.GetTotalTreatmentTime();

            // m_config.showTime is false here, and m_program is null, so the text computed above
            // is empty. SetClockInfo fills in the real time later.
            m_time = new GText(time, 50, 30);
            m_time.Font = Globals.FontListTxt;
            m_time.ForeColor = Globals.ColorText1;
            m_time.TextAlignment = GContentAlignment.MiddleRight;
            m_time.Visible = false;
            m_clockInfo.Add(m_time);

            // Disk
            m_disk = new GPictureBox("IconOwn", Bitmaps.PictureStates.Normal, Bitmaps.MemoryPicDb);
            // The key "IconOwn" stays until UpdateProgramType sets a key for a recognised type.
            m_disk.Size = new Size(30, 30);
            m_disk.MarginLeft = 5;
            m_disk.MarginRight = 5;
            Add(m_disk);
        }
        #endregion

        #region Paint

        /// <summary>
        /// Draw row line
        /// </summary>
        void Layout_Paint(object sender, PaintEventArgs e)
        {
            // Uses the sender's ClientArea rather than this row's own, so the lines are drawn on
            // whichever layout raised the paint. Each line runs across the full client width at
            // its top or bottom edge.
            GHLayout layout = (GHLayout)sender;

            // Top line
            if (m_drawTopLine && m_visible)
            {
                int startX = layout.ClientArea.Left;
                int stopX = layout.ClientArea.Right;
                int startY = layout.ClientArea.Top;
                int stopY = layout.ClientArea.Top;

                e.Graphics.DrawLine(new Pen(Globals.ColorSeperator), startX, startY, stopX, stopY);
            }

            // Bottom line
            if (m_drawBottomLine && m_visible)
            {
                int startX = layout.ClientArea.Left;
                int stopX = layout.ClientArea.Right;
                int startY = layout.ClientArea.Bottom;
                int stopY = layout.ClientArea.Bottom;

                e.Graphics.DrawLine(new Pen(Globals.ColorSeperator), startX, startY, stopX, stopY);
            }
        }

        /// <summary>
        /// Update appearance according to the selection state
        /// </summary>
        void UpdateSelected()
        {
            // Selected rows take the selection back color and text color 4. Every picture switches
            // to its Selected image state, so icons stay readable against the new background.
            if (m_selected)
            {
                BackColor = Globals.ColorSelection;
                m_ID.ForeColor = Globals.ColorText4;
                (m_editable ? m_editName : m_name).ForeColor = Globals.ColorText4;
                m_sequenceDetailsTxt.ForeColor = Globals.ColorText4;
                m_waveDetailsTxt.ForeColor = Globals.ColorText4;
                m_waveTypeTxt.ForeColor = Globals.ColorText4;
                m_time.ForeColor = Globals.ColorText4;
                // Image states are set on all pictures, including hidden ones, so a picture made
                // visible later already has the right state.
                m_therapyMethod.SetImageState(Bitmaps.PictureStates.Selected);
                m_waveTypePic.SetImageState(Bitmaps.PictureStates.Selected);
                m_waveDetailsPic.SetImageState(Bitmaps.PictureStates.Selected);
                m_clock.SetImageState(Bitmaps.PictureStates.Selected);
                m_disk.SetImageState(Bitmaps.PictureStates.Selected);

                // An empty fixed-text row swaps its placeholder name for the type icon while
                // selected, and swaps back when deselected.
                if (m_program == null && !m_editable)
                {
                    m_name.Visible = false;
                    m_disk.Visible = true;
                }
            }
            else
            {
                // Deselecting restores a transparent background and text color 1, matching the
                // colors InitializeControls gave the controls.
                BackColor = Color.Transparent;
                m_ID.ForeColor = Globals.ColorText1;
                (m_editable ? m_editName : m_name).ForeColor = Globals.ColorText1;
                m_sequenceDetailsTxt.ForeColor = Globals.ColorText1;
                m_waveDetailsTxt.ForeColor = Globals.ColorText1;
                m_waveTypeTxt.ForeColor = Globals.ColorText1;
                m_time.ForeColor = Globals.ColorText1;
                m_therapyMethod.SetImageState(Bitmaps.PictureStates.Normal);
                m_waveTypePic.SetImageState(Bitmaps.PictureStates.Normal);
                m_waveDetailsPic.SetImageState(Bitmaps.PictureStates.Normal);
                m_clock.SetImageState(Bitmaps.PictureStates.Normal);
                m_disk.SetImageState(Bitmaps.PictureStates.Normal);

                if (m_program == null && !m_editable)
                {
                    m_name.Visible = true;
                    m_disk.Visible = false;
                }
            }

            // Invalidating the master repaints the whole row after the colors change. With no
            // master, nothing is repainted here.
            if (m_master != null)
                m_master.Invalidate();
        }
       
        /// <summary>
        /// Show program configuration
        /// </summary>
        /// <param name="program">Program object to show</param>
        public void ShowConfig(Program program)
        {
            // Rebuilds the row from a given program without storing it. m_program, m_programID and
            // the name are left as they are, and m_programType is not taken from this program
            // either.
            string totalClockTime = "";

            if (program != null)
            {
                // -1 marks "no table entry". It fails the range check below, so m_config keeps
                // whatever it held before this call.
                int therapyNumber = -1;

                if (program.Type == XmlData.CustomProgramTypes.Diagnostics)
                {
                    // Diagnostics programs have no therapy number of their own, so their original
                    // program ID is mapped. 27 maps to 27, 28 to 31, and 29, 30 and 39 all to 30.
                    // Any other ID gets no entry.
                    int origNumber = program.GetOriginalProgramID(0);
                    switch (origNumber)
                    {
                        case 27: therapyNumber = 27; break;
                        case 28: therapyNumber = 31; break;
                        case 29: case 30: case 39: therapyNumber = 30; break;
                        default: break;
                    }

                    // For diagnostics the time column shows the creation date instead of a
                    // treatment time.
                    totalClockTime = program.GetDiagnosticsCreationDate();
                }
                else
                {
                    therapyNumber = program.GetTherapyNumber(0);
                    if (therapyNumber == 35)
                    {
                        // Therapy 35 shows the E-set value in the time column. It is computed
                        // fresh here even if the program already holds one.
                        m_eSet = program.GetESetValue();
                        totalClockTime = m_eSet;
                    }
                    else
                    {
                        totalClockTime = program.GetTotalTreatmentTime();
                    }
                }

                // Valid numbers are 1 through 60, the table length. For example, therapy 6 selects
                // m_rowConfigs[5].
                if (therapyNumber > 0 && therapyNumber <= m_rowConfigs.Length)
                {
                    m_config = m_rowConfigs[therapyNumber - 1];

                    // Special case
                    if (therapyNumber == 30)
                    {
                        // Original IDs 29, 30 and 39 all share entry 30, so only the wave type
                        // icon tells them apart. For example, original ID 30 takes entry 30 with
                        // its WaveType replaced by "S93N" in the copy.
                        switch (program.GetOriginalProgramID(0))
                        {
                            case 29: m_config.WaveType = "S92N"; break; // Need to be after MF
                            case 30: m_config.WaveType = "S93N"; break; // Need to be after RS
                            case 39: m_config.WaveType = "S412N"; break; // wave for BS
                        }
                    }
                }

                // Order matters: the type icon and therapy icon come first, then either the
                // sequence text or the wave columns (each hides the other's controls), and the
                // clock column last.
                UpdateProgramType();
                SetTherapyMethod(m_config);
                if (m_programType == XmlData.CustomProgramTypes.Sequential)
                {
                    // This path always shows "1 SEQ", unlike UpdateConfig, which counts the
                    // program's sequence rows.
                    SetSequenceInfo(1, true);
                }
                else
                {
                    SetWaveInfo(m_config);
                }
                // Non-diagnostic programs other than therapy 35 get their total treatment time
                // here.
                SetClockInfo(m_config, totalClockTime);
            }
        }

        /// <summary>
        /// Update row configuration
        /// </summary>
        protected virtual void UpdateConfig()
        {
            // m_config is reset to empty strings with showTime false. A missing program or an
            // out-of-range therapy number therefore hides the therapy key, both wave columns, the
            // clock and the time.
            string totalClockTime = "";
            m_config = new RowConfig() {Therapy = "",WaveType = "",WaveDetail = "",Clock = "", showTime = false};

            if (m_program != null)
            {
                int therapyNumber = -1;

                // Get the therapy number first
                if (m_program.Type == XmlData.CustomProgramTypes.Diagnostics)
                {
                    // Same diagnostics mapping as in ShowConfig: 27 maps to 27, 28 to 31, and 29,
                    // 30 and 39 to 30.
                    int origNumber = m_program.GetOriginalProgramID(0);
                    switch (origNumber)
                    {
                        case 27: therapyNumber = 27; break;
                        case 28: therapyNumber = 31; break;
                        case 29: case 30: case 39: therapyNumber = 30; break;
                        default: break;
                    }

                    totalClockTime = m_program.GetDiagnosticsCreationDate();
                }
                else
                {
                    therapyNumber = m_program.GetTherapyNumber(0);
                    if (therapyNumber == 35)
                    {
                        // An empty stored ESet is computed once through GetESetValue and cached in
                        // m_eSet. A non-empty one is shown as it is, and m_eSet keeps the value
                        // OnProgramChanged copied from it.
                        if (m_program.ESet == "")
                        {
                            m_eSet = m_program.GetESetValue();
                            totalClockTime = m_eSet;
                        }
                        else
                        {
                            totalClockTime = m_program.ESet;
                        }
                    }
                    else
                    {
                        totalClockTime = m_program.GetTotalTreatmentTime();
                    }
                }

                if (therapyNumber > 0 && therapyNumber <= m_rowConfigs.Length)
                {
                    // Copying a struct here lets the special case below change WaveType without
                    // touching the shared table.
                    m_config = m_rowConfigs[therapyNumber - 1];

                    // Special case
                    if (therapyNumber == 30)
                    {
                        // Original IDs 29, 30 and 39 share entry 30. Only their wave type icon
                        // differs: "S92N", "S93N" or "S412N".
                        switch (m_program.GetOriginalProgramID(0))
                        {
                            case 29: m_config.WaveType = "S92N"; break; // Need to be after MF
                            case 30: m_config.WaveType = "S93N"; break; // Need to be after RS
                            case 39: m_config.WaveType = "S412N"; break; // wave for BS
                        }
                    }
                }

                // The ID text uses m_programID, which OnProgramChanged has already copied from the
                // program, formatted with m_programIDFormat. With "D4", 7 becomes "0007".
                m_ID.Text = m_programID.ToString(m_programIDFormat);
            }
            else // No program
            {
                m_ID.Text = m_programID.ToString(m_programIDFormat);
                // Empty slots hide the type icon. UpdateSelected shows it again on fixed-text rows
                // while they are selected.
                m_disk.Visible = false;
            }

            // The type icon follows m_programType, which for a loaded program is the program's own
            // type.
            UpdateProgramType();
            SetTherapyMethod(m_config);

            // The sequence layout is chosen either by the program's type or by the row's type. An
            // empty slot typed Sequential thus goes to SetSequenceInfo(), which hides the whole
            // info column.
            if(m_program != null && m_program.Type == XmlData.CustomProgramTypes.Sequential)
            {
                SetSequenceInfo();
            }
            else if (m_programType == XmlData.CustomProgramTypes.Sequential)
            {
                SetSequenceInfo();
            }
            else
            {
                // All other rows show the wave columns from the chosen config, with program
                // strings overriding it.
                SetWaveInfo(m_config);
            }
            SetClockInfo(m_config, totalClockTime);
        }

        /// <summary>
        /// Maps the row's program type to the type icon key.
        /// </summary>
        protected virtual void UpdateProgramType()
        {
            switch (m_programType)
            {
                // The default and Shared cases leave the current key unchanged, so the key from an
                // earlier type or the initial "IconOwn" remains.
                default: break;
                case XmlData.CustomProgramTypes.OwnProgram: m_disk.DbKey = "IconOwn"; break;
                case XmlData.CustomProgramTypes.Favourites: m_disk.DbKey = "IconFav"; break;
                case XmlData.CustomProgramTypes.Sequential: m_disk.DbKey = "IconIman"; break;
                case XmlData.CustomProgramTypes.Diagnostics:
                {
                    m_disk.DbKey = "IconDiag";
                }
                break;
                case XmlData.CustomProgramTypes.Shared: break;
            }
        }

        /// <summary>
        /// Set wave info column contents.
        /// Wave type and wave details can be text or icon.
        /// Custom tags can be used, which starts with '@' symbol.
        /// </summary>
        /// <param name="config">Configuration object to use</param>
        protected virtual void SetWaveInfo(RowConfig config)
        {
            // Make the sequence details invisible here
            m_sequenceDetailsTxt.Visible = false;

            /// Wave type
            if ((m_program != null) && (m_program.WaveType != ""))
            {
                // A program's own WaveType wins over the config. A value starting with "S" is
                // treated as an icon key and anything else as text.
                if (m_program.WaveType.StartsWith("S"))
                {
                    m_waveTypeTxt.Visible = false;
                    m_waveTypePic.Visible = true;
                    m_waveTypePic.DbKey = m_program.WaveType;
                }
                else
                {
                    m_waveTypePic.Visible = false;
                    m_waveTypeTxt.Visible = true;
                    m_waveTypeTxt.Text = m_program.WaveType;
                }
            }
            else if (config.WaveType == "")
            {
                // An empty config entry with no program value leaves the type column blank.
                m_waveTypeTxt.Visible = false;
                m_waveTypePic.Visible = false;
            }
            else if (config.WaveType.Contains('#'))
            {
                // '#' entries are replaced by parameter values from the selected channel. The
                // trimmed result is cached in m_waveType.
                m_waveType = ParseWaveDetails(config.WaveType).Trim();
                // Parameter formatting can itself return an icon key (DpMode 13 yields "S05N" or
                // "S06N"), so a result starting with "S" is shown as a picture rather than as
                // text.
                if (m_waveType.StartsWith("S"))
                {
                    m_waveTypeTxt.Visible = false;
                    m_waveTypePic.Visible = true;
                    m_waveTypePic.DbKey = m_waveType;
                }
                else
                {
                    m_waveTypePic.Visible = false;
                    m_waveTypeTxt.Visible = true;
                    m_waveTypeTxt.Text = m_waveType;
                }
            }
            else
            {
                // Any other non-empty entry, including "/", is used directly as the picture key.
                m_waveTypePic.Visible = true;
                m_waveTypeTxt.Visible = false;
                m_waveTypePic.DbKey = config.WaveType;
            }

            /// Wave details
            if ((m_program != null) && (m_program.WaveDetails != ""))
            {
                // A program's own WaveDetails always shows as text, never as an icon.
                m_waveDetailsTxt.Text = m_program.WaveDetails;
                m_waveDetailsTxt.Visible = true;
                m_waveDetailsPic.Visible = false;
            }
            else if (config.WaveDetail.Contains('#'))
            {
                // Unlike the wave type, the details result is not trimmed and is always shown as
                // text, even if it starts with "S".
                m_waveDetails = ParseWaveDetails(config.WaveDetail);
                m_waveDetailsTxt.Text = m_waveDetails;
                m_waveDetailsTxt.Visible = true;
                m_waveDetailsPic.Visible = false;
            }
            else if (config.WaveDetail.Contains('@'))
            {
                // Contains rather than StartsWith decides this branch, and Substring(1) drops the
                // first character. "@MF" therefore shows "MF".
                m_waveDetailsTxt.Text = config.WaveDetail.Substring(1);
                m_waveDetailsTxt.Visible = true;
                m_waveDetailsPic.Visible = false;
            }
            else
            {
                // Details are shown as an icon, if any
                m_waveDetailsTxt.Visible = false;

                // An empty detail entry hides both detail controls.
                if (config.WaveDetail == "")
                {
                    m_waveDetailsPic.Visible = false;
                }
                else
                {
                    m_waveDetailsPic.DbKey = config.WaveDetail;
                    m_waveDetailsPic.Visible = true;
                }
            }

            // Position items
            if (m_waveTypePic.Visible)
            {
                // Type icons are right-aligned in the left half: 120 / 2 - 15 - 30 = 15, and y =
                // (30 - 30) / 2 = 0.
                m_waveTypePic.Location = new Point(
                    (m_info.Width / 2) - m_waveColMargin - m_waveTypePic.Width,
                    (m_info.Height - m_waveTypePic.Height) / 2);
            }
            else if (m_waveTypeTxt.Visible)
            {
                // Type text spans x 15 with width 60 - 30 = 30, right-aligned by its own
                // TextAlignment.
                m_waveTypeTxt.Location = new Point(
                    m_waveColMargin,
                    0);
                m_waveTypeTxt.Height = m_info.Height;
                m_waveTypeTxt.Width = (m_info.Width / 2) - 30;
            }

            if (m_waveDetailsPic.Visible)
            {
                // Detail icons are right-aligned in the right half: 120 - 15 - 30 = 75.
                m_waveDetailsPic.Location = new Point(
                    m_info.Width - m_waveColMargin - m_waveDetailsPic.Width,
                    (m_info.Height - m_waveDetailsPic.Height) / 2);
            }
            else if (m_waveDetailsTxt.Visible)
            {
                // Detail text starts at m_waveDetailsX, 75, with the same 30-pixel width as the
                // type text.
                m_waveDetailsTxt.Location = new Point(
                    m_waveDetailsX,
                    0);
                m_waveDetailsTxt.Height = m_info.Height;
                m_waveDetailsTxt.Width = (m_info.Width / 2) - 30;
            }
        }

        /// <summary>
        /// Set sequencial info column
        /// </summary>
        protected virtual void SetSequenceInfo()
        {
            // A loaded program shows its sequence row count. An empty slot hides the sequence
            // text.
            if (m_program != null)
                SetSequenceInfo(m_program.GetSequenceRows().Length, true);
            else
                SetSequenceInfo(0, false);
        }

        /// <summary>
        /// Set sequencial info column
        /// </summary>
        protected virtual void SetSequenceInfo(int numOfSeq, bool visible)
        {
            // Hides all four wave controls so the sequence text alone fills the info canvas.
            // SetWaveInfo hides the sequence text in turn.
            m_waveTypePic.Visible = false;
            m_waveTypeTxt.Visible = false;
            m_waveDetailsPic.Visible = false;
            m_waveDetailsTxt.Visible = false;
            m_sequenceDetailsTxt.Visible = visible;

            // The text spans the full 120 x 30 canvas and is centered by its MiddleCenter
            // alignment.
            m_sequenceDetailsTxt.Location = new Point(0,0);
            m_sequenceDetailsTxt.Height = m_info.Height;
            m_sequenceDetailsTxt.Width = m_info.Width;

            // The text is always written, even when hidden. For example, 3 rows give "3 SEQ".
            m_sequenceDetailsTxt.Text = numOfSeq.ToString() + " SEQ";
        }

        /// <summary>
        /// Find parameters and return the value according to their key
        /// </summary>
        /// <param name="key">Parameter keys separated with key separator symbol</param>
        /// <returns>String value of the search</returns>
        private string ParseWaveDetails(string key)
        {
            // Once a match is found, the later lists are skipped. The flag is declared once for
            // the whole call, not per token.
            bool SearchSuccessful = false;
            // "#115" splits into "" and "115". The empty first token is skipped, so one parameter
            // is looked up and no separator is added.
            string[] values = key.Split('#');
            string str = "";

            // Get parameters
            FormTreatment FormMgr = Globals.FormMain.SelectedChannel.FormTreatment;
            // Values come from the treatment form of the channel currently selected in the main
            // form, not from this row's program. The parameter list is fetched first if the normal
            // list is still null.
            if (FormMgr.NormalParameterList == null)
            {
                FormMgr.GetParameterList();
            }

            // Search for parameter values
            for (int k = 0; k < values.Length; k++)
            {
                string valueStr = values[k];
                if (valueStr != "")
                {
                    // Each token must be a whole number in Int16 range. Otherwise Convert.ToInt16
                    // throws a FormatException or an OverflowException out of SetWaveInfo.
                    int ID = Convert.ToInt16(valueStr);

                    // Possible that duplicates i.e. prg 41 and prg 91, also possible that the parameter doesn't exist

                    // Search normal list first
                    for (int i = 0; i < FormMgr.NormalParameterList.Length; i++ )
                    {
                        // The first entry whose ParNr matches wins, so when a number appears more
                        // than once, the earliest index in the list is used.
                        FormParams.ParameterStructure param = FormMgr.NormalParameterList[i];
                        if (param.ParNr == ID)
                        {
                            // Values from the normal list are formatted by this class's own
                            // ConstructParamValueString. The other two lists use the treatment
                            // form's method.
                            str += ConstructParamValueString(FormMgr.NormalParameterList, i, FormParams.ValueType.Value);
                            SearchSuccessful = true;
                            break;
                        }
                    }

                    // Not found from normal list, try expert list next
                    if (SearchSuccessful == false)
                    {
                        // The expert list is searched only while no match has been found, and its
                        // values are formatted by the treatment form's own
                        // ConstructParamValueString.
                        for (int i = 0; i < FormMgr.Full_ExpertParameterList.Length; i++ )
                        {
                            FormParams.ParameterStructure param = FormMgr.Full_ExpertParameterList[i];
                            if (param.ParNr == ID)
                            {
                                str += FormMgr.ConstructParamValueString(FormMgr.Full_ExpertParameterList, i, FormParams.ValueType.Value);
                                SearchSuccessful = true;
                                break;
                            }
                        }                        
                    }

                    // Not found from expert list, try time list next
                    if (SearchSuccessful == false)
                    {
                        // The time list is searched last, under the same rule.
                        for (int i = 0; i < FormMgr.ExpertTimeList.Length; i++)
                        {
                            FormParams.ParameterStructure param = FormMgr.ExpertTimeList[i];
                            if (param.ParNr == ID)
                            {
                                str += FormMgr.ConstructParamValueString(FormMgr.ExpertTimeList, i, FormParams.ValueType.Value);
                                SearchSuccessful = true;
                                break;
                            }
                        }
                    }

                    // Add space between parameters
                    if (k + 1 < values.Length)
                        str += " ";
                }
            }

            // Values are joined with single spaces. "#1#2" gives the value of parameter 1, a
            // space, then the value of parameter 2. A token with no match adds nothing but still
            // gets its separator.
            return str;
        }

        /// <summary>
        /// Set clock info column contents
        /// </summary>
        /// <param name="config">Configuration object to use</param>
        protected virtual void SetClockInfo(RowConfig config, string totalTime)
        {
            // Total clock
            if (config.Clock == "")
            {
                // An empty clock key hides the icon, and the time text then starts at x 0.
                m_clock.Visible = false;
            }
            else
            {
                m_clock.DbKey = config.Clock;
                m_clock.Visible = true;
            }

            // Total time
            if (config.showTime)
            {
                // The time text is shown whenever showTime is true, even if totalTime is empty.
                m_time.Visible = true;
                m_time.Text = totalTime;
            }
            else
            {
               m_time.Visible = false;
            }

            // clockX is where the time text starts, shifted right by the clock icon when one is
            // shown.
            int clockX = 0;
            if (m_clock.Visible)
            {
                m_clock.Location = new Point(
                    0,
                    (m_clockInfo.Height - m_clock.Height) / 2);
                // With the clock visible, the time text starts at 30 + 5 = 35.
                clockX += m_clock.Width + 5;
            }

            if (m_time.Visible)
            {
                m_time.Location = new Point(
                    clockX,
                    0);
                m_time.Height = m_clockInfo.Height;
                // Width is the canvas minus the start minus a 5-pixel right gap: 70 - 35 - 5 = 30
                // with a clock, and 70 - 0 - 5 = 65 without.
                m_time.Width = m_clockInfo.Width - clockX - 5;
            }
        }

        /// <summary>
        /// Formats one parameter of a list as display text, driven first by its DpMode and then,
        /// for some modes, by its Unit. Unit names come from string IDs 3000 + Unit or fixed IDs.
        /// Any DpMode or Unit not handled below returns an empty string.
        /// </summary>
        public static string ConstructParamValueString(FormParams.ParameterStructure[] ParameterList, int ParameterIndex, FormParams.ValueType Value_Type)
        {
            // Value_Type picks which number is formatted: Value, Var_Min or Var_Max. Any other
            // type leaves dValue at 0.0.
            string sValue = "";
            double dValue = 0.0;
            if (Value_Type == FormParams.ValueType.Value)
            {
                dValue = ParameterList[ParameterIndex].Value;
            }
            else if (Value_Type == FormParams.ValueType.Min)
            {
                dValue = ParameterList[ParameterIndex].Var_Min;
            }
            else if (Value_Type == FormParams.ValueType.Max)
            {
                dValue = ParameterList[ParameterIndex].Var_Max;
            }

            // The parameter's DpMode chooses the formatting branch below.
            int DpMode = ParameterList[ParameterIndex].DpMode;

            switch (DpMode)
            {

                // DpMode 1 formats by unit. Units 1, 2, 3, 5, 11, 18, 20, 23 and 27 produce text,
                // while units 4 and 19 and unknown units return an empty string.
                case 1:
                    switch (ParameterList[ParameterIndex].Unit)
                    {
                        // Unit 1 appends a literal percent sign after a space, so 50 gives "50 %".
                        case 1:
                            sValue = dValue + " " + "%";
                            break;

                        case 2:
                            // Units 2, 3, 5 and 11 append the string whose ID is 3000 + Unit. For
                            // example, unit 2 appends string 3002.
                            sValue = dValue + " " + XmlData.Get_String(3000 + ParameterList[ParameterIndex].Unit);
                            break;

                        case 3:
                            sValue = dValue + " " + XmlData.Get_String(3000 + ParameterList[ParameterIndex].Unit);
                            break;

                        case 4:
                            break;

                        case 5:
                            sValue = dValue + " " + XmlData.Get_String(3000 + ParameterList[ParameterIndex].Unit);
                            break;
                        case 11:
                            sValue = dValue + " " + XmlData.Get_String(3000 + ParameterList[ParameterIndex].Unit);
                            break;
                        case 19:
                            break;

                        // Unit 18 scales in bands with one of three suffixes: below 1000 as is
                        // with string 3005, below 1,000,000 divided by 1000 with string 3004, and
                        // above that divided by 1,000,000 with string 3003.
                        case 18:
                            if (dValue < 1000)
                            {
                                sValue = dValue + " " + XmlData.Get_String(3005);
                            }
                            else if (dValue < 10000)
                            {
                                // Between 1000 and 9999 one decimal is forced. 2500 gives "2.5"
                                // plus string 3004, in the current culture's number format.
                                double f = dValue / 1000;
                                sValue = f.ToString("#,0.0") + " " + XmlData.Get_String(3004);
                            }
                            else if (dValue < 1000000)
                            {
                                // From 10,000 the quotient uses default double formatting, so
                                // 25,000 gives "25" with no forced decimal.
                                double f = dValue / 1000;
                                sValue = f + " " + XmlData.Get_String(3004);
                            }
                            else
                            {
                                // 2,000,000 gives "2.0" plus string 3003.
                                double f = dValue / 1000000;
                                sValue = f.ToString("#,0.0") + " " + XmlData.Get_String(3003);
                            }
                            break;

                        // Unit 20 always divides by 10. Below 100 it forces one decimal, so 45
                        // gives "4.5", while 150 gives "15". Both use string 3018.
                        case 20:
                            {
                                if (dValue < 100)
                                {
                                    double f = dValue / 10;
                                    sValue = f.ToString("#,0.0") + " " + XmlData.Get_String(3018);
                                }
                                else
                                {
                                    double f = dValue / 10;
                                    sValue = f + " " + XmlData.Get_String(3018);
                                }
                            }
                            break;
                        // Unit 23 divides by 10 with string 3002 below 10,000, and by 10,000 with
                        // string 3018 from 10,000 up. One decimal is forced below 100 and in the
                        // 10,000 to 99,999 band, so 25,000 gives "2.5" plus string 3018.
                        case 23:
                            if (dValue < 100)
                            {
                                double f = dValue / 10;
                                sValue = f.ToString("#,0.0") + " " + XmlData.Get_String(3002);
                            }
                            else if (dValue < 10000)
                            {
                                double f = dValue / 10;
                                sValue = f + " " + XmlData.Get_String(3002);
                            }
                            else if (dValue < 100000)
                            {
                                double f = dValue / 10000;
                                sValue = f.ToString("#,0.0") + " " + XmlData.Get_String(3018);
                            }
                            else
                            {
                                double f = dValue / 10000;
                                sValue = f + " " + XmlData.Get_String(3018);
                            }
                            break;
                        // Unit 27 works like unit 23 without the last band. From 10,000 up it
                        // divides by 10,000 with default formatting, so 20,000 gives "2" plus
                        // string 3018.
                        case 27:
                            if (dValue < 100)
                            {
                                double f = dValue / 10;
                                sValue = f.ToString("#,0.0") + " " + XmlData.Get_String(3002);
                            }
                            else if (dValue < 10000)
                            {
                                double f = dValue / 10;
                                sValue = f + " " + XmlData.Get_String(3002);
                            }
                            else
                            {
                                double f = dValue / 10000;
                                sValue = f + " " + XmlData.Get_String(3018);
                            }
                            break;
                        default:
                            break;
                    } //switch (ParameterList[ParameterIndex].Unit)

                    break;

                case 2:
                    break;

                // DpMode 3 and DpMode 9 behave the same: unit 4 appends string 3004 without
                // scaling, and any other unit gives the bare number.
                case 3:     //Number 
                    if (ParameterList[ParameterIndex].Unit == 4)
                    {
                        sValue = dValue + " " + XmlData.Get_String(3004);
                    }
                    else
                    {
                        sValue = dValue.ToString();
                    }
                    break;

                case 4:
                    break;

                case 5:
                    break;

                // DpMode 6 appends the unit string for any Unit. An ID 3000 + Unit with no string
                // behind it is still looked up.
                case 6:
                    sValue = dValue + " " + XmlData.Get_String(3000 + ParameterList[ParameterIndex].Unit);
                    break;

                // DpMode 7 appends a unit string only for units 1, 2, 3 and 10. Other units give
                // the bare number.
                case 7:
                    switch (ParameterList[ParameterIndex].Unit)
                    {
                        // BCD data formats
                        case 1:
                        case 2:
                        case 3:
                        case 10:
                            {
                                sValue = dValue + " " + XmlData.Get_String(3000 + ParameterList[ParameterIndex].Unit);
                            } break;
                        default:
                            sValue = dValue.ToString();
                            break;
                    }
                    break;
                    
                case 8:
                    break;

                case 9:
                    if (ParameterList[ParameterIndex].Unit == 4)
                    {
                        sValue = dValue + " " + XmlData.Get_String(3004);
                    }
                    else
                    {
                        sValue = dValue.ToString();
                    }
                    break;

                // DpMode 10 shows seconds as minutes:seconds, for example 3725 gives "62:05". Only
                // Hours and Minutes go into the minute count, so whole days are left out: 90061
                // gives "61:01".
                case 10:
                    {
                        TimeSpan ts = TimeSpan.FromSeconds(dValue);
                        int m = (ts.Hours * 60) + ts.Minutes;
                        sValue = m + ":" + TimeSpan.FromSeconds(dValue).Seconds.ToString("D2");
                    } break;

                case 11:
                    sValue = dValue + " " + XmlData.Get_String(3003);
                    break;

                // DpMode 12 maps steps 1 to 6 onto multiples of ten, with string 3001 attached
                // without a space. 3 gives "30", 6 gives "100", and any other step gives an empty
                // string.
                case 12:
                    {
                        int i = (int)dValue;
                        switch (i)
                        {
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                                {
                                    // The cast happens before the multiply, so any fraction of
                                    // dValue is dropped first.
                                    int j = (int)dValue * 10;
                                    sValue = j + XmlData.Get_String(3001);
                                } break;
                            case 6:
                                sValue = "100" + XmlData.Get_String(3001);
                                break;

                        } //switch (i)
                    } break;

                // DpMode 13 returns an icon key instead of text: 5 gives "S06N" and every other
                // value gives "S05N". SetWaveInfo shows such results as pictures.
                case 13:
                    {
                        int j = (int)dValue;
                        switch (j)
                        {
                            case 5:
                                sValue = "S06N";
                                break;
                            case 6:
                                sValue = "S05N";
                                break;
                            default:
                                sValue = "S05N";
                                break;
                        }
                    } break;

                case 14:
                    break;

                case 15:
                    break;

                case 16:
                    break;

                case 17:
                    break;

                case 18:
                    break;

                case 19:
                    break;

                case 20:
                    break;

                // DpMode 21 appends strings 3002, 3003 or 3005 for units 2, 3 or 5. Other units
                // give an empty string.
                case 21:
                    switch (ParameterList[ParameterIndex].Unit)
                    {
                        case 2:
                            sValue = dValue + " " + XmlData.Get_String(3002);
                            break;
                        case 3:
                            sValue = dValue + " " + XmlData.Get_String(3003);
                            break;
                        case 5:
                            sValue = dValue + " " + XmlData.Get_String(3005);
                            break;
                        default:
                            break;
                    }
                    break;

                case 22:
                    sValue = dValue.ToString();
                    break;

                // DpMode 23 always divides by 1000 with default formatting, so 1500 gives "1.5"
                // plus string 3004.
                case 23:
                    {
                        double k = dValue / 1000;
                        sValue = k + " " + XmlData.Get_String(3004);
                    } break;

                case 24:
                    break;

                case 25:
                    break;

                case 26:

                    break;

                case 27:
                    sValue = dValue.ToString();
                    break;

                // DpModes 52 and 53 also set Enabled on the formatted entry of the caller's array,
                // so formatting changes the list passed in.
                case 52:
                    sValue = dValue + " " + XmlData.Get_String(3011);
                    ParameterList[ParameterIndex].Enabled = true ;
                    break;

                case 53:
                    sValue = dValue + " " + XmlData.Get_String(3012);
                    ParameterList[ParameterIndex].Enabled = true ;
                    break;

                case 54:

                    break;

                case 55:


                    break;

                // For parameter 144 a value of 0 shows the string whose ID is stored in the
                // entry's REG12. Any other value uses 3005 below 1000, or is divided by 1000 with
                // 3004, so 2500 gives "2.5" plus string 3004.
                case 56:
                    if (ParameterList[ParameterIndex].ParNr == 144 && dValue == 0)
                    {
                        sValue = XmlData.Get_String(ParameterList[ParameterIndex].REG12);
                    }
                    else
                    {
                        if (dValue < 1000)
                            sValue = dValue + " " + XmlData.Get_String(3005);
                        else
                        {
                            double f = dValue / 1000;
                            sValue = (f) + " " + XmlData.Get_String(3004);
                        }
                    }
                    break;
            } //switch (DpMode)

            // An empty result adds nothing to ParseWaveDetails' output, but its separator space is
            // still added there.
            return sValue;
        }
        /// <summary>
        /// Set therapy method icon
        /// </summary>
        /// <param name="config">Configuration object to use</param>
        protected virtual void SetTherapyMethod(RowConfig config)
        {
            // The key is written even when empty, which is the case for an empty slot or an
            // unmapped therapy number.
            m_therapyMethod.DbKey = config.Therapy;
        }

        /// <summary>
        /// Program changed event
        /// </summary>
        /// <param name="e">EventArgs</param>
        public void OnProgramChanged(EventArgs e)
        {
            // A loaded program supplies the ID, type, wave strings, E-set and name. This keeps
            // m_programID and m_programType in step with the program before UpdateConfig reads
            // them.
            if (m_program != null)
            {
                m_programID = m_program.ID;
                m_programType = m_program.Type;
                m_waveDetails = m_program.WaveDetails;
                m_waveType = m_program.WaveType;
                m_eSet = m_program.ESet;
                // The ID text is written from the program directly, and UpdateConfig writes it
                // again from m_programID.
                m_ID.Text = m_program.ID.ToString(m_programIDFormat);
                if (m_editable)
                    m_editName.Text = m_program.CustomProgramName;
                else
                    m_name.Text = m_program.CustomProgramName;
            }
            else
            {
                // Clearing the program empties the cached strings and restores the placeholder
                // name. m_programID and m_programType keep their old values, so the ID and type
                // icon stay as they were.
                m_waveDetails = "";
                m_waveType = "";
                m_eSet = "";
                if (m_editable)
                    m_editName.Text = XmlData.Get_String(3149);
                else
                    m_name.Text = XmlData.Get_String(3149);
            }

            // The row is rebuilt before subscribers are told, so a ProgramChanged handler sees the
            // new content.
            UpdateConfig();

            // This fires on every Program assignment, including assigning the same program again
            // or null.
            if (ProgramChanged != null)
            {
                ProgramChanged(this, e);
            }
        }

        /// <summary>
        /// Program type changed event
        /// </summary>
        /// <param name="e">EventArgs</param>
        public void OnProgramTypeChanged(EventArgs e)
        {
            // Changing only the type can switch the row between the wave and sequence layouts and
            // change the type icon, so the full config is rebuilt.
            UpdateConfig();

            if (ProgramTypeChanged != null)
            {
                ProgramTypeChanged(this, e);
            }
        }

        protected override void OnFocusedChanged(EventArgs e)
        {
            // lets change focus to not conflict two the FormConfigMemory key handling
            if (m_editName != null)
            {
                // When the row gains focus, an editable row passes the focus straight to its name
                // box. Losing focus changes nothing here.
                if(m_focused == true)
                    m_editName.Focused = true; 
            }

            base.OnFocusedChanged(e);
        }
        #endregion

        #region Override function
        /// <summary>
        /// Paint method for classes derived from this base class.
        /// </summary>
        /// <param name="e"></param>
        public override void OnPaint(PaintEventArgs e)
        {
            // The base paints first, so the separator lines are drawn over the row background and
            // selection color.
            base.OnPaint(e);

            // Top line
            if (m_drawTopLine && m_visible)
            {
                int startX = ClientArea.Left;
                int stopX = ClientArea.Right;
                int startY = ClientArea.Top;
                int stopY = ClientArea.Top;

                // The top line runs along ClientArea.Top across the full client width. The pen is
                // disposed after each line.
                using (Pen pen = new Pen(Globals.ColorSeperator))
                    e.Graphics.DrawLine(pen, startX, startY, stopX, stopY);
            }

            // Bottom line
            if (m_drawBottomLine && m_visible)
            {
                // The bottom line uses ClientArea.Bottom. Both lines are drawn only while the row
                // is visible.
                int startX = ClientArea.Left;
                int stopX = ClientArea.Right;
                int startY = ClientArea.Bottom;
                int stopY = ClientArea.Bottom;

                using (Pen pen = new Pen(Globals.ColorSeperator))
                    e.Graphics.DrawLine(pen, startX, startY, stopX, stopY);
            }
        }
        #endregion

        #region Properties

        public bool Selected
        {
            get { return m_selected; }
            set
            {
                m_selected = value;
                // Every set reapplies colors and image states and invalidates the master, even
                // when the value has not changed.
                UpdateSelected();
            }
        }

        public Program Program
        {
            get { return m_program; }
            set
            {
                // Setting the program is what triggers the whole refresh: OnProgramChanged copies
                // its values, rebuilds the row and raises ProgramChanged.
                m_program = value;
                OnProgramChanged(new EventArgs());
            }
        }

        /// <summary>
        /// Reads and writes whichever name control exists. With an editable row this returns what
        /// the user has typed, not the program's CustomProgramName.
        /// </summary>
        public string ProgramName
        {
            get
            {
                if(m_editable)
                    return m_editName.Text;

                return  m_name.Text;
            }
            set
            {
                if (!m_editable)
                    m_name.Text = value;
                else
                    m_editName.Text = value;
            }
        }

        public int ProgramID
        {
            // The getter parses the displayed text, not m_programID. After a negative value the
            // text is "", on which Convert.ToInt16 throws a FormatException, and IDs above 32767
            // overflow Int16.
            get { return Convert.ToInt16(m_ID.Text); }
            set 
            {
                // A negative value blanks the displayed number but is still stored in m_programID.
                m_ID.Text = (value < 0) ? "" : value.ToString(m_programIDFormat);
                m_programID = value;
            }
        }

        /// <summary>
        /// Setting the type rebuilds the row through OnProgramTypeChanged and raises
        /// ProgramTypeChanged.
        /// </summary>
        public XmlData.CustomProgramTypes ProgramType
        {
            get { return m_programType; }
            set 
            {
                m_programType = value;
                OnProgramTypeChanged(new EventArgs());
            }
        }

        /// <summary>
        /// Changes show on the next paint, since neither setter invalidates the row.
        /// </summary>
        public bool DrawTopLine
        {
            get { return m_drawTopLine; }
            set { m_drawTopLine = value; }
        }

        public bool DrawBottomLine
        {
            get { return m_drawBottomLine; }
            set { m_drawBottomLine = value; }
        }

        /// <summary>
        /// Get or set format string that is used with
        /// integer data on ID and Priority columns.
        /// </summary>
        public string ProgramIDFormat
        {
            // A new format applies only the next time the ID text is written, through ProgramID,
            // OnProgramChanged or UpdateConfig.
            get { return m_programIDFormat; }
            set { m_programIDFormat = value; }
        }

        /// <summary>
        /// Disk symbol visibility status
        /// </summary>
        public bool DiskSymbolVisible
        {
            // Direct control of the type icon. UpdateConfig and UpdateSelected can later hide or
            // show it again for empty slots.
            get { return m_disk.Visible; }
            set { m_disk.Visible = value; }
        }

        /// <summary>
        /// Holds the program's WaveDetails, or the last '#' parse result written by SetWaveInfo.
        /// </summary>
        public string WaveDetails
        {
            get { return m_waveDetails; }
        }
        public string WaveType
        {
            get { return m_waveType; }
        }
        /// <summary>
        /// The E-set text copied from the program, or computed by GetESetValue for therapy 35 when
        /// the program had none.
        /// </summary>
        public string ESet
        {
            get { return m_eSet; }
        }
        #endregion
    }
}
