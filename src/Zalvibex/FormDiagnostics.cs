/*
 * Fills the list with every diagnostics row; Items is cleared first, so calling the setup again
 * never duplicates entries.
 */
namespace Zalvibex
{
    /// <summary>
    /// The diagnostics programs in one list.
    /// </summary>
    public class FormDiagnostics : FormLevel123
    {
        public FormDiagnostics(Channel ThisChannel, FormMain FormMain) : base(ThisChannel, FormMain)
        {
        }

        public override void InitLevel123Form()
        {
            Items.Clear();
            foreach (Datafiles.Diagnostics.DiagnosticRow Row in XmlData.XMLDiagnostics.Diagnostic.Rows)
                Items.Add(NewItem(Row));
            base.InitLevel123Form();
        }
    }
}
