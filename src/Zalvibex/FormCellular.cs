/*
 * Fills the list with every cellular row, clearing Items before the shared setup so each call
 * starts from an empty list.
 */
namespace Zalvibex
{
    /// <summary>
    /// The cellular therapy programs in one list.
    /// </summary>
    public class FormCellular : FormLevel123
    {
        public FormCellular(Channel ThisChannel, FormMain FormMain) : base(ThisChannel, FormMain)
        {
        }

        public override void InitLevel123Form()
        {
            Items.Clear();
            foreach (Datafiles.Cellular.CellularItemRow Row in XmlData.XMLCellular.CellularItem.Rows)
                Items.Add(NewItem(Row));
            base.InitLevel123Form();
        }
    }
}
