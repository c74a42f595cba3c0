/*
 * A list entry that wraps a MemoryRowLayout as its control, built either from an ID and a type or
 * from a Program. It keeps the constructor's ID and passes selection changes on to the layout.
 */
using System;
using static Zalvibex.XmlData;

namespace Zalvibex.Memory
{
    public class MemoryRow : GLib.UI.GListViewItem
    {
        private MemoryRowLayout m_rowLayout;
        private int m_programID;

        public MemoryRow(int ID, CustomProgramTypes type, bool editable)
        {
            m_programID = ID;
            m_rowLayout = new MemoryRowLayout(ID, type, editable);
            m_rowLayout.DrawBottomLine = true;
            this.Control = m_rowLayout;
        }

        public MemoryRow(Program program, bool editable)
        {
            m_programID = program.ID;
            m_rowLayout = new MemoryRowLayout(program, editable);
            m_rowLayout.DrawBottomLine = true;
            this.Control = m_rowLayout;
        }

        /// <summary>
        /// Replaces the layout's program; ProgramID keeps the value from the constructor, so the
        /// two can differ afterwards.
        /// </summary>
        public void AddProgram(Program program)
        {
            m_rowLayout.Program = program;
        }

        /// <summary>
        /// Copies the item's selection state to the layout so that it can draw itself as selected.
        /// </summary>
        protected override void OnSelectedChanged(EventArgs e)
        {
            m_rowLayout.Selected = base.Selected;
        }

        public int ProgramID
        {
            get { return m_programID; }
        }

        public Program Program
        {
            get { return m_rowLayout.Program; }
        }
    }
}
