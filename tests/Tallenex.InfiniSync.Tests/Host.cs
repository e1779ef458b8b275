/*
 * Sets up an InfiniSync test session: a SyncService and a ClassifierService on two free loopback
 * ports, a SyncState for project P1 whose classifier client is already authenticated, and a Model
 * that plays the host application's part. Helpers log in, import definitions and add the
 * "Construction Elements" table. They drive the mapping windows through Window.Showing handlers
 * and queued FileDialog answers, and read what the sync service stores. MessageBox, Window.Showing
 * and FileDialog.Choose are shared static hooks, so the constructor and Dispose reset them between
 * tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Stubs;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings;
using Tallenex.PELVOLOR.InfiniSync.Core;
using Tallenex.PELVOLOR.InfiniSync.Core.Interfaces;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;
using System.Windows;
using Microsoft.Win32;
using Xunit;

namespace Tallenex.InfiniSync.Tests
{
    /// <summary>
    /// The stand-in sync and classifier services on 127.0.0.1, a sync state for project P1 and a
    /// host model of two walls, both selected.
    /// </summary>
    sealed class Host : IDisposable
    {
        public const string Email = "designer@example.com", Key = "stand-in-key";

        /// <summary>
        /// The static constructor runs once for the type, before the first Host is built, so
        /// Wpf.Install is not repeated for each test.
        /// </summary>
        static Host() => Wpf.Install();

        public readonly SyncService Sync;
        public readonly ClassifierService Classifier;
        public readonly SyncState State;
        public readonly Model Model = new Model();
        /// <summary>
        /// Each Host gets its own folder, created in the constructor and deleted with its files in
        /// Dispose.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "InfiniSyncTests", Guid.NewGuid().ToString("N"));

        public Host()
        {
            Directory.CreateDirectory(Folder);
            // Each service gets its own port; the sync URL carries a /sync/ path, while the
            // classifier client uses api/ below the classifier root.
            string syncUrl = $"http://127.0.0.1:{FreePort()}/sync/", classifierUrl = $"http://127.0.0.1:{FreePort()}/";
            Sync = new SyncService(syncUrl, Email, Key);
            Classifier = new ClassifierService(classifierUrl, ClassifierService.DefaultDataFile);
            State = new SyncState
            {
                CurrentServer = new SyncState.Server { api = syncUrl, app = "http://app.example/" },
                Project = new SyncState.ProjectInfo { Id = "P1", Name = "Main Hall" },
                Platform = AppPlatform.Revit,
                ClassifierApi = Api.Authenticate(classifierUrl + "api/", Email, Key),
                MapBehaviour = new FileMappingBehaviour(AppPlatform.Revit, "Main Hall")
            };
            // MessageBox texts and the answer are static, so messages left by an earlier test are
            // drained and the answer is reset to OK.
            while (MessageBox.Texts.TryDequeue(out _)) { }
            MessageBox.Answer = MessageBoxResult.OK;
        }

        static int FreePort()
        {
            // Port 0 asks the system for an unused port, which is released right away so the
            // service can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// The one Model is passed for every host role the view model asks for: selection, mapping,
        /// recording, linking and zooming.
        /// </summary>
        public ClassificationViewModel Classification() => new ClassificationViewModel(State, Model, Model, Model, Model, new NewtonsoftJsonSerializer(), Model);

        /// <summary>Logged in, with the project's definitions and the table "Construction Elements" added.</summary>
        public ClassificationViewModel Connected(params DefinitionDto[] definitions)
        {
            // Login must come first, because the import through State.SyncApi needs the logged-in
            // sync client.
            State.Login(Email, Key);
            State.SyncApi.Import(new ImportDto { ImportType = "definitions", Project = "P1", Definitions = definitions });
            ClassificationViewModel vm = Classification();
            // The handler answers the add-table window as soon as it is shown, choosing the system
            // and table and pressing Ok; it stays installed after this call returns.
            Window.Showing = w =>
            {
                var add = (PELVOLOR.InfiniSync.Core.ViewModels.AddClassifierViewModel)w.DataContext;
                add.SelectedSystem = add.ClassificationSystems.Single(c => c.Title == "Building Elements");
                add.SelectedTable = add.ClassTables.Single(t => t.Title == "Construction Elements");
                add.Ok.Execute(null);
            };
            vm.AddClassifierCommand.Execute(null);
            return vm;
        }

        /// <summary>
        /// Opens the class mapping window, starts a new mapping file (no file to open: create one)
        /// and maps the definition to the parameter for the class.
        /// </summary>
        public ClassMappingViewModel MapClass(ClassificationViewModel vm, string code, string parameter)
        {
            ClassMappingViewModel mapping = null;
            // The handler captures the mapping window's view model when SyncAll shows it; mapping
            // stays null if no window opens.
            Window.Showing = w => mapping = (ClassMappingViewModel)w.DataContext;
            vm.SyncAll.Execute(null);
            // The first file dialog returns null, so no file is opened; the Yes answer accepts
            // creating an empty file, and the second dialog supplies MappingFile as its path.
            var picks = new Queue<string>(new[] { null, MappingFile });
            FileDialog.Choose = d => picks.Dequeue();
            MessageBox.Answer = MessageBoxResult.Yes;
            mapping.LoadMapping.Execute(null);
            Window.Showing = w =>
            {
                var map = (ParameterMapViewModel)w.DataContext;
                // Single requires the class to have exactly one definition row, so MapClass suits
                // a project with a single definition.
                map.Map.MappingCollection.Single().SelectedParameter = parameter;
                map.Save.Execute(null);
            };
            // Passing the class model opens the parameter map for that class, which the handler
            // above fills in and saves.
            mapping.ShowMapping.Execute(Class(code));
            return mapping;
        }

        public string MappingFile => Path.Combine(Folder, "Revit-main_hall.json");

        /// <summary>
        /// Searches the flattened classes of every loaded table; Single fails unless the code
        /// occurs exactly once.
        /// </summary>
        public ClassModel Class(string code) => State.Classifiers.SelectMany(t => t.FlatClasses).Single(c => c.Dto.Code == code);

        /// <summary>The values the service keeps for the element.</summary>
        public Dictionary<string, string> Stored(string id, params string[] keys) =>
            State.SyncApi.Query(QueryFactory.GetElementsById("P1", new[] { id }, keys.Length == 0 ? null : keys)).Elements.Single().Params.ToDictionary(p => p.Key, p => p.Value);

        /// <summary>
        /// Polls up to 200 times at 50 ms, about ten seconds, for work that finishes off the test
        /// thread; the final assert fails the test if that work never completes.
        /// </summary>
        public static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
                Thread.Sleep(50);
            Assert.True(done());
        }

        public void Dispose()
        {
            Sync.Dispose();
            Classifier.Dispose();
            // The handlers are reset so a window or file dialog opened in a later test is not
            // answered by this test's closures.
            Window.Showing = w => { };
            FileDialog.Choose = d => null;
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The host's part: a model of elements with parameter values, its selection, and the
    /// mappers and recorder that read and write those values.
    /// </summary>
    sealed class Model : ISimpleSelector, IDtoToModelMapper, ICqrsImportMapper, IParamRecorder, IHyperLinker, IElementZoomer
    {
        /// <summary>
        /// Maps element id to parameter name to value; W1 and W2 start with Mark and Fire Rating,
        /// which are the parameters the mappers offer.
        /// </summary>
        public readonly Dictionary<string, Dictionary<string, string>> Elements = new Dictionary<string, Dictionary<string, string>>
        {
            ["W1"] = new Dictionary<string, string> { ["Mark"] = "A-1", ["Fire Rating"] = "EI 30" },
            ["W2"] = new Dictionary<string, string> { ["Mark"] = "A-2", ["Fire Rating"] = "EI 60" }
        };
        /// <summary>
        /// Both walls start selected; tests replace the array to change the selection.
        /// </summary>
        public string[] Selected = { "W1", "W2" };

        public string[] GetSelected() => Selected;
        public Task<string[]> GetSelectedAsync() => Task.FromResult(Selected);
        public Task Select(string[] guids) { Selected = guids; return Task.CompletedTask; }
        public void FocusCurrentSelection() { }

        /// <summary>
        /// Without a class mapping, every model's SelectedParameter stays null.
        /// </summary>
        public MappingModel[] GetMappingModels(DefinitionDto[] definitions, string[] elementGuids) => GetMappingModels(definitions, elementGuids, null);

        /// <summary>
        /// Offers each parameter name found on any listed element once, so W1 and W2 together give
        /// Mark and Fire Rating. The selected parameter is the one the class mapping lists for the
        /// definition's key, or null if none is listed. Ids missing from Elements throw.
        /// </summary>
        public MappingModel[] GetMappingModels(DefinitionDto[] definitions, string[] elementGuids, ClassMappingDto classMapping) =>
            definitions.Select(d => new MappingModel
            {
                Definition = d,
                Parameters = elementGuids.SelectMany(g => Elements[g].Keys).Distinct().ToArray(),
                SelectedParameter = classMapping?.ParameterMapping.FirstOrDefault(p => p.Key == d.Key)?.Parameter
            }).ToArray();

        /// <summary>
        /// Only models with a chosen parameter are exported, each with the value read from that
        /// parameter on each element; unmapped definitions send nothing.
        /// </summary>
        public ImportDto MapToDtoWithParams(string projectId, IEnumerable<string> elementGuids, IEnumerable<MappingModel> mappings) => new ImportDto
        {
            ImportType = "elements",
            Project = projectId,
            Elements = elementGuids.Select(g => new SyncElementDto
            {
                UniqueId = g,
                Params = mappings.Where(m => m.SelectedParameter != null).Select(m => new ParamDto { Key = m.Definition.Key, Name = m.Definition.Name, FullCode = m.Definition.Code, Value = Elements[g][m.SelectedParameter] }).ToArray()
            }).ToArray()
        };

        /// <summary>
        /// Values are stored under the definition's Name, not its Key, so an IDP_Product_ID value
        /// lands as "Product ID"; the element and every key must be known, or the indexer throws.
        /// </summary>
        public void Record(string uniqueId, ParamDto[] parameters, Dictionary<string, DefinitionDto> definitions)
        {
            foreach (ParamDto p in parameters)
                Elements[uniqueId][definitions[p.Key].Name] = p.Value;
        }

        /// <summary>
        /// The link built for each selected id is stored as a parameter named after the
        /// application.
        /// </summary>
        public void AddLinkToSelected(string appName, ICqrsInterface api, string projectId, Func<string, string> buildLink)
        {
            foreach (string id in Selected)
                Elements[id][appName] = buildLink(id);
        }

        /// <summary>
        /// Removing a link that was never added leaves the element unchanged, because
        /// Dictionary.Remove does not throw on a missing key.
        /// </summary>
        public void RemoveToSelected(string appName, ICqrsInterface api, string projectId, Func<string, string> buildLink)
        {
            foreach (string id in Selected)
                Elements[id].Remove(appName);
        }
    }
}
