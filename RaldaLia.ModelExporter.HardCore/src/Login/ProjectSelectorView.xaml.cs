using System.Windows;

namespace RaldaLia.ModelExporter.HardCore.Login;

/// <summary>
///     Interaction logic for ProjectSelectorView.xaml
/// </summary>
public partial class ProjectSelectorView: Window
{
    public ProjectSelectorView()
    {
        // Builds the controls declared in XAML; Host, ProjectTitle and Connect stay null until
        // this call.
        InitializeComponent();
    }
}
