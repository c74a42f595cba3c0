using System;
using Zalvibex.Datafiles;

namespace Zalvibex
{
    /// <summary>
    /// Read-only view of one program record of a Programs dataset (factory, custom, shared or
    /// diagnostics) with its sequence steps.
    /// </summary>
    public class Program
    {
        private Programs.ProgramRow m_row;

        public Program(Programs.ProgramRow row)
        {
            m_row = row;
        }

        public int ID { get { return m_row.ID; } }

        /// <summary>
        /// The factory program the hardware knows this program by.
        /// </summary>
        public int OriginalProgramID { get { return m_row.OriginalProgramID; } }

        public string CustomProgramName { get { return m_row.CustomProgramName; } }

        public XmlData.CustomProgramTypes Type
        {
            get
            {
                XmlData.CustomProgramTypes type;
                return Enum.TryParse(m_row.CustomProgramType, out type) ? type : XmlData.CustomProgramTypes.Default;
            }
        }

        /// <summary>
        /// String number of the program's name, -1 to use the therapy's name.
        /// </summary>
        public int StrNr { get { return m_row.StrNr; } }

        public string ESet { get { return m_row.ESet; } }

        public string WaveType { get { return m_row.WaveType; } }

        public string WaveDetails { get { return m_row.WaveDetails; } }

        public int SequenceCount { get { return GetSequenceRows().Length; } }

        public Programs.SequenceRow[] GetSequenceRows()
        {
            return m_row.GetSequenceRows();
        }

        /// <summary>
        /// The channel can take the program: its therapy's module and outputs are not held by the
        /// other channel.
        /// </summary>
        public bool IsLoadable(Channel channel)
        {
            int ther = GetTherapyNumber(0);
            switch (channel.Get_TherapyType(ther))
            {
                case Channel.TherapyTypes.US:
                    return XmlData.IsPH(OriginalProgramID) ? channel.PH_Enabled : channel.US_Enabled;
                case Channel.TherapyTypes.LA:
                    return channel.LA_Enabled;
                case Channel.TherapyTypes.CO:
                    return channel.CO_Enabled;
                default:
                    if (XmlData.Get2ChMode(ID))
                        return channel.TWO_CH_Enabled;
                    if (XmlData.IsDiagnostic(ther))
                        return channel.SD_Enabled;
                    if (XmlData.IsIO(ther))
                        return channel.IO_Enabled;
                    return channel.ET_Enabled;
            }
        }

        public int GetOriginalProgramID(int step)
        {
            return GetSequenceRows()[step].OriginalProgramID;
        }

        public int GetTherapyNumber(int step)
        {
            return GetSequenceRows()[step].Ther;
        }

        /// <summary>
        /// The step's treatment time (parameter 6, 7, 8 or 1028, in seconds) as minutes:seconds.
        /// </summary>
        public string GetTreatmentTime(int step)
        {
            return FormatTime(GetStepValue(step, 6, 7, 8, 1028));
        }

        public string GetTotalTreatmentTime()
        {
            int total = 0;
            for (int i = 0; i < SequenceCount; i++)
                total += Math.Max(0, GetStepValue(i, 6, 7, 8, 1028));
            return FormatTime(total);
        }

        public string GetDiagnosticsCreationDate()
        {
            return m_row.CreationDate;
        }

        /// <summary>
        /// The laser energy setting (parameter 111, in joules) of the first step.
        /// </summary>
        public string GetESetValue()
        {
            return GetStepValue(0, 111) + " " + XmlData.Get_String(3010);
        }

        /// <summary>
        /// Value of the first of the given parameters that the step's therapy has, -1 if none.
        /// </summary>
        private int GetStepValue(int step, params int[] parNrs)
        {
            Programs.SequenceRow seq = GetSequenceRows()[step];
            ParameterPositions.PositionsRow[] positions = XmlData.XMLParameterPositions.Ther.FindByID(seq.Ther).GetPositionsRows();
            for (int k = 0; k < positions.Length; k++)
                if (Array.IndexOf(parNrs, positions[k].ParNr) >= 0)
                    return (int)seq[k + 4];
            return -1;
        }

        private static string FormatTime(int seconds)
        {
            if (seconds < 0)
                return "";
            return (seconds / 60) + ":" + (seconds % 60).ToString("D2");
        }
    }
}
