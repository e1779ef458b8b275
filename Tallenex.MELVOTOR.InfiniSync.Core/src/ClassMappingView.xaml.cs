/*
 * A WPF window whose constructor builds its layout from the paired XAML markup.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Tallenex.MELVOTOR.InfiniSync.Core
{
    public partial class ClassMappingView : Window
    {
        public ClassMappingView()
        {  
            // Named controls from the XAML stay unset until this call runs.
            InitializeComponent();
        }
    }
}
