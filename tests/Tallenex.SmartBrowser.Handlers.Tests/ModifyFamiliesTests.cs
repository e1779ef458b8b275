/*
 * Runs the modify-families command from start to end by answering, in code, each window it opens.
 * The constructor writes a library with one family, Chair, whose only type Small has Width 10, and
 * points the load configuration at that library. Modify runs the command once: its window callback
 * ticks the first picker row, picks the grid columns, fills each name dialog from _names and hands
 * the edit form to the test. Most tests call Modify twice, once to edit and close with saving and
 * once to read back what the saved job kept. Dispose removes the jobs folder named after the
 * library.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LoadFamily;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.ExternalCommands;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.ModifyManager;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using Xunit;

namespace Tallenex.SmartBrowser.Handlers.Tests
{
    /// <summary>Modify families: a library picked, a value changed in the grid, the job saved and reopened from history.</summary>
    public class ModifyFamiliesTests : Host, IDisposable
    {
        /// <summary>
        /// Each instance gets its own library name, and the saved job takes that name, so the first
        /// test checks JobName against it and Dispose finds the job folder by it.
        /// </summary>
        private readonly string _name = "Lib" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public ModifyFamiliesTests() : base("Model.rvt")
        {
            string library = Path.Combine(Root, _name + ".xml");
            // Every assertion below starts from these values: one family Chair, one type Small,
            // and Width set to 10 as text.
            ApplicationData.SerializeXmlWithPath(new Families { XmlInformation = new XMLInformation("Ann", "", "2026-01-01", "", "", "Chairs"), OFamily = new List<oFamily> { new oFamily { oFamilyName = "Chair", oCategory = "Generic Models",
                oPath = Write("lib/Chair.rfa", "family"), Types = new List<oType> { new oType { TypeName = "Small",
                    Parameters = new List<ParameterData> { new ParameterData { ParameterName = "Width", ParameterValue = "10" } } } } } } }, library);
            // Points the command at this library; without it the command would not read the file
            // written above.
            ApplicationData.SerializeXml(new DataLoadConfigurationFields { Path = library }, "XMLDataLoadConfiguration.xml", "Tallenex", "SmartBrowser");
        }

        /// <summary>
        /// The class lists IDisposable itself, so the interface maps to this hiding method and not
        /// to the base one; it runs when xUnit disposes the instance and then calls the host's
        /// cleanup.
        /// </summary>
        public new void Dispose()
        {
            // Saved jobs sit in a folder named after the library under InitialDirectory; the
            // recursive delete removes every job this instance saved.
            string jobs = Path.Combine(ModifyGlobalConstants.InitialDirectory, _name);
            if (Directory.Exists(jobs))
                Directory.Delete(jobs, true);
            // Runs after the jobs folder is removed, so the host's cleanup comes last.
            base.Dispose();
        }

        /// <summary>The columns picked for the grid.</summary>
        private static readonly string[] Shown = { "Width", ModifyGlobalConstants.column_TypeName };

        /// <summary>The names typed, in turn, into the value dialogs.</summary>
        private readonly Queue<string> _names = new Queue<string>();

        /// <summary>Runs the command: the first row of the picker is ticked, then the edit form is handed to edit.</summary>
        private void Modify(Action<FormModifyFamilies> edit)
        {
            // Holds the first exception thrown by any dialog action; later ones are dropped by the
            // ?? below.
            Exception error = null;
            // The callback can be called again for a form it has already handled; Add returns
            // false then, and the form is reported as handled without being acted on twice.
            var done = new HashSet<Form>();
            // Forms the callback returns false for are left to Windows, which is given the
            // captions Yes and OK.
            using (Windows windows = new Windows(f =>
            {
                if (!done.Add(f))
                    return true;
                Action act;
                // The picker's cell is set through the bound DataRowView, so the change reaches
                // the underlying table before OK is clicked.
                if (f is FormSelectItem select)
                    act = () =>
                    {
                        ((DataRowView)select.dataGrid.Rows[0].DataBoundItem)[ModifyGlobalConstants.column_Select] = true;
                        select.buttonOK.PerformClick();
                    };
                else if (f is FormModifyFamilies modify)
                    act = () =>
                    {
                        // The grid fills after the form opens, so this waits up to 20 seconds in
                        // 20 ms steps; if it stays empty, the loop ends at the deadline and the
                        // first Cell call inside edit throws, and that error is kept.
                        DateTime end = DateTime.Now.AddSeconds(20);
                        while (modify.bidBrowser.dataGridView.Rows.Count == 0 && DateTime.Now < end)
                        {
                            // DoEvents pumps the UI thread's messages so the grid can fill while
                            // this loop blocks that thread.
                            Application.DoEvents();
                            Thread.Sleep(20);
                        }
                        // The grid shows the parameters picked.
                        modify.bidBrowser.GenericButton.PerformClick();
                        // edit runs inside this queued action, so the test's asserts run on the
                        // form's thread, and a failing assert lands in error instead of being
                        // lost.
                        edit(modify);
                    };
                else if (f is FormXMLInformation info)
                    act = () =>
                    {
                        // The job description dialog is filled with a fixed text and confirmed.
                        info.TextBoxShortDescription.Text = "Wider chair";
                        info.ButtonOK.PerformClick();
                    };
                else if (f is FormGetValue value)
                    act = () =>
                    {
                        // Each test queues one name for each name dialog it expects; an extra
                        // dialog makes Dequeue throw on the empty queue, which is caught below and
                        // fails the run.
                        value.TexBoxValue.Text = _names.Dequeue();
                        value.buttonOK.PerformClick();
                    };
                else if (f is FormAddParameter add)
                    act = () =>
                    {
                        add.textBoxName.Text = _names.Dequeue();
                        // Text type: the parameter test later expects a String storage type for
                        // the parameter added this way.
                        add.comboBoxParameterType.SelectedItem = Autodesk.Revit.DB.ParameterType.Text;
                        add.buttonOK.PerformClick();
                    };
                else if (f is FormFormulaManager formula)
                    act = () =>
                    {
                        formula.comboBoxFormula.Text = _names.Dequeue();
                        formula.buttonOK.PerformClick();
                    };
                else if (f is SelectElementsForm parameters)
                    act = () =>
                    {
                        // Ticks exactly the rows whose Description is Width or the type-name
                        // column and unticks all others; a cell that is not a string gives null,
                        // which Shown does not contain.
                        foreach (DataGridViewRow row in parameters.dgAvailable.Rows)
                            ((DataRowView)row.DataBoundItem)["Selected"] = Shown.Contains(row.Cells["Description"].Value as string);
                        parameters.buttonOK.PerformClick();
                    };
                else
                    return false;
                // The action is posted to the form's own message loop instead of running inside
                // the callback.
                f.BeginInvoke((Action)(() =>
                {
                    // On failure the first error is kept and the form is closed so the command can
                    // return rather than wait on an open dialog.
                    try { act(); }
                    catch (Exception e) { error = error ?? e; f.Close(); }
                }));
                // true marks the form as handled.
                return true;
            }, "Yes", "OK"))
            {
                string message = "";
                // Runs synchronously; every dialog it opens is answered by the callback above.
                ExternalCommandModifyFamilies.ModifyFamilies(CommandData, ref message, null);
                // Seen is copied while windows is still alive; tests search it for message texts.
                Seen = windows.Seen;
            }
            // Rethrown only after the command has returned, wrapped so the cause stays in
            // InnerException.
            if (error != null)
                throw new Exception("In the modify job", error);
        }

        /// <summary>
        /// Row 0 is the first type row; in the base library it is Chair: Small.
        /// </summary>
        private static DataGridViewCell Cell(FormModifyFamilies form, string column)
            => form.bidBrowser.dataGridView.Rows[0].Cells[column];

        /// <summary>Picks the grid's context menu item on the first row.</summary>
        private static void Menu(FormModifyFamilies form, string item)
        {
            // Menu actions apply to the current cell, so each menu in these tests acts on the
            // Width parameter of the first row, for example rename turns Width into the queued
            // name.
            form.bidBrowser.dataGridView.CurrentCell = Cell(form, "Width");
            // Find searches nested items by name; [0] throws if the item is not there.
            form.bidBrowser.cmGrid.Items.Find(item, true)[0].PerformClick();
        }

        /// <summary>
        /// The button is searched among all nested controls; the saved-job checks that follow
        /// depend on this close saving the job.
        /// </summary>
        private static void CloseSaving(FormModifyFamilies form)
            => Windows.AllControls(form).OfType<Button>().First(b => b.Name == "buttonClose").PerformClick();

        /// <summary>
        /// Width goes from 10 to 20 in the first run; the second run must show 20.
        /// </summary>
        [Fact]
        public void AValueChangedInTheGridIsSavedAndTheJobReopensFromHistory()
        {
            Modify(form =>
            {
                Assert.Equal("10", Cell(form, "Width").Value);
                DataGridViewCell cell = Cell(form, "Width");
                form.bidBrowser.dataGridView.CurrentCell = cell;
                // After this single edit the browser's steps count is expected to be 1.
                cell.Value = "20";
                Assert.Equal(1, form.bidBrowser.steps);
                CloseSaving(form);
            });
            // Exactly one saved job exists, and it carries the library's name.
            SavedJob job = Assert.Single(SavedJobsData.GetExistingSavedJobs().SavedJobs);
            Assert.Equal(_name, job.JobName);

            string reopened = null;
            // The second run reads the value back and closes without saving.
            Modify(form => { reopened = Cell(form, "Width").Value as string; form.Close(); });
            Assert.Equal("20", reopened);
        }

        [Fact]
        public void ATypeAddedCopiesTheFirstTypesValuesAndIsKeptInTheJob()
        {
            // The add-type menu asks for the new type's name, which becomes Large.
            _names.Enqueue("Large");
            Modify(form =>
            {
                Menu(form, "menuItemAddNewType");
                CloseSaving(form);
            });

            List<FamilyTypeInfo> types = null;
            Modify(form =>
            {
                // A column of the grid holds a FamilyTypeInfo for each row, which carries its type
                // name and current parameters.
                types = form.bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>()
                    .Select(r => (FamilyTypeInfo)r.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value).ToList();
                form.Close();
            });
            // Sorted, because the order of the rows is not checked; Large must also carry Width 10
            // copied from Small.
            Assert.Equal(new[] { "Large", "Small" }, types.Select(t => t.typeName).OrderBy(n => n));
            Assert.All(types, t => Assert.Equal("10", t.typeParamsCurrent.Single(p => p.ParameterName == "Width").ParameterValue));
        }
    
        [Fact]
        public void ATypeRenamedAndTheFamilyDeletedAreKeptInTheJob()
        {
            // Only one name is queued: the rename asks for Medium, and deleting the family must
            // open no name dialog, or Dequeue would throw.
            _names.Enqueue("Medium");
            Modify(form =>
            {
                Menu(form, "menuItemRenameTypeName");
                Menu(form, "menuItemDeleteFamily");
                CloseSaving(form);
            });

            oFamily family = null;
            // The deleted family is still in the job, marked DeleteFamily rather than removed.
            Modify(form => { family = form.UserFamilies.OFamily.Single(); form.Close(); });
            Assert.Equal("Medium", family.Types.Single().TypeName);
            Assert.Equal(ActionStatus.DeleteFamily, family.FamilyStatus.action);
        }
    
        [Fact]
        public void AParameterAddedGoesToEveryTypeOfTheFamilyInTheJob()
        {
            // The new parameter is named Maker and gets the Text type chosen in the add dialog.
            _names.Enqueue("Maker");
            Modify(form =>
            {
                Menu(form, "menuItemCreateFamilyParameters");
                CloseSaving(form);
            });

            ParameterData maker = null;
            Modify(form => { maker = form.UserFamilies.OFamily.Single().Types.Single().Parameters.SingleOrDefault(p => p.ParameterName == "Maker"); form.Close(); });
            // A parameter added as Text is stored with the String storage type.
            Assert.Equal(Autodesk.Revit.DB.StorageType.String, maker.BuiltInStorageType);
        }
    
        [Fact]
        public void AFormulaSetOnAParameterIsKeptInTheJob()
        {
            // The formula is set on Width, the parameter of the current cell.
            _names.Enqueue("Depth * 2");
            Modify(form =>
            {
                Menu(form, "menuItemAddFormula");
                CloseSaving(form);
            });

            ParameterData width = null;
            Modify(form => { width = form.UserFamilies.OFamily.Single().Types.Single().Parameters.Single(p => p.ParameterName == "Width"); form.Close(); });
            Assert.Equal("Depth * 2", width.Formula);
        }
            [Fact]
        public void AFamilyRenamedShowsInTheGridAndIsKeptInTheJob()
        {
            // The family's new name is Stool; the grid must show it before closing.
            _names.Enqueue("Stool");
            string shown = null;
            Modify(form =>
            {
                Menu(form, "menuItemRenameFamilyName");
                shown = Cell(form, ModifyGlobalConstants.column_FamilyName).Value as string;
                CloseSaving(form);
            });
            Assert.Equal("Stool", shown);

            oFamily family = null;
            Modify(form => { family = form.UserFamilies.OFamily.Single(); form.Close(); });
            Assert.Equal("Stool", family.oFamilyName);
            Assert.Equal(ActionStatus.RenameFamily, family.FamilyStatus.action);
            // OldFamilyName keeps the previous name, Chair.
            Assert.Equal(new[] { "Chair" }, family.FamilyStatus.OldFamilyName);
        }

        [Fact]
        public void AParameterRenamedKeepsItsOldNameInTheJob()
        {
            // Width is renamed to Breadth; Single below works because the type has only this
            // parameter.
            _names.Enqueue("Breadth");
            Modify(form =>
            {
                Menu(form, "menuItemRenameParameters");
                CloseSaving(form);
            });

            ParameterData parameter = null;
            Modify(form => { parameter = form.UserFamilies.OFamily.Single().Types.Single().Parameters.Single(); form.Close(); });
            Assert.Equal("Breadth", parameter.ParameterName);
            Assert.Equal(ActionStatus.RenameParameter, parameter.parameterState.parameterStatus);
            // oldParameterName keeps Width.
            Assert.Equal(new[] { "Width" }, parameter.parameterState.oldParameterName);
        }

        [Fact]
        public void AParameterDeletedStaysInItsTypeMarkedMissingInTheJob()
        {
            // No name is queued, since deleting a parameter asks for none.
            Modify(form =>
            {
                Menu(form, "menuItemDeleteParameter");
                CloseSaving(form);
            });

            ParameterData width = null;
            // Width is still in the type, marked DeleteParameter and missing.
            Modify(form => { width = form.UserFamilies.OFamily.Single().Types.Single().Parameters.Single(p => p.ParameterName == "Width"); form.Close(); });
            Assert.Equal(ActionStatus.DeleteParameter, width.parameterState.parameterStatus);
            Assert.True(width.parameterState.missingParam);
        }

        [Fact]
        public void TheOnlyTypeIsNotDeletedButOneOfTwoIsMarkedDeletedInTheJob()
        {
            // The queued name is used by the add-type dialog; the first delete finds Small as the
            // only type and must leave it unmarked.
            _names.Enqueue("Large");
            string deleted = null;
            Modify(form =>
            {
                Menu(form, "menuItemDeleteType");
                Assert.Null(form.UserFamilies.OFamily.Single().Types.Single().TypeStatus);
                Menu(form, "menuItemAddNewType");
                // The first row's type name is read after the add instead of assuming which of the
                // two types comes first.
                deleted = Cell(form, ModifyGlobalConstants.column_TypeName).Value as string;
                Menu(form, "menuItemDeleteType");
                CloseSaving(form);
            });
            // The refusal for the only type shows this message.
            Assert.Contains(Seen, s => s.Contains("No type was set as deleted."));

            List<oType> types = null;
            Modify(form => { types = form.UserFamilies.OFamily.Single().Types; form.Close(); });
            Assert.Equal(ActionStatus.DeleteType, types.Single(t => t.TypeName == deleted).TypeStatus.action);
            // The kept type may have no TypeStatus; ?. gives null then, which still differs from
            // DeleteType.
            Assert.NotEqual(ActionStatus.DeleteType, types.Single(t => t.TypeName != deleted).TypeStatus?.action);
        }

        [Fact]
        public void ATypeOfAnotherFamilySelectedWithAWholeFamilyIsMarkedDeletedInTheJob()
        {
            // A second family, Table with types Round and Square, is added to the library before
            // the run.
            Families library = Families.OpenFamiliesLibraryFromPath(Path.Combine(Root, _name + ".xml"));
            library.OFamily.Add(new oFamily { oFamilyName = "Table", oCategory = "Generic Models", oPath = Write("lib/Table.rfa", "family"),
                Types = new[] { "Round", "Square" }.Select(t => new oType { TypeName = t, Parameters = new List<ParameterData> { new ParameterData { ParameterName = "Width", ParameterValue = "10" } } }).ToList() });
            ApplicationData.SerializeXmlWithPath(library, Path.Combine(Root, _name + ".xml"));
            Modify(form =>
            {
                DataGridView grid = form.bidBrowser.dataGridView;
                // Selects the Width cells of every Chair row and of Table: Round; the menu is
                // clicked directly because Menu would move the current cell to the first row.
                grid.ClearSelection();
                foreach (DataGridViewRow row in grid.Rows)
                {
                    FamilyTypeInfo info = (FamilyTypeInfo)row.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                    row.Cells["Width"].Selected = info.familyName == "Chair" || info.typeName == "Round";
                }
                form.bidBrowser.cmGrid.Items.Find("menuItemDeleteType", true)[0].PerformClick();
                CloseSaving(form);
            });
            // With every type of Chair selected, this message is shown, and only Table's Round is
            // then marked deleted.
            Assert.Contains(Seen, s => s.Contains("All types of the family Chair are selected."));

            List<oType> types = null;
            Modify(form => { types = form.UserFamilies.OFamily.Single(f => f.oFamilyName == "Table").Types; form.Close(); });
            Assert.Equal(ActionStatus.DeleteType, types.Single(t => t.TypeName == "Round").TypeStatus?.action);
            Assert.NotEqual(ActionStatus.DeleteType, types.Single(t => t.TypeName == "Square").TypeStatus?.action);
        }
    }
}
