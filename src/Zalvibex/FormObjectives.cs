/*
 * Lets the user step down through the objective data one level at a time, reusing the shared Items
 * list. InitLevel123Form lists every SubObjective1 row. Item_Click then swaps the list for the
 * SubObjective2 rows of the chosen item and sets ShowLevel2List. A second click swaps in that
 * row's SubObjective3 rows and sets ShowLevel4. LevelUp climbs back one step at a time. It relies
 * on the two flags and on the two selected IDs, which it uses to rebuild the list the user left.
 */
namespace Zalvibex
{
    /// <summary>
    /// Treatment objectives: the main objectives (level 1), their sub-objectives as a list
    /// (level 2) and the programs of a sub-objective (level 4).
    /// </summary>
    public class FormObjectives : FormLevel123
    {
        /// <summary>
        /// True while the SubObjective3 rows of SelectedSubObjective2ID are listed. It is only
        /// cleared again by LevelUp or InitLevel123Form.
        /// </summary>
        public bool ShowLevel4;
        public bool ShowLevel2Icons;
        public bool ShowLevel2List;
        public int SelectedSubObjective1ID;
        public int SelectedSubObjective2ID;

        public FormObjectives(Channel ThisChannel, FormMain FormMain) : base(ThisChannel, FormMain)
        {
        }

        public override void InitLevel123Form()
        {
            ShowLevel4 = false;
            ShowLevel2Icons = false;
            ShowLevel2List = false;
            Items.Clear();
            foreach (Datafiles.Objectives.SubObjective1Row Row in XmlData.XMLObjectives.SubObjective1.Rows)
                Items.Add(NewItem(Row));
            base.InitLevel123Form();
        }

        /// <summary>
        /// ShowLevel2List alone decides how Item.ID is read. When it is false, the ID is a
        /// SubObjective1 ID; when it is true, the ID is a SubObjective2 ID.
        /// </summary>
        protected override void Item_Click(ListItem Item)
        {
            Items.Clear();
            if (!ShowLevel2List)
            {
                SelectedSubObjective1ID = Item.ID;
                ShowLevel2List = true;
                foreach (Datafiles.Objectives.SubObjective2Row Row in XmlData.XMLObjectives.SubObjective1.FindByID(Item.ID).GetSubObjective2Rows())
                    Items.Add(NewItem(Row));
            }
            else
            {
                SelectedSubObjective2ID = Item.ID;
                ShowLevel4 = true;
                foreach (Datafiles.Objectives.SubObjective3Row Row in XmlData.XMLObjectives.SubObjective2.FindByID(Item.ID).GetSubObjective3Rows())
                    Items.Add(NewItem(Row));
            }
            FormMain.DrawTitle(Item.Text);
            // This calls the base method, not the override, because the override would reset both
            // flags and refill Items with the top-level rows.
            base.InitLevel123Form();
        }

        public override bool LevelUp()
        {
            if (ShowLevel4)
            {
                // Both flags are cleared so that replaying Item_Click with an item rebuilt from
                // SelectedSubObjective1ID takes its first branch. That branch sets ShowLevel2List
                // again, relists the SubObjective2 rows and redraws the title.
                ShowLevel4 = false;
                ShowLevel2List = false;
                ListItem Item = new ListItem();
                Item.ID = SelectedSubObjective1ID;
                Item.Text = XmlData.Get_String(XmlData.XMLObjectives.SubObjective1.FindByID(SelectedSubObjective1ID).StrNr);
                Item_Click(Item);
                return true;
            }
            if (ShowLevel2List)
            {
                // The override resets both flags and relists the top level. Its title is string 1.
                InitLevel123Form();
                FormMain.DrawTitle(XmlData.Get_String(1));
                return true;
            }
            // False means nothing was left to climb at the top level.
            return false;
        }
    }
}
