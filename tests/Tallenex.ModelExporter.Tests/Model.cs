using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using Tallenex.MELVOTOR.Revit.Core.Executors.Executors;
using Tallenex.MELVOTOR.Revit.Core.Services;

namespace Tallenex.ModelExporter.Tests
{
    /// <summary>
    /// A document with three walls (Mark W1..W3, Width 1.5, 2, 2.5) and the element table of them
    /// that the exporter shows: the walls' parameter columns and a formula column "Double width".
    /// </summary>
    internal class Model : IElementTable
    {
        /// <summary>
        /// The test host has loaded its own, newer System.Collections.Immutable; the parts'
        /// reference is pointed at it, or Mono fails to match their ImmutableArray members. The
        /// grid stand-in is installed before any test touches the view commands.
        /// </summary>
        static Model()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                new AssemblyName(e.Name).Name == "System.Collections.Immutable" ? typeof(ImmutableArray).Assembly : null;
            Wpf.Install();
        }

        public Model()
        {
            UiApp = new UIApplication(new Application());
            Doc = new Document(UiApp.Application, "Model.rvt");
            UiApp.ActiveUIDocument = new UIDocument(Doc);
            Walls = new[] { 1.5, 2.0, 2.5 }.Select((width, i) =>
            {
                Wall wall = new Wall(Doc, "Wall " + (i + 1));
                new Parameter(wall, "Mark", "W" + (i + 1));
                new Parameter(wall, "Width", width);
                return wall;
            }).ToArray();
            Guids = Walls.Select(w => w.UniqueId).ToArray();
            Exe = new RevitIdlingAsyncEventExecutor(UiApp);
            IParamHeader[] headers = new RevitQuickParameterExtractor(Doc, Exe).ParameterHeaders(Guids);
            ParamHeaders = headers.Append(new FormulaParamHeader("Double width", "width*2", headers)).ToImmutableArray();
            Elements = new GenericObservableArrayModel<IElementModel>(new RevitElementModelFactory(Doc, Exe, this).GetItems(Guids).ToArray());
        }

        public UIApplication UiApp { get; }
        public Document Doc { get; }
        public Wall[] Walls { get; }
        public string[] Guids { get; }
        public RevitIdlingAsyncEventExecutor Exe { get; }
        public ImmutableArray<IParamHeader> ParamHeaders { get; set; }
        public GenericObservableArrayModel<IElementModel> Elements { get; }

        public IParamHeader Column(string name) => ParamHeaders.Single(h => h.Name == name);

        public object[] Values(string column) => Elements.Coll.Select(row => row[Column(column).UniqueId].Value).ToArray();
    }
}
