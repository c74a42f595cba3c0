/*
 * Serves indication lists at two levels: InitLevel123Form loads the top level, either all
 * indications or those of SelectedBodyAreaID, and Item_Click replaces Items with the
 * sub-indications of the picked row. ShowLevel2List tells LevelUp which level is showing. The
 * search field and keyboard change only the scroll position and ListTop, never the items, and
 * HideKeyboard puts ListTop back whenever the list is reloaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// Indications in alphabetical order, or those of one body area (UseBodyAreaList), then the
    /// programs of an indication (level 2). The top level of the full list can be searched with
    /// the on-screen keyboard: the list moves to the first indication that starts with the text.
    /// </summary>
    public class FormIndications : FormLevel123
    {
        /// <summary>
        /// Set by FormBodyArea before it opens this form and cleared by the home screen's
        /// Indications tile; it picks the data source for both levels.
        /// </summary>
        public bool UseBodyAreaList;
        public bool ShowLevel2List;
        public bool ShowLevel2Icons;
        public int SelectedBodyAreaID;

        private TextBox SearchBox;
        private Keyboard SearchKeyboard;

        public FormIndications(Channel ThisChannel, FormMain FormMain) : base(ThisChannel, FormMain)
        {
            SearchBox = new TextBox();
            SearchBox.Location = new Point(20, 12);
            SearchBox.Size = new Size(360, 30);
            SearchBox.Font = Globals.FontListTxt;
            SearchBox.Visible = false;
            SearchBox.TextChanged += new EventHandler(SearchBox_TextChanged);
            Controls.Add(SearchBox);
            SearchBox.BringToFront();

            SearchKeyboard = new Keyboard();
            SearchKeyboard.Location = new Point(10, Height - SearchKeyboard.Height - 4);
            SearchKeyboard.Visible = false;
            SearchKeyboard.Button_OK_Pushed += new EventHandler(SearchKeyboard_OK_Pushed);
            SearchKeyboard.Button_CANCEL_Pushed += new EventHandler(SearchKeyboard_CANCEL_Pushed);
            Controls.Add(SearchKeyboard);
            SearchKeyboard.BringToFront();
        }

        public override void InitLevel123Form()
        {
            // Every load starts at the top level with no title and no search, whatever state the
            // form was left in.
            ShowLevel2List = false;
            ShowLevel2Icons = false;
            LevelTitle = null;
            HideKeyboard();
            Items.Clear();
            if (UseBodyAreaList)
            {
                // SelectedBodyAreaID must name an existing body area row, since the result of
                // FindByID is used directly.
                foreach (Datafiles.BodyAreaIndications.IndicationRow Row in XmlData.XMLBodyAreaIndications.BodyArea.FindByID(SelectedBodyAreaID).GetIndicationRows())
                    Items.Add(NewItem(Row));
            }
            else
            {
                foreach (Datafiles.Indications.IndicationRow Row in XmlData.XMLIndications.Indication.Rows)
                    Items.Add(NewItem(Row));
            }
            base.InitLevel123Form();
        }

        /// <summary>
        /// Shows the search field with the keyboard over the list; what is typed goes to the
        /// field.
        /// </summary>
        public void DisplayKeyboard()
        {
            SearchBox.Text = "";
            SearchBox.Visible = true;
            // The stored layout: 1 = AZERTY, else QWERTY; lower case first.
            SearchKeyboard.CurrentKbLayout = (byte)(XmlData.SoftwareParams.Par[0].Keyboard == 1 ? 0 : 2);
            SearchKeyboard.InitKeyboard(SearchKeyboard.CurrentKbLayout);
            SearchKeyboard.Visible = true;
            // The list starts at 50, under the search field that spans y 12 to 42; HideKeyboard
            // sets it back to 10.
            ListTop = 50;
            DrawFormElements();
            SearchBox.Focus();
        }

        private void HideKeyboard()
        {
            SearchKeyboard.Visible = false;
            SearchBox.Visible = false;
            ListTop = 10;
        }

        private void SearchBox_TextChanged(object sender, EventArgs e)
        {
            // Without a match the list moves past its end: no entry shows.
            ScrollIndex = Items.Count;
            for (int i = 0; i < Items.Count; i++)
            {
                // An empty search text matches the first item, since every string starts with the
                // empty string; typing "ba" moves to the first item starting with ba in any letter
                // case.
                if (Items[i].Text.StartsWith(SearchBox.Text, StringComparison.CurrentCultureIgnoreCase))
                {
                    ScrollIndex = i;
                    break;
                }
            }
            DrawFormElements();
        }

        private void SearchKeyboard_OK_Pushed(object sender, EventArgs e)
        {
            // OK keeps the search field, ListTop and the found position, and only takes the
            // keyboard off the list.
            SearchKeyboard.Visible = false;
            DrawFormElements();
        }

        private void SearchKeyboard_CANCEL_Pushed(object sender, EventArgs e)
        {
            HideKeyboard();
            // Cancel drops the search and returns the list to its first entry.
            ScrollIndex = 0;
            DrawFormElements();
        }

        protected override void GeneralTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            // While the keyboard covers the list only the search field's row can be picked.
            if (SearchKeyboard.Visible && e.Y > ListTop + RowHeight)
                return;
            // With ListTop at 50, a click passes while the keyboard shows only up to y = 50 +
            // RowHeight.
            base.GeneralTemplate_MouseDown(sender, e);
        }

        protected override void Item_Click(ListItem Item)
        {
            // Level 2 replaces Items with the picked indication's sub-indications, looked up in
            // the same source as the top level.
            HideKeyboard();
            ShowLevel2List = true;
            Items.Clear();
            if (UseBodyAreaList)
            {
                foreach (Datafiles.BodyAreaIndications.SubIndicationRow Row in XmlData.XMLBodyAreaIndications.Indication.FindByID(Item.ID).GetSubIndicationRows())
                    Items.Add(NewItem(Row));
            }
            else
            {
                foreach (Datafiles.Indications.SubIndicationRow Row in XmlData.XMLIndications.Indication.FindByID(Item.ID).GetSubIndicationRows())
                    Items.Add(NewItem(Row));
            }
            LevelTitle = Item.Text;
            FormMain.DrawTitle(Item.Text);
            // The base setup is called directly, because this class's override would reload the
            // top level and clear ShowLevel2List.
            base.InitLevel123Form();
        }

        public override bool LevelUp()
        {
            // At the top level nothing changes and false is returned.
            if (!ShowLevel2List)
                return false;
            // Reloading the top level also clears LevelTitle; the title bar then shows the body
            // area's name, or for the full list string 197 with the search keyboard reopened.
            InitLevel123Form();
            if (UseBodyAreaList)
                FormMain.DrawTitle(XmlData.Get_String(XmlData.XMLBodyAreaIndications.BodyArea.FindByID(SelectedBodyAreaID).StrNr));
            else
            {
                FormMain.DrawTitle(XmlData.Get_String(197));
                DisplayKeyboard();
            }
            return true;
        }
    }
}
