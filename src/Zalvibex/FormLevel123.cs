using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// Base of the menu forms that show one level of a list (indications, objectives, body areas,
    /// cellular, diagnostics, therapies). The list is drawn into GeneralTemplate's image; MouseDown
    /// is hit-tested against its rows and the slider on the right.
    /// </summary>
    public abstract class FormLevel123 : UserControl
    {
        #region VARIABLES

        public PictureBox GeneralTemplate;

        /// <summary>
        /// One row of the list: its text, the program it starts (-1 = it opens a lower level), the
        /// two-channel mark and the ID of the data row behind it.
        /// </summary>
        public class ListItem
        {
            public int ID;
            public string Text;
            public int ProgNr = -1;
            public bool Is2Ch;
        }

        public List<ListItem> Items = new List<ListItem>();

        protected Channel ThisChannel;
        protected FormMain FormMain;
        /// <summary>
        /// First visible row.
        /// </summary>
        protected int ScrollIndex;
        /// <summary>
        /// Top of the first row; a form with a search field moves it down.
        /// </summary>
        protected int ListTop = 10;
        /// <summary>
        /// Title of the lower level shown, null at the top level.
        /// </summary>
        public string LevelTitle;

        protected const int RowHeight = 40;
        protected const int SliderWidth = 40;

        #endregion

        #region CTOR

        protected FormLevel123(Channel ThisChannel, FormMain FormMain)
        {
            this.ThisChannel = ThisChannel;
            this.FormMain = FormMain;
            Size = new Size(800, Globals.FormGeneral_Height);
            Visible = false;

            GeneralTemplate = FormMain.AddTemplate(this, new Rectangle(0, 0, Width, Height), GeneralTemplate_MouseDown);
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Fills the list for the top level and draws it.
        /// </summary>
        public virtual void InitLevel123Form()
        {
            ScrollIndex = 0;
            DrawFormElements();
        }

        /// <summary>
        /// Goes one level up; false when the list is already at its top level.
        /// </summary>
        public virtual bool LevelUp()
        {
            return false;
        }

        public void ResetSlider()
        {
            ScrollIndex = 0;
        }

        protected int VisibleRows
        {
            get { return (Height - ListTop - 10) / RowHeight; }
        }

        public virtual void DrawFormElements()
        {
            Graphics g = Graphics.FromImage(GeneralTemplate.Image);
            SolidBrush TextBrush = new SolidBrush(Globals.ColorText1);
            SolidBrush DisabledBrush = new SolidBrush(Globals.ColorText6);
            Pen SeparatorPen = new Pen(Globals.ColorSeperator);

            g.DrawImage(Bitmaps.BackgroundLevel123, 0, 0, Width, Height);

            int ListWidth = Width - SliderWidth - 20;
            for (int i = 0; i < VisibleRows && ScrollIndex + i < Items.Count; i++)
            {
                ListItem Item = Items[ScrollIndex + i];
                int Y = ListTop + i * RowHeight;
                g.DrawString(Item.Text, Globals.FontListTxt, IsItemEnabled(Item) ? TextBrush : DisabledBrush, 20, Y + 10);
                // Two-channel programs carry the link symbol at the end of the row.
                if (Item.Is2Ch)
                    g.DrawImage(Bitmaps.Link, ListWidth - 40, Y);
                g.DrawLine(SeparatorPen, 10, Y + RowHeight - 1, ListWidth, Y + RowHeight - 1);
            }

            // Slider: up and down buttons with the position of the first visible row between them.
            if (Items.Count > VisibleRows)
            {
                int X = Width - SliderWidth - 5;
                int Track = Height - ListTop - 10 - 2 * SliderWidth;
                g.DrawImage(Bitmaps.SliderBackground, X, ListTop + SliderWidth, SliderWidth, Track);
                g.DrawImage(Bitmaps.SliderUpButton, X, ListTop, SliderWidth, SliderWidth);
                g.DrawImage(Bitmaps.SliderDownButton, X, Height - 10 - SliderWidth, SliderWidth, SliderWidth);
                int Thumb = ListTop + SliderWidth + (Track - SliderWidth) * ScrollIndex / Math.Max(1, Items.Count - VisibleRows);
                g.DrawImage(Bitmaps.Slider, X, Thumb, SliderWidth, SliderWidth);
            }

            g.Dispose();
            GeneralTemplate.Refresh();
        }

        /// <summary>
        /// A program is disabled while the other channel runs a therapy that shares its module.
        /// </summary>
        protected bool IsItemEnabled(ListItem Item)
        {
            return Item.ProgNr == -1 || new Program(XmlData.XMLPrograms.Program.FindByID(Item.ProgNr)).IsLoadable(ThisChannel);
        }

        protected virtual void GeneralTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            // The second touch of a double tap may come after a pick has left the list.
            if (!Visible)
                return;
            if (Items.Count > VisibleRows && e.X >= Width - SliderWidth - 5)
            {
                if (e.Y < Height / 2)
                    ScrollIndex = Math.Max(0, ScrollIndex - VisibleRows);
                else
                    ScrollIndex = Math.Min(Items.Count - VisibleRows, ScrollIndex + VisibleRows);
                DrawFormElements();
                return;
            }

            if (e.Y < ListTop)
                return;
            int Index = ScrollIndex + (e.Y - ListTop) / RowHeight;
            if (Index < Items.Count && (e.Y - ListTop) / RowHeight < VisibleRows)
            {
                // A greyed item answers with the disabled item sound.
                if (!IsItemEnabled(Items[Index]))
                    Sounds.PlaySound(1);
                else if (Items[Index].ProgNr != -1)
                    StartProgram(Items[Index].ProgNr);
                else
                    Item_Click(Items[Index]);
            }
        }

        /// <summary>
        /// Opens the level below a row that starts no program.
        /// </summary>
        protected virtual void Item_Click(ListItem Item)
        {
        }

        /// <summary>
        /// The picked program goes to the channel, which goes on to its treatment.
        /// </summary>
        protected void StartProgram(int ProgNr)
        {
            ThisChannel.SelectedProgramNumber = ProgNr;
            ThisChannel.Previous_Menu = ThisChannel.Current_Menu;
            ThisChannel.GotoMenu(FormMain.MenuType.Treatment, true, false, true);
            FormMain.Copy_To_Other_Channel(ThisChannel);
        }

        /// <summary>
        /// Builds a list item from a data row with ID, StrNr and, where present, ProgNr and Is2Ch.
        /// </summary>
        protected static ListItem NewItem(System.Data.DataRow Row)
        {
            ListItem Item = new ListItem();
            Item.ID = (int)Row["ID"];
            Item.Text = XmlData.Get_String((int)Row["StrNr"]);
            if (Row.Table.Columns.Contains("ProgNr"))
                Item.ProgNr = (int)Row["ProgNr"];
            if (Row.Table.Columns.Contains("Is2Ch") && Row["Is2Ch"] != DBNull.Value)
                Item.Is2Ch = (bool)Row["Is2Ch"];
            return Item;
        }

        #endregion
    }
}
