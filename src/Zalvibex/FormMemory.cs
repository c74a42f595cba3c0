/*
 * Keeps three pieces of state between its handlers: State, SelectedType and NewSequence.
 * InitMemoryForm picks the starting category, and every finished action ends in ShowList, which
 * hides all layouts and reloads the list. In save state a list click opens one dialog layout
 * through Show_Dialog; its Apply handler changes the dataset returned by ProgramsOf, then Write
 * saves that dataset's file. A sequence may pass through two dialogs, SequenceLayout and then
 * SaveLayout, with NewSequence holding the scratch copy between them until Apply or Cancel clears
 * it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GLib.UI;
using GLib.UI.Layout;
using Zalvibex.Datafiles;
using Zalvibex.Memory;
using Zalvibex.Memory.Layout;

namespace Zalvibex
{
    /// <summary>
    /// The program memory of a channel. Its FenrobexBox hosts the memory layouts, one visible at a
    /// time, beside the choice of category. The layouts only draw and raise events: every change
    /// is made here, written with XmlData's Write_* method of its file, and the list reloads.
    /// Load state lists the programs of a category; save state lists the slots of a category for
    /// the channel's current program.
    /// </summary>
    public class FormMemory : UserControl
    {
        #region VARIABLES

        /// <summary>
        /// ShowList sets the list's mode and which category rows are enabled from this value.
        /// </summary>
        public enum States { LoadState, SaveState }

        public FenrobexBox GeneralTemplate;
        public States State;
        /// <summary>
        /// The shown category; through ProgramsOf it also selects the dataset that is edited and
        /// the file that Write saves.
        /// </summary>
        public XmlData.CustomProgramTypes SelectedType = XmlData.CustomProgramTypes.OwnProgram;

        /// <summary>
        /// ListLayout raises the list events; every other layout raises ApplyClicked and
        /// CancelClicked, handled below.
        /// </summary>
        public ListLayout ListLayout;
        public SaveLayout SaveLayout;
        public OverWriteLayout OverWriteLayout;
        public SaveDefaultLayout SaveDefaultLayout;
        public SequenceLayout SequenceLayout;
        public RenameLayout RenameLayout;
        public DeleteLayout DeleteLayout;

        private Channel ThisChannel;
        private FormMain FormMain;
        /// <summary>
        /// Holds the category rows and the save-default text; hidden while a dialog layout is open.
        /// </summary>
        private GCanvas CategoryBar = new GCanvas();
        /// <summary>
        /// Both arrays are indexed like Categories; CategoryRow_Click maps a clicked row back to
        /// its category by this index.
        /// </summary>
        private GButton[] CategoryButtons = new GButton[5];
        private GHLayout[] CategoryRows = new GHLayout[5];
        private GText SaveDefaultText;

        /// <summary>
        /// The categories in the order of the wizard's memory path (Mem_Path), with their icons
        /// and names.
        /// </summary>
        private static readonly XmlData.CustomProgramTypes[] Categories = { XmlData.CustomProgramTypes.OwnProgram,
            XmlData.CustomProgramTypes.Favourites, XmlData.CustomProgramTypes.Diagnostics, XmlData.CustomProgramTypes.Sequential,
            XmlData.CustomProgramTypes.Shared };
        /// <summary>
        /// Categories, CategoryIcons and CategoryStrings must keep the same length of five, since
        /// the button and row arrays are sized 5 and InitCategoryBar loops over Categories.
        /// </summary>
        private static readonly string[] CategoryIcons = { "IconOwn", "IconFav", "IconDiag", "IconIman", "IconShared" };
        private static readonly int[] CategoryStrings = { 31041, 31042, 31043, 31044, 30014 };

        /// <summary>
        /// The slot a sequence is saved to, while its name is typed.
        /// </summary>
        private Programs NewSequence;

        #endregion

        #region CTOR

        public FormMemory(Channel ThisChannel, FormMain FormMain)
        {
            this.ThisChannel = ThisChannel;
            this.FormMain = FormMain;
            Size = new Size(800, Globals.FormGeneral_Height);
            Visible = false;

            // The box covers the whole control and receives every layout and the category bar.
            GeneralTemplate = new FenrobexBox();
            GeneralTemplate.Bounds = new Rectangle(0, 0, Width, Height);
            GeneralTemplate.BackColor = Color.White;
            Controls.Add(GeneralTemplate);

            // Only ListLayout and SaveLayout get the channel; the other layouts get their programs
            // through Show or the Program property.
            ListLayout = new ListLayout(ThisChannel);
            ListLayout.ListViewItemClicked += new MouseEventHandler(ListLayout_ListViewItemClicked);
            ListLayout.LoadClicked += new EventHandler(ListLayout_LoadClicked);
            ListLayout.RenameClicked += new EventHandler(ListLayout_RenameClicked);
            ListLayout.DeleteClicked += new EventHandler(ListLayout_DeleteClicked);
            ListLayout.MoveClicked += new EventHandler(ListLayout_MoveClicked);
            SaveLayout = new SaveLayout(ThisChannel);
            SaveLayout.ApplyClicked += new EventHandler(SaveLayout_ApplyClicked);
            OverWriteLayout = new OverWriteLayout();
            OverWriteLayout.ApplyClicked += new EventHandler(OverWriteLayout_ApplyClicked);
            SaveDefaultLayout = new SaveDefaultLayout();
            SaveDefaultLayout.ApplyClicked += new EventHandler(SaveDefaultLayout_ApplyClicked);
            SequenceLayout = new SequenceLayout();
            SequenceLayout.ApplyClicked += new EventHandler(SequenceLayout_ApplyClicked);
            RenameLayout = new RenameLayout();
            RenameLayout.ApplyClicked += new EventHandler(RenameLayout_ApplyClicked);
            DeleteLayout = new DeleteLayout();
            DeleteLayout.ApplyClicked += new EventHandler(DeleteLayout_ApplyClicked);

            // All seven layouts start hidden, so only later calls decide what shows.
            foreach (GCanvas Layout in new GCanvas[] { ListLayout, SaveLayout, OverWriteLayout, SaveDefaultLayout, SequenceLayout, RenameLayout, DeleteLayout })
            {
                Layout.Visible = false;
                GeneralTemplate.Add(Layout);
            }
            // ListLayout has no cancel; every other layout returns to the list through one
            // handler, which also drops a pending sequence.
            SaveLayout.CancelClicked += new EventHandler(Layout_CancelClicked);
            OverWriteLayout.CancelClicked += new EventHandler(Layout_CancelClicked);
            SaveDefaultLayout.CancelClicked += new EventHandler(Layout_CancelClicked);
            SequenceLayout.CancelClicked += new EventHandler(Layout_CancelClicked);
            RenameLayout.CancelClicked += new EventHandler(Layout_CancelClicked);
            DeleteLayout.CancelClicked += new EventHandler(Layout_CancelClicked);

            InitCategoryBar();
        }

        /// <summary>
        /// The categories on the right: an icon and the name each; below them, in save state,
        /// saving as the factory program's default.
        /// </summary>
        private void InitCategoryBar()
        {
            // The bar sits at x 540 with width 250, ending at 790, and is 20 shorter than the
            // control, leaving 10 px above and below.
            CategoryBar.Location = new Point(540, 10);
            CategoryBar.Size = new Size(250, Height - 20);
            GVLayout Column = new GVLayout();
            Column.Location = new Point(0, 0);
            Column.Width = CategoryBar.Width;
            // Each category row is 50 high: a button with normal, selected and disabled images,
            // then its 200 by 40 name; the click is taken on the whole row.
            for (int i = 0; i < Categories.Length; i++)
            {
                GButtonStyle Style = new GButtonStyle();
                Style.NormalImage = Bitmaps.MemoryPicDb.GetImage(CategoryIcons[i], Bitmaps.PictureStates.Normal);
                Style.ClickedImage = Bitmaps.MemoryPicDb.GetImage(CategoryIcons[i], Bitmaps.PictureStates.Selected);
                Style.DisabledImage = Bitmaps.MemoryPicDb.GetImage(CategoryIcons[i], Bitmaps.PictureStates.Disabled);
                CategoryButtons[i] = new GButton(Style);
                GText Name = new GText(XmlData.Get_String(CategoryStrings[i]), 200, 40);
                Name.Font = Globals.FontListTxt;
                Name.ForeColor = Globals.ColorText1;
                Name.TextAlignment = GContentAlignment.MiddleLeft;
                Name.MarginLeft = 10;
                CategoryRows[i] = new GHLayout();
                CategoryRows[i].Height = 50;
                CategoryRows[i].Add(CategoryButtons[i]);
                CategoryRows[i].Add(Name);
                CategoryRows[i].Click += new MouseEventHandler(CategoryRow_Click);
                Column.Add(CategoryRows[i]);
            }
            // Its visibility is set on every ShowList; MarginTop 20 sets it apart from the rows.
            SaveDefaultText = new GText(XmlData.Get_String(XmlData.Str_Idx.Save_as_Default), 240, 40);
            SaveDefaultText.AutoSize = false;
            SaveDefaultText.Font = Globals.FontTextBoldTxt;
            SaveDefaultText.ForeColor = Globals.ColorText4;
            SaveDefaultText.BackColor = Globals.ColorButton;
            SaveDefaultText.TextAlignment = GContentAlignment.MiddleCenter;
            SaveDefaultText.MarginTop = 20;
            SaveDefaultText.Click += new MouseEventHandler(SaveDefaultText_Click);
            Column.Add(SaveDefaultText);
            CategoryBar.Add(Column);
            GeneralTemplate.Add(CategoryBar);
        }

        #endregion

        #region STATES

        /// <summary>
        /// Opens the memory in load or save state on the category of the wizard's memory path.
        /// </summary>
        public void InitMemoryForm(States State)
        {
            this.State = State;
            // Mem_Path is used as an index into Categories, so it must lie from 0 to 4; 0 opens
            // own programs.
            SelectedType = Categories[XmlData.SoftwareParams.Par[0].Mem_Path];
            // A saved program goes to the first category that takes it.
            if (State == States.SaveState && !CanSaveTo(SelectedType))
                SelectedType = Array.Find(Categories, CanSaveTo);
            ShowList();
        }

        public void ShowMemory()
        {
            Show();
            BringToFront();
            GeneralTemplate.Refresh();
        }

        /// <summary>
        /// A diagnostics measurement is saved to the diagnostics, any other program to the own
        /// programs, favourites or sequences.
        /// </summary>
        private bool CanSaveTo(XmlData.CustomProgramTypes Type)
        {
            // bIsDiagnostics on the treatment form decides; shared programs never accept a save.
            if (ThisChannel.FormTreatment.bIsDiagnostics)
                return Type == XmlData.CustomProgramTypes.Diagnostics;
            return Type == XmlData.CustomProgramTypes.OwnProgram || Type == XmlData.CustomProgramTypes.Favourites || Type == XmlData.CustomProgramTypes.Sequential;
        }

        /// <summary>
        /// The list of the selected category; all other layouts hide.
        /// </summary>
        private void ShowList()
        {
            Hide_Layouts();
            // Hide_Layouts runs first so no dialog layout stays open over the reloaded list.
            if (State == States.SaveState)
                ListLayout.ShowSaveState();
            else
                ListLayout.ShowLoadState();
            ListLayout.Load(ProgramsOf(SelectedType), SelectedType);
            for (int i = 0; i < Categories.Length; i++)
            {
                // State is true only on the selected category's button; in save state rows that
                // refuse the current program are disabled, in load state all are enabled.
                CategoryButtons[i].State = Categories[i] == SelectedType;
                CategoryRows[i].Enable = State == States.LoadState || CanSaveTo(Categories[i]);
            }
            // In save state a program with ID 999 shows the text; one with ID 1000, or no program,
            // hides it.
            SaveDefaultText.Visible = State == States.SaveState && ThisChannel.SelectedProgram != null && ThisChannel.SelectedProgram.ID < 1000;
            CategoryBar.Visible = true;
            GeneralTemplate.Refresh();
        }

        private void Hide_Layouts()
        {
            ListLayout.Hide();
            SaveLayout.Hide();
            OverWriteLayout.Hide();
            SaveDefaultLayout.Hide();
            SequenceLayout.Hide();
            RenameLayout.Hide();
            DeleteLayout.Hide();
        }

        /// <summary>
        /// A layout over the list: the categories hide while it is open.
        /// </summary>
        private void Show_Dialog()
        {
            // Only the list and bar are hidden here, because the other layouts were hidden by the
            // last ShowList; the caller then shows one.
            ListLayout.Hide();
            CategoryBar.Visible = false;
            GeneralTemplate.Refresh();
        }

        private static Programs ProgramsOf(XmlData.CustomProgramTypes Type)
        {
            switch (Type)
            {
                case XmlData.CustomProgramTypes.Shared: return XmlData.XMLSharedPrograms;
                case XmlData.CustomProgramTypes.Diagnostics: return XmlData.XMLDiagnosticsPrograms;
                // Own programs, favourites and sequences share XMLCustomPrograms and differ only
                // by the type string each row stores.
                default: return XmlData.XMLCustomPrograms;
            }
        }

        /// <summary>
        /// A file that cannot be written is told with the refusal sound.
        /// </summary>
        private static void Write(XmlData.CustomProgramTypes Type)
        {
            // AcceptChanges runs before writing, so the dataset in memory keeps the change even
            // when the file write throws.
            ProgramsOf(Type).AcceptChanges();
            try
            {
                switch (Type)
                {
                    case XmlData.CustomProgramTypes.Shared: XmlData.Write_SharedProgram_File(); break;
                    case XmlData.CustomProgramTypes.Diagnostics: XmlData.Write_DiagnosticProgram_File(); break;
                    default: XmlData.Write_CustomProgram_File(); break;
                }
            }
            catch (Exception)
            {
                Sounds.Wav_1.Play();
            }
        }

        #endregion

        #region CURRENT PROGRAM

        /// <summary>
        /// The channel's program with the values of its treatment screen, as a new program of a
        /// dataset: in the memory to keep it, or in a scratch dataset to show it. A diagnostics
        /// program carries the day it was made.
        /// </summary>
        private Programs.ProgramRow Copy_Current_Program(Programs Target, int ID, XmlData.CustomProgramTypes Type, string Name)
        {
            Program Current = ThisChannel.SelectedProgram;
            // The date text is filled only for the Diagnostics type, as day, month and two-digit
            // year joined by dots; other types get an empty text.
            Programs.ProgramRow Row = Target.Program.AddProgramRow(ID, Type.ToString(), Name, -1, ThisChannel.m_hardwareProgramID,
                "", "", "", Type == XmlData.CustomProgramTypes.Diagnostics ? DateTime.Now.ToString("dd.MM.yy") : "");
            // Every step is copied, but only the one at SelectedSequenceNumber takes the screen
            // values: with three steps and number 1, steps 0 and 2 keep their stored values.
            Programs.SequenceRow[] Steps = Current.GetSequenceRows();
            for (int Step = 0; Step < Steps.Length; Step++)
            {
                Programs.SequenceRow Seq = Add_Step(Target, Row, Steps[Step]);
                if (Step == ThisChannel.SelectedSequenceNumber)
                    Take_Treatment_Values(Seq);
            }
            return Row;
        }

        private static Programs.SequenceRow Add_Step(Programs Target, Programs.ProgramRow Parent, Programs.SequenceRow From)
        {
            Programs.SequenceRow Seq = Target.Sequence.NewSequenceRow();
            // ItemArray copies every column, the source's parent link included, so SetParentRow
            // must follow it to attach the step to the new program.
            Seq.ItemArray = From.ItemArray;
            Seq.SetParentRow(Parent);
            Target.Sequence.AddSequenceRow(Seq);
            return Seq;
        }

        /// <summary>
        /// The step's values as the treatment screen holds them (sequence column 4 + position).
        /// </summary>
        private void Take_Treatment_Values(Programs.SequenceRow Seq)
        {
            FormTreatment Treatment = ThisChannel.FormTreatment;
            // FindByID(Seq.Ther) must find the step's therapy. Each parameter number is looked up
            // in all four treatment lists; a later list that holds it overwrites an earlier one's
            // value, and a number found in none leaves the stored column as it was.
            ParameterPositions.PositionsRow[] Positions = XmlData.XMLParameterPositions.Ther.FindByID(Seq.Ther).GetPositionsRows();
            for (int k = 0; k < Positions.Length; k++)
            {
                foreach (FormParams.ParameterStructure[] List in new[] { Treatment.NormalParameterList, Treatment.Full_ExpertParameterList, Treatment.HiddenParameterList, Treatment.ExpertTimeList })
                {
                    int Index = Treatment.FindParIndexByParNr(List, Positions[k].ParNr);
                    if (Index != -1)
                        Seq[k + 4] = (int)List[Index].Value;
                }
            }
        }

        private Program Current_Program_View()
        {
            // A scratch Programs dataset is used, so the copy is never added to the memory;
            // SelectedProgram must be set.
            return new Program(Copy_Current_Program(new Programs(), ThisChannel.SelectedProgramNumber, SelectedType, ThisChannel.SelectedProgram.CustomProgramName));
        }

        #endregion

        #region EVENTS

        private void CategoryRow_Click(object sender, MouseEventArgs e)
        {
            // Array.IndexOf finds the clicked row's position, which is the same index in
            // Categories.
            SelectedType = Categories[Array.IndexOf(CategoryRows, sender)];
            ShowList();
        }

        /// <summary>
        /// Save state: an empty slot takes the program, a filled one is overwritten; a sequence
        /// slot gets the program as its next step.
        /// </summary>
        private void ListLayout_ListViewItemClicked(object sender, MouseEventArgs e)
        {
            // In load state clicks do nothing here; the list's Load, Rename, Delete and Move
            // events handle them.
            if (State != States.SaveState || ThisChannel.SelectedProgram == null)
                return;
            MemoryRowLayout Row = (MemoryRowLayout)sender;
            // The view carries the treatment screen's values for the current step, which the
            // sequence, save and overwrite paths all use.
            Program Current = Current_Program_View();
            if (SelectedType == XmlData.CustomProgramTypes.Sequential)
            {
                // The scratch dataset holds a copy of the clicked slot: a new unnamed row for an
                // empty slot, or the stored sequence with its name, OriginalProgramID and steps.
                NewSequence = new Programs();
                Programs.ProgramRow Sequence;
                if (Row.Program == null)
                    Sequence = NewSequence.Program.AddProgramRow(Row.ProgramID, SelectedType.ToString(), "", -1, ThisChannel.m_hardwareProgramID, "", "", "", "");
                else
                {
                    Sequence = NewSequence.Program.AddProgramRow(Row.ProgramID, SelectedType.ToString(), Row.Program.CustomProgramName, -1, Row.Program.OriginalProgramID, "", "", "", "");
                    foreach (Programs.SequenceRow Step in Row.Program.GetSequenceRows())
                        Add_Step(NewSequence, Sequence, Step);
                }
                // A sequence has five steps at most.
                if (Sequence.GetSequenceRows().Length >= 5)
                {
                    Sounds.Wav_1.Play();
                    return;
                }
                // Only the current step is appended: a slot with four steps gets it as its fifth,
                // while a slot with five was refused above.
                Add_Step(NewSequence, Sequence, Current.GetSequenceRows()[ThisChannel.SelectedSequenceNumber]);
                Show_Dialog();
                SequenceLayout.Show(new Program(Sequence));
            }
            else if (Row.Program == null)
            {
                Show_Dialog();
                // An empty slot opens the naming dialog with the slot's ID, the category and the
                // program to save.
                SaveLayout.Show((uint)Row.ProgramID, SelectedType, Current);
            }
            else
            {
                Show_Dialog();
                // A filled slot opens the overwrite dialog with the new and the stored program.
                OverWriteLayout.Show(Current, Row.Program);
            }
            GeneralTemplate.Refresh();
        }

        private void SaveLayout_ApplyClicked(object sender, EventArgs e)
        {
            Programs.ProgramRow Row;
            // SaveLayout also names a new sequence coming from SequenceLayout; that path needs
            // both a pending NewSequence and the layout opened as Sequential.
            if (NewSequence != null && SaveLayout.ProgramType == XmlData.CustomProgramTypes.Sequential)
            {
                // The scratch dataset holds one program row, so row 0 is the sequence.
                Programs.ProgramRow Sequence = NewSequence.Program[0];
                Row = XmlData.XMLCustomPrograms.Program.AddProgramRow(Sequence.ID, Sequence.CustomProgramType, SaveLayout.ProgramName, -1,
                    Sequence.OriginalProgramID, "", "", "", "");
                foreach (Programs.SequenceRow Step in Sequence.GetSequenceRows())
                    Add_Step(XmlData.XMLCustomPrograms, Row, Step);
                NewSequence = null;
            }
            else
                Row = Copy_Current_Program(ProgramsOf(SelectedType), (int)SaveLayout.ProgramID, SaveLayout.ProgramType, SaveLayout.ProgramName);
            // Null wave values from the dialog are stored as empty texts.
            Row.WaveType = SaveLayout.WaveType ?? "";
            Row.WaveDetails = SaveLayout.WaveDetails ?? "";
            Row.ESet = SaveLayout.ESet ?? "";
            // For a sequence SelectedType is Sequential, so the custom program file is written,
            // the same one the sequence was added to.
            Write(SelectedType);
            ShowList();
        }

        private void OverWriteLayout_ApplyClicked(object sender, EventArgs e)
        {
            Programs Data = ProgramsOf(SelectedType);
            // The stored row must exist for the slot's ID; its name is kept for the new program.
            Programs.ProgramRow Old = Data.Program.FindByID((int)OverWriteLayout.ProgramID);
            string Name = Old.CustomProgramName;
            // The old program and its steps are deleted and accepted before the copy is added, so
            // the ID is free again when it is reused.
            Delete_Program(Data, Old);
            Programs.ProgramRow Row = Copy_Current_Program(Data, (int)OverWriteLayout.ProgramID, OverWriteLayout.ProgramType, Name);
            Row.WaveType = OverWriteLayout.WaveType ?? "";
            Row.WaveDetails = OverWriteLayout.WaveDetails ?? "";
            Row.ESet = OverWriteLayout.ESet ?? "";
            Write(SelectedType);
            ShowList();
        }

        /// <summary>
        /// A new sequence is named first; a longer one is kept at once.
        /// </summary>
        private void SequenceLayout_ApplyClicked(object sender, EventArgs e)
        {
            Programs.ProgramRow Sequence = NewSequence.Program[0];
            // Whether the slot is already stored decides: a new sequence is handed to SaveLayout
            // to be named, and its Apply then takes the sequence branch because NewSequence is
            // still set.
            Programs.ProgramRow Stored = XmlData.XMLCustomPrograms.Program.FindByID(Sequence.ID);
            if (Stored == null)
            {
                SequenceLayout.Hide();
                SaveLayout.Show((uint)Sequence.ID, XmlData.CustomProgramTypes.Sequential, new Program(Sequence));
                GeneralTemplate.Refresh();
                return;
            }
            // For a stored sequence only the last scratch step, the one just added, is appended:
            // with three stored steps the scratch copy has four and index 3 is added.
            Add_Step(XmlData.XMLCustomPrograms, Stored, Sequence.GetSequenceRows()[Sequence.GetSequenceRows().Length - 1]);
            NewSequence = null;
            Write(SelectedType);
            ShowList();
        }

        private void SaveDefaultText_Click(object sender, MouseEventArgs e)
        {
            Show_Dialog();
            // The dialog shows the current program with its screen values, built in a scratch
            // dataset.
            SaveDefaultLayout.Show(Current_Program_View());
            GeneralTemplate.Refresh();
        }

        /// <summary>
        /// The factory program takes the treatment screen's values of the current step.
        /// </summary>
        private void SaveDefaultLayout_ApplyClicked(object sender, EventArgs e)
        {
            // The factory row of SelectedProgramNumber must exist and the step index must lie
            // within its steps; the values go straight into the factory dataset.
            Programs.ProgramRow Factory = XmlData.XMLPrograms.Program.FindByID(ThisChannel.SelectedProgramNumber);
            Take_Treatment_Values(Factory.GetSequenceRows()[ThisChannel.SelectedSequenceNumber]);
            // As in Write, changes are accepted before writing, so a failed write still leaves
            // them in memory.
            XmlData.XMLPrograms.AcceptChanges();
            try
            {
                XmlData.Write_DefaultProgram_File();
            }
            catch (Exception)
            {
                Sounds.Wav_1.Play();
            }
            ShowList();
        }

        private void ListLayout_LoadClicked(object sender, EventArgs e)
        {
            Program Loaded = ListLayout.SelectedProgram;
            // The channel gets only the program number; the treatment screen opens with MemoryLoad
            // recorded as the menu left.
            ThisChannel.SelectedProgramNumber = Loaded.ID;
            ThisChannel.Previous_Menu = FormMain.MenuType.MemoryLoad;
            ThisChannel.GotoMenu(FormMain.MenuType.Treatment, true, false, true);
        }

        private void ListLayout_RenameClicked(object sender, EventArgs e)
        {
            // Hiding the list drops its selection: the program is taken first.
            RenameLayout.Program = ListLayout.SelectedProgram;
            Show_Dialog();
            RenameLayout.Show();
            GeneralTemplate.Refresh();
        }

        private void RenameLayout_ApplyClicked(object sender, EventArgs e)
        {
            // The row is looked up again in the selected category's dataset by the ID of the
            // program taken when the dialog opened.
            ProgramsOf(SelectedType).Program.FindByID(RenameLayout.Program.ID).CustomProgramName = RenameLayout.ProgramName;
            Write(SelectedType);
            ShowList();
        }

        private void ListLayout_DeleteClicked(object sender, EventArgs e)
        {
            // As for renaming, the program is taken before Show_Dialog hides the list.
            DeleteLayout.Program = ListLayout.SelectedProgram;
            Show_Dialog();
            DeleteLayout.Show();
            GeneralTemplate.Refresh();
        }

        private void DeleteLayout_ApplyClicked(object sender, EventArgs e)
        {
            Programs Data = ProgramsOf(SelectedType);
            Delete_Program(Data, Data.Program.FindByID(DeleteLayout.Program.ID));
            Write(SelectedType);
            ShowList();
        }

        private static void Delete_Program(Programs Data, Programs.ProgramRow Row)
        {
            // Steps are deleted before their program, and AcceptChanges then removes all of them
            // from the tables.
            foreach (Programs.SequenceRow Step in Row.GetSequenceRows())
                Step.Delete();
            Row.Delete();
            Data.AcceptChanges();
        }

        /// <summary>
        /// Own programs and favourites trade a program.
        /// </summary>
        private void ListLayout_MoveClicked(object sender, EventArgs e)
        {
            // The row is always looked up in XMLCustomPrograms; changing its type string moves it
            // between own programs and favourites, so a favourite becomes an OwnProgram row.
            Programs.ProgramRow Row = XmlData.XMLCustomPrograms.Program.FindByID(ListLayout.SelectedProgram.ID);
            Row.CustomProgramType = (SelectedType == XmlData.CustomProgramTypes.OwnProgram ? XmlData.CustomProgramTypes.Favourites : XmlData.CustomProgramTypes.OwnProgram).ToString();
            Write(SelectedType);
            ShowList();
        }

        private void Layout_CancelClicked(object sender, EventArgs e)
        {
            // Nothing is written; the pending sequence is dropped so a later SaveLayout Apply
            // cannot take the sequence branch.
            NewSequence = null;
            ShowList();
        }

        #endregion
    }
}
