// Stand-in for the CAD host's API type ExternalCommandData.
namespace Autodesk.Revit.UI
{
    public class ExternalCommandData
    {
        /// <summary>Stand-in only: what the host hands a command it runs.</summary>
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }

        /// <summary>Stand-in only: the active view the command starts in.</summary>
        public Autodesk.Revit.DB.View View => Application.ActiveUIDocument?.ActiveView;
    }
}
