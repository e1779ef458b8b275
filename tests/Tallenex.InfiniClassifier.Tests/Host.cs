/*
 * Builds one test session for the add-in. It sets up a private settings folder, a
 * ClassifierService on a free loopback port, and a host application whose active document holds
 * two selected walls. Each wall carries the classification and other parameters the tests write.
 * Tests get window view models and logins from the Host, look up target parameters by name and
 * read the walls' values back. Dispose stops the service and removes the settings folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Prism.Events;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using Stubs;
using Tallenex.MELVOTOR.Revit.Core.Models;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.UI;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.Pelvodor.UI.UserControls.LoginViews.ViewModels;

namespace Tallenex.InfiniClassifier.Tests
{
    /// <summary>
    /// A host session with two selected walls, the stand-in classifier service on 127.0.0.1 and
    /// an empty settings folder.
    /// </summary>
    sealed class Host : IDisposable
    {
        public const string Email = "designer@example.com", Key = "stand-in-key";

        public readonly ClassifierService Service;
        public readonly string ApiUrl;
        public readonly UIApplication UiApp;
        public readonly Wall[] Walls;

        public Host()
        {
            // The settings folder is static, so each Host points it at a fresh folder under the
            // temp path; this keeps remembered logins and configurations from one test out of the
            // next.
            ConfigurationsRepository.StorageFolder = Path.Combine(Path.GetTempPath(), "InfiniClassifierTests", Guid.NewGuid().ToString("N"));
            // Binding to port 0 lets the system pick an unused port, and the listener is stopped
            // at once so the service can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Service = new ClassifierService($"http://127.0.0.1:{port}/", ClassifierService.DefaultDataFile);
            // The service listens at the root address, while clients use its api path below it.
            ApiUrl = $"http://127.0.0.1:{port}/api/";

            var application = new Application();
            var document = new Document(application, Path.Combine(Path.GetTempPath(), "Classified.rvt"));
            Walls = new[] { new Wall(document, "Wall 1"), new Wall(document, "Wall 2") };
            foreach (Wall wall in Walls)
            {
                // Every wall gets these nine empty parameters, so each name the tests target
                // exists on both walls.
                foreach (string name in new[] { "Classification Code", "Classification Title", "Comments", "Centre X", "Fire Rating", "Guideline", "Cost Code", "Cost Title", "Mark Copy" })
                    new Parameter(wall, name, "");
                // Mark is filled from the wall's name: "Wall 1" becomes W1 and "Wall 2" becomes
                // W2.
                new Parameter(wall, "Mark", wall.Name.Replace("Wall ", "W"));
            }
            UiApp = new UIApplication(application) { ActiveUIDocument = new UIDocument(document) };
            UiApp.ActiveUIDocument.Selection.SetElementIds(Walls.Select(w => w.Id).ToList());
        }

        public UpsertPropertiesViewModel NewWindowViewModel() => new UpsertPropertiesViewModel(new EventAggregator(), new DocumentContainer(UiApp), ApiUrl);

        public LoginMainViewViewModel Login(string key)
        {
            var password = new SecureString();
            foreach (char c in key)
                password.AppendChar(c);
            var login = new LoginMainViewViewModel(ApiUrl) { Email = Email, Password = password };
            login.Login();
            return login;
        }

        /// <summary>A window view model logged in, showing the class with the code.</summary>
        public UpsertPropertiesViewModel ConnectedWindowViewModel(string classCode)
        {
            UpsertPropertiesViewModel vm = NewWindowViewModel();
            vm.Connected(Login(Key).ApiClasifier);
            // Single fails the test unless exactly one listed class has the code.
            vm.SelectedClass = vm.FilteredClasses.Single(c => c.FullCode == classCode);
            return vm;
        }

        /// <summary>
        /// The target must be one of the view model's instance parameters; Single fails if the name
        /// is absent or repeated.
        /// </summary>
        public static IParamHeader Target(UpsertPropertiesViewModel vm, string name) => vm.InstanceParameters.Single(h => h.Name == name);

        /// <summary>
        /// Values come back in Walls order, one per wall.
        /// </summary>
        public string[] Values(string name) => Walls.Select(w => w.LookupParameter(name).AsString()).ToArray();

        public void Dispose()
        {
            Service.Dispose();
            // Deletion is guarded because the constructor only names the folder and never creates
            // it, so a test may end with no folder to delete.
            if (Directory.Exists(ConfigurationsRepository.StorageFolder))
                Directory.Delete(ConfigurationsRepository.StorageFolder, true);
        }
    }
}
