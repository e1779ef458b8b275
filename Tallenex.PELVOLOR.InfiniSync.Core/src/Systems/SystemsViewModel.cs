/*
 * Keeps a tree of systems for the chosen system type in step with the sync API, and offers the
 * commands a systems panel binds to. Assigning SelectedSystemType queries the server and rebuilds
 * SystemModels through BuildSystemModels, and _systemType hands that type's id to every relate,
 * unrelate and re-parent import. Each command sends ImportDto requests through state.SyncApi and
 * then applies the same change to the local SysElementModel tree, so the view shows the result
 * without a reload. UpdateSystemSelected sets SelectedSystems, and most can-execute predicates
 * read that selection. MoveSystem and PasteSystem share a stack clipboard: a move only detaches
 * models locally, and the server relation changes when they are pasted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity.Core;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Localization = Tallenex.Mui.Localization;
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.InfiniSync.Core.Interfaces;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Systems;

/// <summary>
/// View model for the systems panel, and the owner of the local system tree, the current selection
/// and the move clipboard.
/// </summary>
public class SystemsViewModel : ChangingModel
{
    /// <summary>
    /// Stores the collaborators, then builds each command as a GenericCommand from an execute
    /// delegate, an optional can-execute predicate and a name; the predicates read state and the
    /// selection each time WPF asks them.
    /// </summary>
    public SystemsViewModel(SyncState state, ISimpleSelector selector, IElementZoomer zoomer)
    {
        _zoom = zoomer;
        this.state = state;
        _selector = selector;
        // Opens a modal dialog that creates a system type, enabled only while state.IsConnected;
        // the new type is appended to state.SystemTypes and selected.
        this.CreateSystemType = new GenericCommand(
            (p) =>
            {
                // The dialog instance is captured by both the Cancel and Action closures, so
                // either of them closes this specific window.
                var _view = new SystemTypeView();
                var vm = new SystemTypeViewModel();
                vm.Cancel = new GenericCommand(pp => { _view.Close(); }, "Cancel");
                vm.Action = new GenericCommand(
                    (pp) =>
                    {
                        var cr = new ImportDto
                        {
                            ImportType = "system-type",
                            SystemType = new SystemTypeDto { Action = "create", Name = vm.Name },
                            Project = state.Project.Id,
                        };
                        // The type added to the list is the one in the server's response, not a
                        // local object built from vm.Name.
                        var ret = state.SyncApi.Import<ImportDto>(cr);
                        state.SystemTypes.Add(ret.SystemType);
                        // Selecting the new type runs the setter's GetSystems query and replaces
                        // SystemModels with that type's tree.
                        SelectedSystemType = ret.SystemType;
                        _view.Close();
                    },
                    "Create Type"
                );
                _view.SetWindowOwner(state.RootWindow);
                _view.DataContext = vm;
                _view.SizeToContent = SizeToContent.WidthAndHeight;
                // ShowDialog blocks until Cancel or Action closes the view, so the command returns
                // only after the dialog is done.
                _view.ShowDialog();
            },
            () => state.IsConnected,
            "CreateSystemType"
        );
        // Renames the selected system type through an "update" import carrying its Id, enabled
        // whenever a type is selected.
        this.EditSystemType = new GenericCommand(
            (p) =>
            {
                var _view = new SystemTypeView();
                var vm = new SystemTypeViewModel();
                vm.Cancel = new GenericCommand(pp => { _view.Close(); }, "Cancel");
                vm.Action = new GenericCommand(
                    (pp) =>
                    {
                        var cr = new ImportDto
                        {
                            ImportType = "system-type",
                            SystemType = new SystemTypeDto
                            {
                                Action = "update",
                                Name = vm.Name,
                                Id = SelectedSystemType.Id,
                            },
                            Project = state.Project.Id,
                        };
                        var ret = state.SyncApi.Import<ImportDto>(cr);
                        // The returned type replaces the old entry at the same index, so list
                        // order is kept; if the selected type sits at index 2, the response is
                        // inserted at 2.
                        int idx = state.SystemTypes.IndexOf(SelectedSystemType);
                        state.SystemTypes.RemoveAt(idx);
                        state.SystemTypes.Insert(idx, ret.SystemType);
                        // Reselecting from the list leaves SelectedSystemType pointing at the
                        // object now stored there, since the old one was removed.
                        SelectedSystemType = state.SystemTypes[idx];
                        _view.Close();
                    },
                    "Update Type"
                );
                // Prefills the dialog with the current name; Action reads vm.Name only when it
                // runs, so edits made in the dialog are what get sent.
                vm.Name = SelectedSystemType.Name;
                _view.SetWindowOwner(state.RootWindow);
                _view.DataContext = vm;
                _view.SizeToContent = SizeToContent.WidthAndHeight;
                _view.ShowDialog();
            },
            () => SelectedSystemType is not null,
            "CreateSystemType"
        );
        // Reacts to a change in a multi-selection; only a Collection<object> parameter is handled,
        // and its items must all be SysElementModel or Cast throws when they are enumerated.
        this.UpdateSystemSelected = new GenericCommand(async p =>
        {
            // Asks WPF to re-run the can-execute predicates, which depend on SelectedSystems.
            CommandManager.InvalidateRequerySuggested();
            if (p is Collection<object> c)
            {
                // Cast is deferred, so SelectedSystems holds a view over c and reflects whatever c
                // contains each time it is enumerated.
                var systems = c.Cast<SysElementModel>();
                this.SelectedSystems = systems;

                // Flattens only the direct children; two systems with 3 and 2 SubElements give 5
                // items.
                this.SelectedSystemElements = _selectedSystems.SelectMany(x => x.SubElements);
                if (state.ModelSelectionEnabled)
                {
                    // Ids are gathered from each system's AllElements and materialized before the
                    // awaited Select call.
                    var ids = systems.SelectMany(x => x.AllElements).ToArray();
                    await selector.Select(ids);
                }

                // Zoom runs after the awaited Select, so with both flags on it focuses the
                // selection that was just made.
                if (state.ModelInstaZoomEnabled)
                {
                    _zoom.FocusCurrentSelection();
                }
            }
        },
            "UpdateSystemSelected"
        );
        // Unrelates the selection; the can-execute predicate guarantees a non-empty selection that
        // shares one parent, so the first item's Parent stands for all of them.
        this.RemoveFromSystem = new GenericCommand(
            (p) =>
            {
                var systemParent = this.SelectedSystems.First().Parent;
                if (systemParent is not null)
                {
                    // Nested case: one import removes every selected id from the shared parent
                    // under the current system type.
                    var import = QueryFactory.UnrelateSystemsQ(
                        state.Project.Id,
                        systemParent.Id,
                        [.. this.SelectedSystems.Select(x => x.Id)],
                        this._systemType
                    );
                    state.SyncApi.Import<ImportDto>(import);
                    // ToArray takes a snapshot first, so removals from the tree cannot change the
                    // sequence being looped over.
                    foreach (var child in SelectedSystems.ToArray())
                    {
                        systemParent.SubElements.Remove(child);
                    }
                }
                else
                {
                    // Top-level case: each system keeps its record on the server, and only its
                    // relations to its own SubElementIds are removed before it leaves
                    // SystemModels.
                    foreach (var system in SelectedSystems.ToArray())
                    {
                        var import = QueryFactory.UnrelateSystemsQ(
                            state.Project.Id,
                            system.Id,
                            system.SubElementIds,
                            _systemType
                        );
                        state.SyncApi.Import<ImportDto>(import);
                        if (SystemModels.Contains(system))
                        {
                            SystemModels.Remove(system);
                            // When the last top-level system is gone the selection is cleared and
                            // the command stops.
                            if (SystemModels.Count == 0)
                            {
                                SelectedSystems = null;
                                return;
                            }
                        }
                    }
                }
            },
            () =>
            {
                // False on an empty selection; otherwise Aggregate ANDs a parent comparison
                // starting from true, so parents A, A, B give true, true, false.
                if (this.SelectedSystems.FirstOrDefault() is null)
                    return false;
                var first = this.SelectedSystems.First().Parent;
                return this.SelectedSystems.Aggregate(
                    true,
                    (b, model) => b && model.Parent == first
                );
            },
            "RemoveFromSystem"
        );
        // Creates a system, under the selected one if there is one or at top level if not; enabled
        // with fewer than two selected, while connected and with a type chosen, since _systemType
        // reads SelectedSystemType.Id.
        this.CreateMetaElement = new GenericCommand(
            (p) =>
            {
                var selectedParent = this.SelectedSystems.FirstOrDefault();
                var view = new MetaSystemView();
                // The classifier tables go to the constructor and are also assigned to Tables.
                var vm = new MetaSystemViewModel(this.state.Classifiers, selectedParent);
                vm.Tables = state.Classifiers;
                vm.Cancel = new GenericCommand(pp => { view.Close(); }, "Cancel Create System");
                vm.SaveSystem = new GenericCommand(
                    (pp) =>
                    {
                        // Create, check the id, classify, read back and add locally, in that
                        // order; any exception along the way shows "Update Failed" and the dialog
                        // still closes.
                        try
                        {
                            var import = new ImportDto
                            {
                                ImportType = "system",
                                Project = state.Project.Id,
                                System = new SystemDto
                                {
                                    Title = vm.SysElement.ProductName,
                                    Action = "create",
                                },
                            };
                            // Parent and relation type are sent only when a system was selected;
                            // otherwise the new system has no parent.
                            if (selectedParent is not null)
                            {
                                import.System.ParentId = selectedParent.Id;
                                import.System.ParentRelationType = this._systemType;
                            }
                            var result = state.SyncApi.Import<ImportDto>(import);
                            // A response without an Id counts as failure: it is traced and
                            // reported, and nothing is added to the tree.
                            if (result.System.Id is null)
                            {
                                Trace.TraceError(
                                    Localization.GetString(
                                        "messageFailedToCreateMetaSystem",
                                        "Failed to create Meta System"
                                    )
                                );
                                MessageBox.Show(
                                    Localization.GetString(
                                        "messageUpdateFailed",
                                        "Update Failed"
                                    )
                                );
                            }
                            else
                            {
                                // Classifies the new element with the chosen table ID and class
                                // code; the response is only traced.
                                var classification = state.SyncApi.Import(
                                    QueryFactory.ClassifyElements(
                                        state.Project.Id,
                                        vm.SelectedTable.ID,
                                        vm.SelectedClass.Dto.Code,
                                        [result.System.Id]
                                    )
                                );
                                Trace.TraceInformation("System Classification...");
                                Trace.TraceInformation(classification);

                                // Reads the three values back from the server, so the local model
                                // shows the stored product id, name and class code rather than the
                                // dialog's values.
                                var data = state.SyncApi.Query(
                                    QueryFactory.GetElementsById(
                                        state.Project.Id,
                                        [result.System.Id],
                                        ["ICI_Class_Code", "IDP_Product_ID", "IDN_Product_Name"]
                                    )
                                );
                                // An empty query result becomes ObjectNotFoundException, which the
                                // catch below reports as an update failure.
                                var x =
                                    data.Elements.FirstOrDefault()
                                    ?? throw new ObjectNotFoundException("Element Query failed");
                                // Id comes from the create response and the other three fields
                                // come from the queried element's parameters.
                                var newSys = new SysElementModel(null)
                                {
                                    Id = result.System.Id,
                                    ProductID = x["IDP_Product_ID"].Value,
                                    ProductName = x["IDN_Product_Name"].Value,
                                    IsoCategory = x["ICI_Class_Code"].Value,
                                };
                                // The command allows at most one selected system, so a non-empty
                                // selection means selectedParent is that system.
                                if (SelectedSystems.Any())
                                {
                                    selectedParent.SubElements.Add(newSys);
                                }
                                else
                                {
                                    SystemModels.Add(newSys);
                                }
                            }
                        }
                        catch
                        {
                            MessageBox.Show(
                                Localization.GetString("messageUpdateFailed", "Update Failed")
                            );
                        }
                        // Runs after success and after either failure message, so the dialog
                        // always closes once Save runs.
                        view.Close();
                    },
                    () => vm.SelectedClass is not null,
                    "Create system"
                );
                view.DataContext = vm;
                view.SizeToContent = SizeToContent.WidthAndHeight;
                view.ShowDialog();
            },
            () =>
                this.SelectedSystems.Count() < 2 && state.IsConnected && SelectedSystemType is not null,
            "CreateMetaElement"
        );
        // Edits the single selected system: it writes the product name as an element parameter,
        // reclassifies, and copies the server's values back onto the existing model.
        this.EditSystem = new GenericCommand(
            (p) =>
            {
                var SelectedSystem = this.SelectedSystems.First();
                var view = new MetaSystemView();
                view.Icon = Resource1.DorroTra_16x16.ToImageSource();
                var vm = new MetaSystemViewModel(SelectedSystem, this.state.Classifiers);
                vm.Cancel = new GenericCommand(pp => { view.Close(); }, "Cancel Edit System");
                vm.SaveSystem = new GenericCommand(
                    (pp) =>
                    {
                        // The name change is one parameter on the element whose UniqueId is the
                        // system id; Key and FullCode identify which parameter is written.
                        var name = new ImportDto
                        {
                            Elements =
                            [
                                new SyncElementDto
                                {
                                    UniqueId = SelectedSystem.Id,
                                    Params =
                                    [
                                        new ParamDto
                                        {
                                            Name = "Product Name",
                                            Key = "IDN_Product_Name",
                                            FullCode = "IDN",
                                            Value = vm.SysElement.ProductName,
                                        },
                                    ],
                                },
                            ],
                            ImportType = "elements",
                            Project = state.Project.Id,
                        };
                        try
                        {
                        // The import response is only written to the console; a failure in any
                        // server call skips the rest, and the local model changes only after all
                        // calls succeed.
                        Console.WriteLine(state.SyncApi.Import(name));
                        var classification = state.SyncApi.Import(
                            QueryFactory.ClassifyElements(
                                state.Project.Id,
                                vm.SelectedTable.ID,
                                vm.SelectedClass.Dto.Code,
                                [SelectedSystem.Id]
                            )
                        );
                        Trace.TraceInformation("System Classification...");
                        Trace.TraceInformation(classification);

                        var data = state.SyncApi.Query(
                            QueryFactory.GetElementsById(
                                state.Project.Id,
                                [SelectedSystem.Id],
                                ["ICI_Class_Code", "IDP_Product_ID", "IDN_Product_Name"]
                            )
                        );
                        var x =
                            data.Elements.FirstOrDefault()
                            ?? throw new ObjectNotFoundException("Element Query failed");
                        // Copies the values read back from the server onto the model, so the tree
                        // shows what is stored rather than what was typed.
                        SelectedSystem.ProductID = x["IDP_Product_ID"].Value;
                        SelectedSystem.ProductName = x["IDN_Product_Name"].Value;
                        SelectedSystem.IsoCategory = x["ICI_Class_Code"].Value;
                        }
                        catch
                        {
                            MessageBox.Show(
                                Localization.GetString("messageUpdateFailed", "Update Failed")
                            );
                        }

                        view.Close();
                    },
                    () => vm.SelectedClass is not null,
                    "Update system"
                );
                view.DataContext = vm;
                view.SizeToContent = SizeToContent.WidthAndHeight;
                view.ShowDialog();
            },
            () => this.SelectedSystems.Count() == 1,
            "EditSystem"
        );

        // Adds the elements currently selected in the model to the single selected system, after
        // checking for cycles and for ids already in the tree.
        this.AddElementToSystem = new GenericCommand(
            async (p) =>
            {
                try
                {
                    var SelectedSystem = this.SelectedSystems.First();
                    var subs = SelectedSystem.SubElementIds;
                    // AncestorIds is lazy and yields the system's own id first, so the later check
                    // also refuses adding a system to itself.
                    var ancesters = AncestorIds(SelectedSystem);
                    // A system with a blank Id takes no action.
                    if (!String.IsNullOrWhiteSpace(SelectedSystem.Id))
                    {
                        var ids = await selector.GetSelectedAsync();
                        // An empty model selection ends the command without any request.
                        if (!ids.Any())
                            return;
                        // The add is refused when any picked id lies on the ancestor chain.
                        if (ids.Any(x => ancesters.Contains(x)))
                        {
                            MessageBox.Show(
                                Localization.GetString(
                                    "messageCircularRelationshipNotAllowed",
                                    "Circular relationship is not allowed"
                                )
                            );
                            return;
                        }
                        // Searches the whole tree, top level and nested, for picked ids that
                        // already exist; ToArray fixes the list before the tree is changed below.
                        var dups = findElements(SystemModels, ids).ToArray();
                        if (dups.Any())
                        {
                            // Builds one line per duplicate with its product ID and its parent's
                            // product ID, or "root" for a top-level one.
                            var dupsString = string.Join(
                                "\r\n",
                                dups.Select(x =>
                                    string.Format(
                                        Localization.GetString(
                                            "messageItemParentOf",
                                            "{0} parent of {1}"
                                        ),
                                        x.ProductID,
                                        x.Parent == null ? "root" : x.Parent.ProductID
                                    )
                                )
                            );
                            var result = MessageBox.Show(
                                $"{dupsString}\r\n\r\n{Localization.GetString("messageReassingToNewSystemQuestion", "Reassign them to new system?")}",
                                Localization.GetString(
                                    "labelDuplicateFound",
                                    "Duplicates found:"
                                ),
                                MessageBoxButton.YesNoCancel
                            );
                            // Yes moves the duplicates under this system, No leaves them where
                            // they are, and Cancel throws OperationCanceledException, which the
                            // outer catch swallows.
                            switch (result)
                            {
                                case MessageBoxResult.Yes:
                                    // Each duplicate is re-parented on the server and then removed
                                    // from its old parent's SubElements, or from SystemModels if
                                    // it was top level.
                                    foreach (var dup in dups.ToArray())
                                    {
                                        var imp = QueryFactory.ResetSystemParentQ(
                                            state.Project.Id,
                                            SelectedSystem.Id,
                                            dup.Id,
                                            _systemType
                                        );
                                        await state.SyncApi.ImportAsync<ImportDto>(imp);
                                        if (dup.Parent is not null)
                                        {
                                            dup.Parent.SubElements.Remove(dup);
                                        }
                                        else
                                        {
                                            this.SystemModels.Remove(dup);
                                        }
                                    }
                                    // Only the non-duplicate ids are related here, since
                                    // duplicates were re-parented above; models are then fetched
                                    // for all ids, so with picks {a, b, c} and duplicate b, a, b
                                    // and c are all appended.
                                    var import = QueryFactory.RelateSystemsQ(
                                        state.Project.Id,
                                        SelectedSystem.Id,
                                        [.. ids.Except(dups.Select(x => x.Id))],
                                        this._systemType
                                    );
                                    await state.SyncApi.ImportAsync<ImportDto>(import);
                                    foreach (
                                        var ele in GetSystemData(
                                            state.SyncApi,
                                            ids,
                                            state.Project.Id,
                                            SelectedSystem
                                        )
                                    )
                                    {
                                        SelectedSystem.SubElements.Add(ele);
                                    }
                                    break;
                                // Relates and appends only the non-duplicates; with picks {a, b,
                                // c} and duplicate b, a and c are added and b stays put.
                                case MessageBoxResult.No:
                                    await state.SyncApi.ImportAsync<ImportDto>(
                                        QueryFactory.RelateSystemsQ(
                                            state.Project.Id,
                                            SelectedSystem.Id,
                                            [.. ids.Except(dups.Select(x => x.Id))],
                                            this._systemType
                                        )
                                    );
                                    foreach (
                                        var ele in GetSystemData(
                                            state.SyncApi,
                                            [.. ids.Except(dups.Select(x => x.Id))],
                                            state.Project.Id,
                                            SelectedSystem
                                        )
                                    )
                                    {
                                        SelectedSystem.SubElements.Add(ele);
                                    }
                                    break;
                                case MessageBoxResult.Cancel:
                                    throw new OperationCanceledException();
                            }
                        }
                        else
                        {
                            // With no duplicates the Except removes nothing, so every picked id is
                            // related.
                            var import = QueryFactory.RelateSystemsQ(
                                state.Project.Id,
                                SelectedSystem.Id,
                                [.. ids.Except(dups.Select(x => x.Id))],
                                this._systemType
                            );
                            await state.SyncApi.ImportAsync<ImportDto>(import);
                            foreach (
                                var ele in GetSystemData(
                                    state.SyncApi,
                                    ids,
                                    state.Project.Id,
                                    SelectedSystem
                                )
                            )
                            {
                                SelectedSystem.SubElements.Add(ele);
                            }
                        }
                        // Only the immediate parent is told that ElementCount and AllElements
                        // changed; higher ancestors are not notified here.
                        var parent = SelectedSystem.Parent;
                        if (parent is not null)
                        {
                            parent.OnPropertyChanged("ElementCount");
                            parent.OnPropertyChanged("AllElements");
                        }
                    }
                }
                catch (OperationCanceledException) { }
                catch (Exception ex)
                {
                    // Any other failure is written to the console and shown with its stack trace.
                    Console.WriteLine($"{ex.Message} : {ex.StackTrace}");
                    MessageBox.Show($"{ex.Message} : {ex.StackTrace}");
                }
            },
            () => this.SelectedSystems.Count() == 1,
            "AddElementToSystem"
        );
        // Cuts the selection: pushes it onto the clipboard and detaches it locally from its shared
        // parent or from the top level, with no server call; the relation changes only on paste.
        this.MoveSystem = new GenericCommand(
            (p) =>
            {
                var first = this.SelectedSystems.First();
                foreach (var system in this.SelectedSystems)
                {
                    // Stack order means the last selected system is on top, so a paste handles
                    // them in reverse selection order.
                    this._systemClipBoard.Push(system);
                }
                var systemParent = first.Parent;
                if (systemParent is not null)
                {
                    foreach (var system in SelectedSystems.ToArray())
                    {
                        systemParent.SubElements.Remove(system);
                    }
                }
                else
                {
                    foreach (var system in SelectedSystems.ToArray())
                    {
                        SystemModels.Remove(system);
                    }
                }
            },
            () =>
            {
                if (this.SelectedSystems.FirstOrDefault() is null)
                    return false;
                var first = this.SelectedSystems.First().Parent;
                return this.SelectedSystems.Aggregate(
                    true,
                    (b, model) => b && model.Parent == first
                );
            },
            "MoveSystem"
        );
        // Pastes every clipboard entry under the single selected system, each by its own
        // "new-parent" import, and then adds it to that system's SubElements.
        this.PasteSystem = new GenericCommand(
            (p) =>
            {
                while (this._systemClipBoard.Count > 0)
                {
                    var system = this._systemClipBoard.Pop();
                    // The target is read again on every pass and is the first item of the current
                    // selection.
                    var systemParent = this.SelectedSystems.First();
                    try
                    {
                        var import = new ImportDto
                        {
                            ImportType = "system",
                            Project = state.Project.Id,
                            System = new SystemDto
                            {
                                Id = system.Id,
                                ParentId = systemParent.Id,
                                ParentRelationType = this._systemType,
                                Action = "new-parent",
                            },
                        };
                        state.SyncApi.Import<ImportDto>(import);
                        systemParent.SubElements.Add(system);
                    }
                    catch (Exception ex)
                    {
                        // A failed entry goes back onto the stack and the exception propagates,
                        // which ends the loop with that entry and any not yet popped still on the
                        // clipboard.
                        this._systemClipBoard.Push(system);
                        throw ex;
                    }
                }
            },
            () => this.SelectedSystems.Count() == 1,
            "PasteSystem"
        );
    }

    private IEnumerable<SysElementModel> _selectedSystems = null;

    public IEnumerable<SysElementModel> SelectedSystems
    {
        // Null means nothing is selected; the getter returns an empty array instead, so Count and
        // FirstOrDefault work without a null check.
        get => _selectedSystems ?? Array.Empty<SysElementModel>();
        set
        {
            // Assigning the same instance, or null over null, returns early without raising
            // PropertyChanged.
            if (Object.Equals(value, _selectedSystems))
                return;
            _selectedSystems = value;
            OnPropertyChanged(nameof(SelectedSystems));
        }
    }

    private void RecusiveRemoveElementRelations(
        SysElementModel parent,
        SysElementModel[] systems
    )
    {
        foreach (var system in systems)
        {
            RecusiveRemoveElementRelations(system, system.SubElements.ToArray());
        }
    }

    public ICommand LoadSystems { get; set; }

    private IEnumerable<SysElementModel> _selectedSystemElements = null;

    /// <summary>
    /// Unlike SelectedSystems, this returns the stored value unchanged and is null until a
    /// selection is first handled.
    /// </summary>
    public IEnumerable<SysElementModel> SelectedSystemElements
    {
        get { return _selectedSystemElements; }
        set
        {
            if (Object.Equals(value, _selectedSystemElements))
                return;
            _selectedSystemElements = value;
            OnPropertyChanged(nameof(SelectedSystemElements));
        }
    }

    /// <summary>
    /// Shared sync state that supplies the project, the API client, the connection status and the
    /// selection flags.
    /// </summary>
    public SyncState state { get; private set; }

    /// <summary>
    /// Builds one level of the tree and recurses for the children. With no parent, every entry of
    /// systems becomes a top-level model, and deeper levels come only from each entry's Elements.
    /// Every model gets parentModel as its parent. For example, [A with Elements [B]] gives A at
    /// the top with B as its child.
    /// </summary>
    static public ObservableCollection<SysElementModel> BuildSystemModels(
        SystemDto[] systems,
        SystemDto parent = null,
        SysElementModel parentModel = null
    )
    {
        List<SysElementModel> the = new List<SysElementModel>();
        foreach (var system in parent is null ? systems : parent.Elements)
        {
            var model = new SysElementModel(parentModel)
            {
                ProductID = system.Code,
                Id = system.Id,
                ProductName = system.Title,
            };
            model.SubElements = BuildSystemModels(systems, system, model);
            the.Add(model);
        }
        // Each level is sorted with MixedNumbersAndStringsComparer before it is wrapped in an
        // observable collection.
        the.Sort(new MixedNumbersAndStringsComparer());
        return new ObservableCollection<SysElementModel>(the);
    }

    /// <summary>
    /// Runs one query for the ids and maps each returned element to a new model under parent; the
    /// Select is deferred, so each enumeration builds fresh model objects, ordered as the query
    /// returned them.
    /// </summary>
    public IEnumerable<SysElementModel> GetSystemData(
        ICqrsInterface api,
        string[] ids,
        string project,
        SysElementModel parent
    )
    {
        var data = api.Query(
            QueryFactory.GetElementsById(
                project,
                ids,
                ["IDP_Product_ID", "IDN_Product_Name"]
            )
        );
        return data.Elements.Select(x => new SysElementModel(parent)
        {
            ProductID = x["IDP_Product_ID"].Value,
            ProductName = x["IDN_Product_Name"].Value,
            Id = x.UniqueId,
        });
    }

    /// <summary>
    /// Id of the selected system type, used as the relation type in every relate, unrelate and
    /// re-parent import; with no type selected, reading it throws NullReferenceException.
    /// </summary>
    string _systemType
    {
        get { return this.SelectedSystemType.Id; }
    }

    public GenericCommand CreateSystemType { get; set; }

    public GenericCommand EditSystemType { get; set; }

    private ObservableCollection<SysElementModel> _systemModels;
    /// <summary>
    /// Last-in, first-out clipboard filled by MoveSystem and drained by PasteSystem.
    /// </summary>
    private Stack<SysElementModel> _systemClipBoard = new Stack<SysElementModel>();

    /// <summary>
    /// Top-level systems of the current type; the SelectedSystemType setter replaces this whole
    /// collection.
    /// </summary>
    public ObservableCollection<SysElementModel> SystemModels
    {
        get { return _systemModels; }
        set
        {
            if (Object.Equals(value, _systemModels))
                return;
            _systemModels = value;
            OnPropertyChanged(nameof(SystemModels));
        }
    }

    public ICommand CreateSubsystem { get; set; }
    public GenericCommand MoveSystem { get; set; }
    public ICommand CopySystem { get; set; }

    public GenericCommand PasteSystem { get; set; }

    public GenericCommand EditSystem { get; set; }
    public GenericCommand AddElementToSystem { get; set; }
    public ICommand UpdateSystemSelected { get; set; }

    private SystemElementModel _selectedElement;
    private ISimpleSelector _selector;
    private IElementZoomer _zoom;

    /// <summary>
    /// A non-null element is also selected in the model through _selector; setting null only clears
    /// this property.
    /// </summary>
    public SystemElementModel SelectedElement
    {
        get { return _selectedElement; }
        set
        {
            if (Object.Equals(value, _selectedElement))
                return;
            _selectedElement = value;
            OnPropertyChanged(nameof(SelectedElement));
            if (value is not null)
            {
                _selector.Select([value.Id]);
            }
        }
    }
    public GenericCommand RemoveFromSystem { get; set; }
    public GenericCommand CreateMetaElement { get; set; }

    /// <summary>
    /// Lazy pre-order depth-first search that yields every model whose Id is in targets. A match's
    /// children are still searched, so the tree A(B(C)) with targets {A, C} yields A, then C. Empty
    /// targets yield nothing.
    /// </summary>
    private IEnumerable<SysElementModel> findElements(
        ObservableCollection<SysElementModel> Systems,
        IEnumerable<string> targets
    )
    {
        if (!targets.Any())
            yield break;
        foreach (var system in Systems)
        {
            if (targets.Contains(system.Id))
            {
                yield return system;
            }
            if (system.SubElements.Any())
            {
                foreach (var sub in findElements(system.SubElements, targets))
                {
                    yield return sub;
                }
            }
        }
    }

    /// <summary>
    /// Lazily yields the child's own Id, then each Parent's Id up to the root.
    /// </summary>
    private IEnumerable<string> AncestorIds(SysElementModel child)
    {
        var p = child;
        while (p is not null)
        {
            yield return p.Id;
            p = p.Parent;
        }
    }

    private SystemTypeDto _selectedSystemType;

    /// <summary>
    /// On a non-null value, queries the systems of that type synchronously and replaces
    /// SystemModels; setting null keeps the current tree.
    /// </summary>
    public SystemTypeDto SelectedSystemType
    {
        get { return _selectedSystemType; }
        set
        {
            if (Object.Equals(value, _selectedSystemType))
                return;
            _selectedSystemType = value;
            OnPropertyChanged(nameof(SelectedSystemType));
            if (value is not null)
            {
                var result = state.SyncApi.Query(
                    QueryFactory.GetSystems(state.Project.Id, value.Id)
                );
                this.SystemModels = new ObservableCollection<SysElementModel>(
                    BuildSystemModels(result.Systems)
                );
            }
        }
    }
}
