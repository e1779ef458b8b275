using System.Windows;
using System.Windows.Controls;

namespace RaldaLia.InfiniSync.Core;

/// <summary>
/// Interaction logic for NewParameterView.xaml
/// </summary>
public partial class NewParameterView : Window
{
  public NewParameterView()
  {
    // Loads the XAML; SearchBox is null until this call completes.
    InitializeComponent();
  }
}
