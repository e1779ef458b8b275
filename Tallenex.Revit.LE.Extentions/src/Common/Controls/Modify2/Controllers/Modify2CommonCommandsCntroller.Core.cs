using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    // The part of the grid commands' controller the other pieces share: the host's data of the
    // browser it serves, the transaction a modeless browser's command runs in, and the members
    // the pieces name without declaring.
    public partial class Modify2CommonCommandsCntroller
    {
        /// <summary>
        /// Whether the classification command is put on the menu.
        /// </summary>
        protected bool createClassificationMenu = true;

        protected ToolStripMenuItem menuItemSetFramingLocationMarkLocation;

        private Transaction _modelessTransaction;

        protected ExternalCommandData _commandData
        {
            get { return _elementBrowser.commandData; }
        }

        protected Document _document
        {
            get { return _commandData.Application.ActiveUIDocument.Document; }
        }

        /// <summary>
        /// A modeless browser's command changes the model in its own transaction; a modal one runs
        /// in the transaction of the command that opened it.
        /// </summary>
        protected void StartTransactionForModeless(string name)
        {
            Form form = _elementBrowser.FindForm();
            if (form != null && !form.Modal && !_document.IsModifiable)
            {
                _modelessTransaction = new Transaction(_document, name);
                _modelessTransaction.Start();
            }
        }

        protected void CommitModelessTransaction()
        {
            if (_modelessTransaction != null && _modelessTransaction.GetStatus() == TransactionStatus.Started)
                _modelessTransaction.Commit();
            _modelessTransaction = null;
        }

        /// <summary>
        /// Asks for the new value of the selected cells' type parameter and writes it to the types.
        /// </summary>
        private void menuItemChangeTypeParameterValue_Click(object sender, EventArgs e)
        {
            bool refreshNeeded = false;
            ChangeValue(_elementBrowser.bidBrowser.dataGridView, ref refreshNeeded);
            if (refreshNeeded)
                _elementBrowser.RefreshDataLIGHT(_elementBrowser.GetSelectedColumns()[0].Name);
        }
    }
}
