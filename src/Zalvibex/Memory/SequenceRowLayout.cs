/*
 * Shows a single sequence of a program as a memory row, in place of the whole program. SetSequence
 * stores the program, its ID, its type and the sequence index, clears the name text, then calls
 * UpdateConfig. UpdateConfig picks a row configuration from the sequence's therapy number and
 * passes it to the therapy, wave and clock setters. The SequenceNumber setter instead refreshes
 * the "SEQ" label and raises SequenceNumberChanged.
 */
using System;
using System.Drawing;

using GLib.UI;

namespace Zalvibex.Memory
{
    class SequenceRowLayout : MemoryRowLayout
    {
        /// <summary>
        /// Index of the shown sequence; UpdateConfig only uses it while it is below the length of
        /// the program's GetSequenceRows().
        /// </summary>
        private int m_sequenceNumber;

        /// <summary>
        /// Raised by OnSequenceNumberChanged after the SEQ label is rewritten, with this row as the
        /// sender.
        /// </summary>
        public EventHandler SequenceNumberChanged;

        /// <summary>
        /// Both constructors apply the same changes after the base setup: the ID text is aligned
        /// bottom-left and the disk icon is made visible with its database key.
        /// </summary>
        public SequenceRowLayout(int ID, XmlData.CustomProgramTypes type, bool editable)
            : base(ID, type, editable)
        {
            //MemoryRowLayout definition
            this.m_ID.TextAlignment = GContentAlignment.BottomLeft;
            this.m_disk.Visible = true;
            this.m_disk.DbKey = "IconIman";
        }

        public SequenceRowLayout(Program program, bool editable)
            : base(program, editable)
        {
            //MemoryRowLayout definition
            this.m_ID.TextAlignment = GContentAlignment.BottomLeft;
            this.m_disk.Visible = true;
            this.m_disk.DbKey = "IconIman";
        }

        public void SetSequence(Program program, int sequence)
        {
            // A null program returns at once, so the row keeps its earlier program and index.
            if (program == null)
                return;

            m_program = program;
            m_programID = m_program.ID;
            m_programType = m_program.Type;
            // The field is set directly, so neither the SEQ label nor SequenceNumberChanged is
            // updated here.
            m_sequenceNumber = sequence;
            if (m_editable)
            {
                this.m_editName.Text = "";
            }
            else
                m_name.Text = "";

            UpdateConfig();

        }

        protected override void UpdateConfig()
        {
            // Stays empty unless the index is in range, so the time text is blank otherwise.
            String sequenceTime = "";

            //default config
            m_config = new RowConfig()
            {
                Therapy = "",
                WaveType = "",
                WaveDetail = "",
                Clock = "",
                showTime = false
            };
            
            if (m_program != null)
            {
                if (m_sequenceNumber < m_program.GetSequenceRows().Length)
                {
                    int therapyNumber = m_program.GetTherapyNumber(m_sequenceNumber);

                    // The therapy number is 1-based: 3 selects m_rowConfigs[2], while 0 or a
                    // number above the array length keeps the blank default.
                    if (therapyNumber > 0 && therapyNumber <= m_rowConfigs.Length)
                        m_config = m_rowConfigs[therapyNumber - 1];

                    m_ID.Text = m_programID.ToString(m_programIDFormat);

                    sequenceTime = m_program.GetTreatmentTime(m_sequenceNumber);
                }
            }
            else
            {
                // With no program, only the stored ID is shown and the blank default hides the
                // clock and time.
                m_ID.Text = m_programID.ToString(m_programIDFormat);
            }

            SetTherapyMethod(m_config);

            SetWaveInfo(m_config);

            SetClockInfo(m_config, sequenceTime);
        }

        protected override void SetClockInfo(RowConfig config, string totalTime)
        {
            if (config.Clock == "")
            {
                m_clock.Visible = false;
            }
            else
            {
                m_clock.DbKey = config.Clock;
                m_clock.Visible = true;
            }

            if (config.showTime)
            {
                m_time.Visible = true;
                m_time.Text = totalTime;
            }
            else
            {
                m_time.Visible = false;
            }

            // The time text starts after the clock plus a 5-pixel gap: a 20-pixel clock gives left
            // = 25, and the time then fills the remaining m_clockInfo.Width - 25.
            int left = 0;
            if (m_clock.Visible)
            {
                m_clock.Location = new Point(0, (m_clockInfo.Height - m_clock.Height) / 2);
                left += m_clock.Width + 5;
            }

            if (m_time.Visible)
            {
                m_time.Location = new Point(left, 0);
                m_time.Height = m_clockInfo.Height;
                m_time.Width = m_clockInfo.Width - left;
            }
        }

        /// <summary>
        /// Mikor biztos, hogy nem programot jelenít meg, hanem egy benne lév szekvenciát, ezt le tudjuk kérdezni
        /// az adott szekvencia orszámát külön, mert ilyenkor a kijelzőben  ez lesz meghatározó nem pedig	 
        /// </summary>
        public void OnSequenceNumberChanged(EventArgs e)
        {
            // For example, index 4 gives the text "4 SEQ".
            m_sequenceDetailsTxt.Text = m_sequenceNumber.ToString() + " SEQ";

            if (SequenceNumberChanged != null)
                SequenceNumberChanged(this, e);
        }

        #region Properties

        /// <summary>
        /// Mikor biztos, hogy nem programot jelenít meg, hanem egy benne lév szekvenciát, ezt le tudjuk kérdezni
        /// az adott szekvencia orszámát külön, mert ilyenkor a kijelzőben  ez lesz meghatározó nem pedig	 
        /// </summary>
        public int SequenceNumber
        {
            get { return m_sequenceNumber; }
            set 
            {
                m_sequenceNumber = value;
                // The setter does not call UpdateConfig, so the therapy, wave and clock parts keep
                // showing the previous sequence.
                OnSequenceNumberChanged(new EventArgs());
            }
        }
        #endregion
    }
}
