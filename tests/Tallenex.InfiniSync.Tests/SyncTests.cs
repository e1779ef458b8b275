/*
 * Drives the sync add-in's view models and its SyncState through their commands against a Host
 * that supplies the state, a model of elements and a working folder. Dialogs are answered without
 * a user: the test sets Window.Showing, MessageBox.Answer or FileDialog.Choose before the command
 * that opens them, and reads the messages shown back from MessageBox.Texts. Together the tests
 * follow the path from login, through adding a classification table and mapping its classes to
 * definitions, to values written into the model or stored by the sync service, and also cover
 * system trees and the backups of mapping files.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using Microsoft.Win32;
using Newtonsoft.Json;
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings;
using Tallenex.PELVOLOR.InfiniSync.Core;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;
using Tallenex.PELVOLOR.InfiniSync.Core.Systems;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;
using Tallenex.PELVOLOR.InfiniSync.Core.ViewModels;
using Xunit;

namespace Tallenex.InfiniSync.Tests
{
    public class SyncTests
    {
        /// <summary>
        /// Text definition passed to Host.Connected so that mapping and sync have one definition to
        /// work with: its Key names the stored value and its Name is the parameter it is mapped to.
        /// </summary>
        static readonly DefinitionDto FireRating = new DefinitionDto { Key = "IFR_Fire_Rating", Name = "Fire Rating", Code = "IFR", DataType = "text" };

        [Fact]
        public void Login_RefusedLeavesTheCommandsOff_AcceptedTurnsThemOn()
        {
            using (var host = new Host())
            {
                ClassificationViewModel vm = host.Classification();
                // A refused login returns false and leaves the add-classifier command disabled.
                Assert.False(host.State.Login(Host.Email, "wrong key"));
                Assert.False(vm.AddClassifierCommand.CanExecute(null));

                Assert.True(host.State.Login(Host.Email, Host.Key));
                Assert.True(vm.AddClassifierCommand.CanExecute(null));
                // After an accepted login, a project with no definitions yields an empty list
                // rather than null.
                Assert.Empty(host.State.SyncApi.Query(QueryFactory.GetDefitions("P1")).Definitions);
            }
        }

        [Fact]
        public void AddClassifierTable_ImportsTheTableAndReloadsItsClassTree_ThenOffersItNoMore()
        {
            using (var host = new Host())
            {
                // Connected logs in and adds the test table. Traced: EL.10 has children EL.10.20
                // and EL.10.30, so it is a top-level class but not a bottom one, while EL.20 has
                // no children and is both.
                host.Connected();
                ClassifierTableModel table = host.State.Classifiers.Single();
                Assert.Equal(("Building Elements", "Construction Elements", 10), (table.SystemName, table.TableName, table.TableId));
                Assert.Equal(new[] { "EL.10", "EL.20" }, table.Classes.Select(c => c.Dto.Code));
                Assert.Equal(new[] { "EL.10.20", "EL.10.30", "EL.20" }, table.BottomClasses.Select(c => c.Dto.Code));

                string[] offered = null;
                // Showing runs when the command opens its dialog, so it must be set before
                // Execute. Here it picks the system, records the tables offered and cancels, so
                // nothing is added.
                Window.Showing = w =>
                {
                    var add = (AddClassifierViewModel)w.DataContext;
                    add.SelectedSystem = add.ClassificationSystems.Single(c => c.Title == "Building Elements");
                    offered = add.ClassTables.Select(t => t.Title).ToArray();
                    add.Cancel.Execute(null);
                };
                host.Classification().AddClassifierCommand.Execute(null);
                // The table that is already added is no longer offered, which leaves only
                // "Openings".
                Assert.Equal(new[] { "Openings" }, offered);
            }
        }

        [Fact]
        public void ANewSession_LoadsAtLoginTheTablesAddedInAnEarlierOne()
        {
            using (var host = new Host())
            {
                host.Connected();
                // The new SyncState shares only the server and project, so the table it finds must
                // be loaded from the service at login and not carried over in memory.
                var next = new SyncState { CurrentServer = host.State.CurrentServer, Project = host.State.Project };
                Assert.True(next.Login(Host.Email, Host.Key));
                Assert.Equal("Construction Elements", next.Classifiers.Single().TableName);
                Assert.Equal(new[] { "EL.10.20", "EL.10.30", "EL.20" }, next.Classifiers[0].BottomClasses.Select(c => c.Dto.Code));
            }
        }

        [Fact]
        public void ClassMapping_WritesTheParameterOfEachDefinitionForTheClass_IntoANewMappingFile()
        {
            using (var host = new Host())
            {
                // With no mapping file loaded, the only message is the prompt to create an empty
                // file, and the mapping is written to host.MappingFile.
                host.MapClass(host.Connected(FireRating), "EL.10.20", "Fire Rating");
                Assert.Equal(new[] { "Create empty mapping file?" }, MessageBox.Texts);

                ProjectMappingDto map = JsonConvert.DeserializeObject<ProjectMappingDto>(File.ReadAllText(host.MappingFile));
                SystemTableMappingDto table = map.SystemTableMapping.Single();
                // The table ID is stored as the string "10", although TableId is the integer 10.
                Assert.Equal(("Revit", "10", "Construction Elements"), (map.Platform, table.SystemTableId, table.SystemTableName));
                ParameterMappingDto parameter = table.ClassMappings.Single(c => c.ClassCode == "EL.10.20").ParameterMapping.Single();
                Assert.Equal(("IFR_Fire_Rating", "Fire Rating"), (parameter.Key, parameter.Parameter));
            }
        }

        [Fact]
        public void ClassMapping_BeforeAnyMappingFileIsLoaded_OpensTheEditorOnTheCloudDefinitions()
        {
            using (var host = new Host())
            {
                ClassificationViewModel vm = host.Connected(FireRating);
                ClassMappingViewModel mapping = null;
                // Showing is set again before each command: the first capture takes the
                // class-mapping window that SyncAll opens, the second the parameter editor that
                // ShowMapping opens.
                Window.Showing = w => mapping = (ClassMappingViewModel)w.DataContext;
                vm.SyncAll.Execute(null);
                ParameterMapViewModel map = null;
                Window.Showing = w => map = (ParameterMapViewModel)w.DataContext;

                mapping.ShowMapping.Execute(host.Class("EL.10.20"));
                MappingModel row = map.Map.MappingCollection.Single();
                Assert.Equal("Fire Rating", row.Definition.Name);
                // With no file loaded, the editor lists the cloud definitions with no parameter
                // chosen yet.
                Assert.Null(row.SelectedParameter);
            }
        }

        [Fact]
        public void SelectedElements_AreClassified_AndSyncOneImportsTheirMappedValues()
        {
            using (var host = new Host())
            {
                ClassificationViewModel vm = host.Connected(FireRating);
                vm.UpdateClassSelection.Execute(host.Class("EL.10.20"));
                // The selection is classified under EL.10.20 before mapping, so the mapping window
                // lists exactly that class.
                vm.AddSelected.Execute(null);
                ClassMappingViewModel mapping = host.MapClass(vm, "EL.10.20", "Fire Rating");
                Assert.Equal(new[] { "EL.10.20" }, mapping.FilteredClasses.Select(c => c.Dto.Code));

                mapping.SyncOne.Execute(host.Class("EL.10.20"));
                // SyncOne finishes in the background, so WaitFor polls for the completion message
                // before the stored values are read.
                Host.WaitFor(() => MessageBox.Texts.Contains("Synchronisation completed!"));
                Assert.Equal("EI 30", host.Stored("W1", "IFR_Fire_Rating")["IFR_Fire_Rating"]);
                // Each element keeps its own rating, and the element's class code is stored next
                // to it under ICI_Class_Code.
                Assert.Equal(("EI 60", "EL.10.20"), (host.Stored("W2")["IFR_Fire_Rating"], host.Stored("W2")["ICI_Class_Code"]));
            }
        }

        [Fact]
        public void ImportElementInformation_WritesTheServiceValuesIntoTheModel_AndCountsElementsItLacks()
        {
            using (var host = new Host())
            {
                ClassificationViewModel vm = host.Connected(new DefinitionDto { Key = "IDP_Product_ID", Name = "Product ID" }, new DefinitionDto { Key = "IDT_Type_ID", Name = "Type ID" });
                // Values for W1, W2 and X9 are put into the service directly. The model lacks X9,
                // so the import writes two elements and reports one as missing.
                host.State.SyncApi.Import(new ImportDto
                {
                    Project = "P1",
                    Elements = new[] { ("W1", "P-100"), ("W2", "P-200"), ("X9", "P-900") }.Select(e => new SyncElementDto
                    {
                        UniqueId = e.Item1,
                        Params = new[] { new ParamDto { Key = "IDP_Product_ID", Value = e.Item2 }, new ParamDto { Key = "IDT_Type_ID", Value = "T-" + e.Item1 } }
                    }).ToArray()
                });
                host.Model.Selected = new[] { "W1", "W2", "X9" };

                vm.ImportElementInformation.Execute(null);
                // Each service key is written to the model parameter named by its definition, so
                // IDP_Product_ID lands in "Product ID".
                Assert.Equal(("P-100", "T-W1"), (host.Model.Elements["W1"]["Product ID"], host.Model.Elements["W1"]["Type ID"]));
                Assert.Equal("P-200", host.Model.Elements["W2"]["Product ID"]);
                Assert.Contains(MessageBox.Texts, t => t.Contains("Could not find 1 Elements"));

                // With an empty selection the command only shows a prompt.
                host.Model.Selected = new string[0];
                vm.ImportElementInformation.Execute(null);
                Assert.Contains("Select some elements", MessageBox.Texts);
            }
        }

        [Fact]
        public void AttachDocument_UploadsTheFile_AndWritesItsAddressIntoTheSelectedElements()
        {
            using (var host = new Host())
            {
                ClassificationViewModel vm = host.Connected(FireRating, new DefinitionDto { Key = "IDA_Manual", Name = "Manual", Code = "IDA", DataType = "attachment" });
                string file = Path.Combine(host.Folder, "manual.txt");
                File.WriteAllText(file, "maintenance manual");
                AttachDocumenetViewModel attach = null;
                Window.Showing = w => attach = (AttachDocumenetViewModel)w.DataContext;

                vm.UploadFile.Execute(null);
                // Only the definition whose DataType is "attachment" is offered, so Fire Rating is
                // left out.
                Assert.Equal(new[] { "Manual" }, attach.AttachmentParams.Select(p => p.Name));
                attach.SelectedParam = attach.AttachmentParams[0];
                attach.URL = file;
                // URL starts as a local path. After Upload it holds an address that returns the
                // file's content, and that same address is stored on the selected elements.
                attach.Upload.Execute(null);

                Assert.Contains("File attached to 2 selected elements", MessageBox.Texts);
                Assert.Equal(attach.URL, host.Stored("W2", "IDA_Manual")["IDA_Manual"]);
                Assert.Equal("maintenance manual", new WebClient().DownloadString(attach.URL));
            }
        }

        [Fact]
        public void Duplicates_LeaveTheirOtherClassOnlyWhenConfirmed_AndATableGoesOnlyWhenEmpty()
        {
            using (var host = new Host())
            {
                ClassificationViewModel vm = host.Connected();
                vm.UpdateClassSelection.Execute(host.Class("EL.10.20"));
                vm.AddSelected.Execute(null);
                vm.UpdateClassSelection.Execute(host.Class("EL.10.30"));
                // Elements already in EL.10.20 are offered a move to EL.10.30. No leaves the
                // counts at (2, 0), and Yes moves both, in the model view and in the service
                // alike.
                MessageBox.Answer = MessageBoxResult.No;
                vm.AddSelected.Execute(null);
                Assert.Equal((2, 0), (host.Class("EL.10.20").ElementCount, host.Class("EL.10.30").ElementCount));

                MessageBox.Answer = MessageBoxResult.Yes;
                vm.AddSelected.Execute(null);
                Dictionary<string, string[]> stored = host.State.SyncApi.Query<List<ClassificationTablesDto>>(QueryFactory.GetClassificationSystems("P1"))
                    .Single().Classes.ToDictionary(c => c.Code, c => c.ElementIds);
                Assert.Equal((0, 2), (stored["EL.10.20"].Length, stored["EL.10.30"].Length));
                Assert.Equal((0, 2), (host.Class("EL.10.20").ElementCount, host.Class("EL.10.30").ElementCount));

                // A table with classified elements is refused. Once EL.10.30 is emptied, the table
                // is removed both from the state and from the service.
                vm.UpdateClassSelection.Execute(host.State.Classifiers[0]);
                vm.RemoveClassifier.Execute(null);
                Assert.Contains("You must remove all elements from Construction Elements tree, before it can be removed", MessageBox.Texts);
                vm.UpdateClassSelection.Execute(host.Class("EL.10.30"));
                vm.RemoveSelected.Execute(null);
                vm.UpdateClassSelection.Execute(host.State.Classifiers[0]);
                vm.RemoveClassifier.Execute(null);
                Assert.Empty(host.State.Classifiers);
                Assert.Empty(host.State.SyncApi.Query<List<ClassificationTablesDto>>(QueryFactory.GetClassificationSystems("P1")));
            }
        }

        [Fact]
        public void MappingFile_ForAnotherPlatform_IsRefusedAndAnotherPicked_AndSavesKeepTenBackups()
        {
            using (var host = new Host())
            {
                string other = Path.Combine(host.Folder, "navis.json"), own = host.MappingFile;
                // Both files use the serialized names platform and system_table_mapping. Only
                // their platform differs.
                File.WriteAllText(other, "{\"platform\":\"Navisworks\",\"system_table_mapping\":[]}");
                File.WriteAllText(own, "{\"platform\":\"Revit\",\"system_table_mapping\":[]}");
                var picks = new Queue<string>(new[] { other, own });
                // The dequeued paths answer the dialogs in order: the Navisworks file is picked
                // first and refused, then the Revit one is accepted.
                FileDialog.Choose = d => picks.Dequeue();

                host.State.MapBehaviour.InitNewFile();
                Assert.Contains("This mapping file is for Navisworks. Pick one for Revit", MessageBox.Texts);
                Assert.Equal("Revit", host.State.MapBehaviour.GetMap().Platform);

                var table = new ClassifierTableModel { TableId = 10, Classes = { new ClassModel(1, "1", new System.Collections.ObjectModel.ObservableCollection<ClassModel>()) { Dto = new FlatClassDto { Code = "EL.20" } } } };
                // Twelve saves, one backup each with a three-digit sequence. Traced: backups 001
                // to 012 are written and only the newest ten survive, so 001 and 002 are gone and
                // the range starting at 3 lists 003 to 012.
                for (int i = 0; i < 12; i++)
                    host.State.MapBehaviour.UpdateCategory(new MappingModel[0], table, table.Classes[0]);
                Assert.Equal(Enumerable.Range(3, 10).Select(n => $"Revit-main_hall.{n:d3}.json"),
                    Directory.GetFiles(host.Folder, "Revit-main_hall.*.json").Select(Path.GetFileName).OrderBy(n => n));
            }
        }
    
        [Fact]
        public void MappingFile_Saves_KeepTheBackupsOfAnotherFileWhoseNameBeginsTheSame()
        {
            using (var host = new Host())
            {
                string other = Path.Combine(host.Folder, "Revit-main_hall_2.001.json");
                File.WriteAllText(other, "{\"platform\":\"Revit\",\"system_table_mapping\":[]}");
                // The other file's name starts with the same prefix as the mapping file's backups,
                // and three saves with pruning must leave it in place.
                var repo = new MappingRollingVersionFileRepo<ProjectMappingDto>(host.MappingFile, new NewtonsoftJsonSerializer(), 1);
                for (int i = 0; i < 3; i++)
                    repo.Save(new ProjectMappingDto { Platform = "Revit", SystemTableMapping = new List<SystemTableMappingDto>() });
                Assert.True(File.Exists(other));
            }
        }

        [Fact]
        public void Systems_LoadAsATreeOfTheType_ElementsAreTakenOutOrMovedUnderAnotherSystem()
        {
            using (var host = new Host())
            {
                host.State.Login(Host.Email, Host.Key);
                var vm = new SystemsViewModel(host.State, host.Model, host.Model);
                // The dialog is given a name and confirmed, which makes the new type
                // SelectedSystemType for the relate call below.
                Window.Showing = w => { var type = (SystemTypeViewModel)w.DataContext; type.Name = "Ventilation"; type.Action.Execute(null); };
                vm.CreateSystemType.Execute(null);
                string[] ids = new[] { "Supply", "Exhaust" }.Select(title => host.State.SyncApi.Import<ImportDto>(new ImportDto
                {
                    ImportType = "system", Project = "P1", System = new SystemDto { Title = title, Action = "create" }
                }).System.Id).ToArray();
                // W1 and W2 are related to the first system, Supply, under the selected type, and
                // EditSystemType then loads the tree from the service.
                host.State.SyncApi.Import(QueryFactory.RelateSystemsQ("P1", ids[0], new[] { "W1", "W2" }, vm.SelectedSystemType.Id));
                vm.EditSystemType.Execute(null);
                Assert.Equal(new[] { "Supply", "Exhaust" }, vm.SystemModels.Select(s => s.ProductName));
                SysElementModel supply = vm.SystemModels[0];
                Assert.Equal(new[] { "W1", "W2" }, supply.SubElementIds);

                vm.UpdateSystemSelected.Execute(new Collection<object> { supply.SubElements[0], vm.SystemModels[1] });
                // A selection that mixes an element with a system disables RemoveFromSystem.
                Assert.False(vm.RemoveFromSystem.CanExecute(null));
                vm.UpdateSystemSelected.Execute(new Collection<object> { supply.SubElements[0] });
                vm.RemoveFromSystem.Execute(null);
                vm.UpdateSystemSelected.Execute(new Collection<object> { supply.SubElements[0] });
                vm.MoveSystem.Execute(null);
                vm.UpdateSystemSelected.Execute(new Collection<object> { vm.SystemModels[1] });
                // RemoveFromSystem takes out the first sub-element, MoveSystem takes the next one
                // selected, and PasteSystem puts it under Exhaust.
                vm.PasteSystem.Execute(null);

                vm.EditSystemType.Execute(null);
                // After reloading, Supply is empty and Exhaust holds only W2, so W1 was taken out
                // and W2 moved.
                Assert.Equal((0, "W2"), (vm.SystemModels[0].ElementCount, vm.SystemModels[1].SubElementIds.Single()));
            }
        }
    }
}
