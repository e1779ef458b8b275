/*
 * A WPF window whose code-behind does nothing beyond building the layout declared in its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using RaldaLia.DorroTra.SyncApi.DataModel;
using DataGrid = System.Windows.Controls.DataGrid;
using Binding = System.Windows.Data.Binding;
using MessageBox = System.Windows.MessageBox;

namespace RaldaLia.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for AttachDocument.xaml
    /// </summary>
    public partial class AttachDocument : Window
    {
        #region Constructor
        public AttachDocument( )
        {
            // Loads the elements declared in the XAML markup; named controls stay null until this
            // call has run.
            InitializeComponent();
        }
        #endregion Constructor
    }
}
