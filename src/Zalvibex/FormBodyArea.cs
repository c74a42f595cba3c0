/*
 * Lists the body areas from the body-area data; picking one hands its ID to the indications form
 * and opens that form on the area's indications.
 */
namespace Zalvibex
{
    /// <summary>
    /// The body areas; a pick shows the indications of that area.
    /// </summary>
    public class FormBodyArea : FormLevel123
    {
        public FormBodyArea(Channel ThisChannel, FormMain FormMain) : base(ThisChannel, FormMain)
        {
        }

        public void InitBodyAreaForm()
        {
            Items.Clear();
            foreach (Datafiles.BodyAreaIndications.BodyAreaRow Row in XmlData.XMLBodyAreaIndications.BodyArea.Rows)
                Items.Add(NewItem(Row));
            InitLevel123Form();
        }

        protected override void Item_Click(ListItem Item)
        {
            // Both values are set before the switch because FormIndications reads them in
            // InitLevel123Form when it loads its list.
            ThisChannel.FormIndications.UseBodyAreaList = true;
            ThisChannel.FormIndications.SelectedBodyAreaID = Item.ID;
            ThisChannel.Previous_Menu = ThisChannel.Current_Menu;
            ThisChannel.GotoMenu(FormMain.MenuType.Indications, true, false, true);
        }
    }
}
