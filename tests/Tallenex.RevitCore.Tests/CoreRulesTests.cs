/*
 * Tests the Revit core services against the Autodesk API types. They cover an executor that runs
 * work at once while the command runs and queues it until Idling afterwards, parameter models that
 * convert written values to the storage type, calculated columns, and sync records. They also
 * cover selection by unique id. Most tests build a Sample that supplies a document, walls, a door
 * and the executor shared by the services. RaiseIdling is the only thing that runs queued work, so
 * each assertion on a task depends on whether an idling has already happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Data;
using Tallenex.MELVOTOR.Revit.Core.Executors.Executors;
using Tallenex.MELVOTOR.Revit.Core.Models;
using Tallenex.MELVOTOR.Revit.Core.ParamHeaders;
using Tallenex.MELVOTOR.Revit.Core.Services;
using Xunit;

namespace Tallenex.RevitCore.Tests
{
    /// <summary>
    /// The rules the core services rest on: where the executor runs work, how parameter models
    /// read and write, calculated columns, sync records and selection.
    /// </summary>
    public class CoreRulesTests
    {
        [Fact]
        public void Executor_RunsAtOnceInTheCommand_LaterOnIdling_NestedWorkAtOnce()
        {
            UIApplication uiApp = new UIApplication(new Application());
            RevitIdlingAsyncEventExecutor exe = new RevitIdlingAsyncEventExecutor(uiApp);
            // On the creating thread, before any idling, Run executes at once and returns a
            // completed task.
            Assert.Equal(1, exe.Run(() => 1).Result);
            Task<int> fromOtherThread = null;
            // Work from another thread is queued. The thread is joined before any idling, so its
            // task is still pending.
            Thread other = new Thread(() => fromOtherThread = exe.Run(() => 2));
            other.Start();
            other.Join();
            Assert.False(fromOtherThread.IsCompleted);

            // Raising Idling runs the queued work on this thread and completes the task.
            uiApp.RaiseIdling();
            Assert.Equal(2, fromOtherThread.Result);
            List<string> order = new List<string>();
            // After the first idling, even this thread's work waits for the next Idling. The
            // nested Run inside it executes inline, so the order is outer, nested, after.
            Task<int> later = exe.Run(() => { order.Add("outer"); exe.Run(() => order.Add("nested")); order.Add("after"); return 3; });
            Assert.False(later.IsCompleted);

            uiApp.RaiseIdling();
            Assert.Equal(3, later.Result);
            Assert.Equal(new[] { "outer", "nested", "after" }, order);
        }

        [Fact]
        public void Executor_Dispose_CancelsWaitingWork_AndStopsListening()
        {
            UIApplication uiApp = new UIApplication(new Application());
            RevitIdlingAsyncEventExecutor exe = new RevitIdlingAsyncEventExecutor(uiApp);
            // This first idling ends the immediate mode, so the Run that follows is queued instead
            // of executed.
            uiApp.RaiseIdling();
            bool ran = false;
            Task waiting = exe.Run(() => ran = true);

            // Dispose cancels the queued task and stops listening, so the next idling does not run
            // it. Any Run after disposal returns a task that is already cancelled.
            exe.Dispose();
            uiApp.RaiseIdling();

            Assert.True(waiting.IsCanceled);
            Assert.True(exe.Run(() => 1).IsCanceled);
            Assert.False(ran);
        }

        [Fact]
        public void ParamModel_WritesConvertToTheStorageType_AndReadOnlyIsLeftAlone()
        {
            Sample s = new Sample();
            Parameter width = new Parameter(s.Wall1, "Width", 1.0);
            Parameter count = new Parameter(s.Wall1, "Count", 0);
            Parameter note = new Parameter(s.Wall1, "Note", "");
            Parameter locked = new Parameter(s.Wall1, "Locked", "x", new ForgeTypeId(), BuiltInParameter.INVALID, Guid.Empty, true);

            // A double is stored as is, and the string "3.5" is parsed into the double parameter.
            new RevitParamModel(width, s.Exe).Value = 2.5;
            Assert.Equal(2.5, width.AsDouble());
            new RevitParamModel(width, s.Exe).Value = "3.5";
            Assert.Equal(3.5, width.AsDouble());
            // "7" is parsed into the integer parameter, and a double written to a text parameter
            // is formatted as "3.048".
            new RevitParamModel(count, s.Exe).Value = "7";
            Assert.Equal(7, count.AsInteger());
            new RevitParamModel(note, s.Exe).Value = 3.048;
            Assert.Equal("3.048", note.AsString());
            // The read-only parameter keeps "x"; the write is dropped without an exception.
            new RevitParamModel(locked, s.Exe).Value = "y";
            Assert.Equal("x", locked.AsString());
        }

        [Fact]
        public void CalculatedColumns_ReadLevelRoomAndCoordinates_InDocumentUnits()
        {
            Sample s = new Sample();
            string door = s.Door.UniqueId;

            // Level and room number are derived for the door rather than read from a stored
            // parameter.
            Assert.Equal("Level 1", new CalculetedParamHeader(s.Doc, s.Exe, "Level")[door].Value);
            Assert.Equal("101", new CalculetedParamHeader(s.Doc, s.Exe, "Room Number")[door].Value);
            var x = new CalculetedParamHeader(s.Doc, s.Exe, "Coordinate_X")[door];
            // The value is text in document units, and ValueRaw carries the same figure as a
            // double, compared to 6 decimal places.
            Assert.Equal("3048", x.Value);
            Assert.Equal(3048.0, (double)x.ValueRaw, 6);
            // Type Comments resolves for the wall through its type.
            Assert.Equal("Concrete", new CalculetedParamHeader(s.Doc, s.Exe, "Type Comments")[s.Wall1.UniqueId].Value);
        }

        [Fact]
        public void ElementRows_ForAnUnknownGuid_AreMissingRows()
        {
            Sample s = new Sample();

            // An unknown guid still yields one row, whose cells read "< missing >" and whose
            // category id is -1.
            var rows = new RevitElementModelFactory(s.Doc, s.Exe, null).GetItems(new[] { "no such element" });

            Assert.Equal("< missing >", rows.Single()["Mark_Instance"].Value);
            Assert.Equal(-1, rows.Single().CategroyId);
        }

        [Fact]
        public void SyncRecord_HoldsTheFoundCalculatedValues_AndTheCategory()
        {
            Sample s = new Sample();

            ElementDto dto = new RevitDtoExtractor(s.Doc, s.Exe).GetElementDto(s.Door, SyncAction.Create);

            Assert.Equal("OST_Doors", dto.Category);
            // Only the calculated values found for the door are listed, in this order; a Delete
            // record carries no parameters at all.
            Assert.Equal(new[] { "Level=Level 1", "Room Number=101" }, dto.Parameters.Select(p => p.Name + "=" + p.Value));
            Assert.Null(new RevitDtoExtractor(s.Doc, s.Exe).GetElementDto(s.Door, SyncAction.Delete).Parameters);
        }

        [Fact]
        public void SyncData_ForAnElementDeletedFromTheModel_IsARecordOfItsGuid()
        {
            Sample s = new Sample();
            var delta = new Dictionary<string, SyncAction> { { "deleted element", SyncAction.Delete }, { s.Door.UniqueId, SyncAction.Create } };

            // The deleted element is no longer in the document, yet it still gets a record with
            // its guid and the Delete action. The list of categories holds only the door's.
            ModelSyncDto sync = new RevitDtoExtractor(s.Doc, s.Exe).GetSyncData(delta);

            Assert.Equal(new[] { "deleted element", s.Door.UniqueId }, sync.Elements.Select(e => e.UniqueId));
            Assert.Equal(SyncAction.Delete, sync.Elements[0].Action);
            Assert.Equal(new[] { "OST_Doors" }, sync.Categories.Select(c => c.BuildInName));
        }

        [Fact]
        public void Selector_SelectsElementsByGuid_OnceEach_AndClearsTheSelection()
        {
            Sample s = new Sample();
            RevitElementSelector selector = new RevitElementSelector(s.UiApp.ActiveUIDocument, s.Exe);

            // Repeated ids and unknown ids are skipped, and the selection keeps the order of first
            // appearance.
            selector.SelectMany(new[] { s.Wall2.UniqueId, s.Door.UniqueId, s.Wall2.UniqueId, "no such element" });

            Assert.Equal(new[] { s.Wall2.UniqueId, s.Door.UniqueId }, selector.GetSelected());
            // PickElements completes at once with no elements.
            Assert.Empty(selector.PickElements().Result);
            // SelectOneMore adds to the selection, and ClearSelection then empties all of it.
            selector.SelectOneMore(s.Wall1.UniqueId);
            selector.ClearSelection();
            Assert.Empty(selector.GetSelected());
        }
    }
}
