/*
 * Lists the programs of one therapy group in two levels. SelectedTherapyID must be set before
 * InitTherapiesForm, which lists the SubTherapy rows of that Therapy row and marks the two-channel
 * mode of any item that has a program number. A click lists the clicked item's CurrentForm rows
 * and uses its text as LevelTitle and as the title. LevelUp returns from there to the sub-therapy
 * list.
 */
namespace Zalvibex
{
    /// <summary>
    /// The programs of one therapy group (SelectedTherapyID 0..5: electrotherapy, ultrasound,
    /// laser, iontophoresis, combination, phonophoresis): its sub-therapies, and below a
    /// sub-therapy without a program of its own, its current forms.
    /// </summary>
    public class FormTherapies : FormLevel123
    {
        public int SelectedTherapyID;
        private bool ShowLevel2;

        public FormTherapies(Channel ThisChannel, FormMain FormMain) : base(ThisChannel, FormMain)
        {
        }

        public void InitTherapiesForm()
        {
            ShowLevel2 = false;
            // LevelTitle is cleared so the top list carries no title from an earlier sub-therapy.
            LevelTitle = null;
            Items.Clear();
            foreach (Datafiles.Therapies.SubTherapyRow Row in XmlData.XMLTherapies.Therapy.FindByID(SelectedTherapyID).GetSubTherapyRows())
            {
                ListItem Item = NewItem(Row);
                // A ProgNr of -1 marks an item with no program, so Get2ChMode is not asked for it.
                if (Item.ProgNr != -1)
                    Item.Is2Ch = XmlData.Get2ChMode(Item.ProgNr);
                Items.Add(Item);
            }
            InitLevel123Form();
        }

        protected override void Item_Click(ListItem Item)
        {
            ShowLevel2 = true;
            Items.Clear();
            foreach (Datafiles.Therapies.CurrentFormRow Row in XmlData.XMLTherapies.SubTherapy.FindByID(Item.ID).GetCurrentFormRows())
                Items.Add(NewItem(Row));
            LevelTitle = Item.Text;
            FormMain.DrawTitle(Item.Text);
            InitLevel123Form();
        }

        public override bool LevelUp()
        {
            // False at the top list leaves the step up to the caller.
            if (!ShowLevel2)
                return false;
            InitTherapiesForm();
            FormMain.DrawTitle(XmlData.Get_String(XmlData.XMLTherapies.Therapy.FindByID(SelectedTherapyID).StrNr));
            return true;
        }
    }
}
