/*
 * Links a DataGridView of element rows, each carrying an ElementInfoCS in its "AGAElementHid"
 * cell, to the Revit model. The reading methods turn selected or all grid rows back into
 * ElementInfoCS objects or Revit elements, and those results drive selection in the active UI
 * document. RefreshAllData can first recollect elements by category from every document in
 * _allDocuments. It then builds a DataTable through ElementsToDataTable and hands it to
 * bidBrowser. The zone methods create a zone, move the selected spaces into it, delete zones left
 * empty and write the new zone name into the bound DataTable, all sharing the cached Zones list.
 * The chosen parameters are stored as XML and later used to set the grid's column headers.
 */
using System.Data;
using System.Linq;

namespace Tallenex.Revit.LE.Extentions.Common.Controls {
    public partial class ElementBrowserModify2 : System.Windows.Forms.UserControl {
        /// <summary>
        /// Gathers rows that own at least one selected cell, so three selected cells in one row
        /// count as one row because of Distinct. The HashSet then drops repeated objects by
        /// ElementInfoCS equality. Rows whose hidden cell holds DBNull are skipped. If the grid has
        /// no "AGAElementHid" column, the result is an empty set.
        /// </summary>
        public System.Collections.Generic.HashSet<ElementInfoCS> GetSelectedElementInfoCSs() {
            System.Collections.Generic.IEnumerable<System.Windows.Forms.DataGridViewRow> selectedRows = this.bidBrowser.dataGridView.SelectedCells.Cast<System.Windows.Forms.DataGridViewCell>().Select(c => c.OwningRow).Distinct(); // in the case of multiple selections in a single row
            System.Collections.Generic.HashSet<ElementInfoCS> result = new System.Collections.Generic.HashSet<ElementInfoCS>(); // the list of selected Elements               
            foreach( System.Windows.Forms.DataGridViewRow row in selectedRows ) { // sometimes we have the element id column, and sometimes not (i.e. when we include the spaces into the rooms)                   
                // The column check comes first so that row.Cells is indexed by name only when that
                // column exists.
                if( this.bidBrowser.dataGridView.Columns.Contains("AGAElementHid") && !( row.Cells["AGAElementHid"].Value is System.DBNull ) ) {
                    // The direct cast expects every non-DBNull value in this column to be an
                    // ElementInfoCS.
                    ElementInfoCS elementInfo = (ElementInfoCS)row.Cells["AGAElementHid"].Value;                   
                    result.Add(elementInfo);
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same row collection as GetSelectedElementInfoCSs but returns the Revit Element
        /// behind each row in a List, so repeated elements are not filtered out. Rows whose
        /// ElementInfoCS has no Element are left out.
        /// </summary>
        public System.Collections.Generic.List<Autodesk.Revit.DB.Element> GetSelectedElements() {
            System.Collections.Generic.IEnumerable<System.Windows.Forms.DataGridViewRow> selectedRows = this.bidBrowser.dataGridView.SelectedCells.Cast<System.Windows.Forms.DataGridViewCell>().Select(c => c.OwningRow).Distinct(); // in the case of multiple selections in a single row
            System.Collections.Generic.List<Autodesk.Revit.DB.Element> result = new System.Collections.Generic.List<Autodesk.Revit.DB.Element>(); // the list of selected Elements
            foreach( System.Windows.Forms.DataGridViewRow row in selectedRows ) { // sometimes we have the element id column, and sometimes not (i.e. when we include the spaces into the rooms)
                if( this.bidBrowser.dataGridView.Columns.Contains("AGAElementHid") && !( row.Cells["AGAElementHid"].Value is System.DBNull ) ) {
                    ElementInfoCS elementInfo = (ElementInfoCS)row.Cells["AGAElementHid"].Value;
                    // We check ID not null
                    if( elementInfo.Element != null ) {
                        result.Add(elementInfo.Element);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Walks every row of the grid, not only the selected ones. An exception on one row, such
        /// as a failed cast of an unexpected cell value, is swallowed so the loop goes on with the
        /// next row. The result is empty when the id column is missing.
        /// </summary>
        public System.Collections.Generic.List<Autodesk.Revit.DB.Element> GetGridViewElements() {
            System.Collections.Generic.List<Autodesk.Revit.DB.Element> result = new System.Collections.Generic.List<Autodesk.Revit.DB.Element>();
            foreach( System.Windows.Forms.DataGridViewRow row in this.bidBrowser.dataGridView.Rows ) {
                try {
                    if( this.bidBrowser.dataGridView.Columns.Contains("AGAElementHid") && !( row.Cells["AGAElementHid"].Value is System.DBNull ) ) {
                        ElementInfoCS elementInfo = (ElementInfoCS)row.Cells["AGAElementHid"].Value;
                        if( elementInfo.Element != null ) {
                            result.Add(elementInfo.Element);
                        }
                    }
                }
                catch {
                }
            }
            return result;
        }

        /// <summary>
        /// Puts every element listed in the grid into the selection of the active UI document. An
        /// empty list skips the call. Any exception is only written to the debug output, so callers
        /// never see a failure.
        /// </summary>
        public virtual void SelectGridViewElementsInRevit() {
            try {
                System.Collections.Generic.List<Autodesk.Revit.DB.Element> elementIds = this.GetGridViewElements();
                if( ( elementIds != null ) && ( elementIds.Count > 0 ) ) {
                    Extentions.Utilities.SelectionUtils.SelectElements(this.commandData.Application.ActiveUIDocument, elementIds, true);
                }
            }
            catch( System.Exception ex ) {
                Extentions.Utilities.DebugUtilities.WriteLine(" aaaa  " , ex);
            }
        }

        /// <summary>
        /// Does not consult the grid at all. The selection covers every loaded ElementInfoCS in
        /// _allElements, whether or not a row currently shows it. An empty or null list skips the
        /// call, and exceptions are only logged.
        /// </summary>
        public virtual void SelectAllElementsInRevit() {
            try {
                System.Collections.Generic.List<ElementInfoCS> elementInfo = this.GetAllElements();
                if( ( elementInfo != null ) && ( elementInfo.Count > 0 ) ) {
                    Extentions.Utilities.SelectionUtils.SelectElements(this.commandData.Application.ActiveUIDocument, elementInfo);
                }
            }
            catch( System.Exception ex ) {
                Extentions.Utilities.DebugUtilities.WriteLine(" aaaa  " , ex);
            }
        }

        /// <summary>
        /// Works like GetSelectedElementInfoCSs but reads every grid row instead of the selected
        /// ones.
        /// </summary>
        public System.Collections.Generic.HashSet<ElementInfoCS> GetCurrentGridViewRows() {
            System.Collections.Generic.HashSet<ElementInfoCS> dicCurrentRow = new System.Collections.Generic.HashSet<ElementInfoCS>();
            foreach( System.Windows.Forms.DataGridViewRow row in this.bidBrowser.dataGridView.Rows ) {
                if( this.bidBrowser.dataGridView.Columns.Contains("AGAElementHid") && !( row.Cells["AGAElementHid"].Value is System.DBNull ) ) {
                    ElementInfoCS elementInfo = (ElementInfoCS)row.Cells["AGAElementHid"].Value;
                    dicCurrentRow.Add(elementInfo);
                }
            }
            return dicCurrentRow;
        }

        protected void AddSpecialColumns() {
            // Ensures the hidden id columns are present exactly once, appended after the
            // user's choices.
            if( !this.selectedParameters.Contains("AGAElementHid") ) {
                this.selectedParameters.Add("AGAElementHid");
            }
            if( !this.selectedParameters.Contains("AGAElementHIDParameters") ) {
                this.selectedParameters.Add("AGAElementHIDParameters");
            }
            if( !this.selectedParameters.Contains(ElementsToDataTable.ElementColumn) ) {
                this.selectedParameters.Add(ElementsToDataTable.ElementColumn);
            }
        }

        /// <summary>
        /// An empty or null _specifiedParametersFileName falls back to "SelectedParameters.xml".
        /// LoadSelectedParameters uses the same rule, so a save and a later load reach the same
        /// file.
        /// </summary>
        public void SaveSelectedParameters(System.Collections.Generic.List<Extentions.Common.Controls.ParameterInfo> selectedParameters) {
            if( string.IsNullOrEmpty(this._specifiedParametersFileName) ) {
                Extentions.Utilities.ApplicationData.SerializeXml(selectedParameters, "SelectedParameters.xml");
            }
            else
                Extentions.Utilities.ApplicationData.SerializeXml(selectedParameters, this._specifiedParametersFileName);
        }

        /// <summary>
        /// The result of DeserializeXml is cast straight to List&lt;ParameterInfo&gt;.
        /// SetGridMultiLanguage checks the returned list for null before it uses it.
        /// </summary>
        public System.Collections.Generic.List<Extentions.Common.Controls.ParameterInfo> LoadSelectedParameters() {
            if( string.IsNullOrEmpty(this._specifiedParametersFileName) ) {
                return (System.Collections.Generic.List<ParameterInfo>)Extentions.Utilities.ApplicationData.DeserializeXml(typeof(System.Collections.Generic.List<ParameterInfo>) , "SelectedParameters.xml");
            }
            return (System.Collections.Generic.List<Extentions.Common.Controls.ParameterInfo>)Extentions.Utilities.ApplicationData.DeserializeXml(typeof(System.Collections.Generic.List<ParameterInfo>) , this._specifiedParametersFileName);
        }

        /// <summary>
        /// Static form for callers without a control instance; it writes to the given file name
        /// with no fallback name.
        /// </summary>
        public static void SaveSelectedParameters(System.Collections.Generic.List<ParameterInfo> selectedParameters , string fileName) {
            Extentions.Utilities.ApplicationData.SerializeXml(selectedParameters , fileName);
        }

        /// <summary>
        /// Sets header text first for the saved parameter list and then for the grouping
        /// parameters. A parameter with an mlCode gets the localized string for that code. One
        /// without an mlCode gets its trimmed name with a leading prefix cut off. The saved list is
        /// loaded only while _selectedParametersInfoList is null and is kept afterwards. Parameters
        /// without a matching column are skipped.
        /// </summary>
        public void SetGridMultiLanguage() {
            System.Windows.Forms.DataGridView dataGrid = this.bidBrowser.dataGridView;
            if( this._selectedParametersInfoList == null ) {
                this._selectedParametersInfoList = this.LoadSelectedParameters();
            }
            if( this._selectedParametersInfoList != null ) {
                foreach( ParameterInfo parInfo in this._selectedParametersInfoList ) {
                    if( !string.IsNullOrEmpty(parInfo.mlCode) ) {
                        if( dataGrid.Columns.Contains(parInfo.Name) ) {
                            dataGrid.Columns[parInfo.Name].HeaderText = Tallenex.Mui.Localization.GetString(parInfo.mlCode);
                        }
                    }
                    else {
                        try {
                            if( dataGrid.Columns.Contains(parInfo.Name) ) {
                                // "CCSSpace" is tested before "CCS" because every name that starts
                                // with "CCSSpace" also starts with "CCS". For example,
                                // "CCSSpaceArea" (12 characters) gives Substring(8, 4) = "Area";
                                // testing "CCS" first would give "SpaceArea". Names with neither
                                // prefix keep their existing header.
                                if( parInfo.Name.Trim().StartsWith("CCSSpace") ) {
                                    dataGrid.Columns[parInfo.Name].HeaderText = parInfo.Name.Trim().Substring(8 , parInfo.Name.Trim().Length - 8);
                                }
                                else if( parInfo.Name.Trim().StartsWith("CCS") ) {
                                    dataGrid.Columns[parInfo.Name].HeaderText = parInfo.Name.Trim().Substring(3 , parInfo.Name.Trim().Length - 3);
                                }
                            }
                        }
                        catch {
                        }
                    }
                }
            }
            // Grouping parameters follow the same rules, and entries with a null value are
            // skipped. Because this loop runs after the saved list, a column named in both ends up
            // with the grouping parameter's header.
            if( this.groupingParameters != null ) {
                foreach( System.Collections.Generic.KeyValuePair<string, ParameterInfo> item in this.groupingParameters ) {
                    if( item.Value != null ) {
                        if( !string.IsNullOrEmpty(item.Value.mlCode) ) {
                            if( dataGrid.Columns.Contains(item.Value.Name) ) {
                                dataGrid.Columns[item.Value.Name].HeaderText = Tallenex.Mui.Localization.GetString(item.Value.mlCode);
                            }
                        }
                        else {
                            try {
                                if( dataGrid.Columns.Contains(item.Value.Name) ) {
                                    if( item.Value.Name.Trim().StartsWith("CCSSpace") ) {
                                        dataGrid.Columns[item.Value.Name].HeaderText = item.Value.Name.Trim().Substring(8 , item.Value.Name.Trim().Length - 8);
                                    }
                                    else if( item.Value.Name.Trim().StartsWith("CCS") ) {
                                        dataGrid.Columns[item.Value.Name].HeaderText = item.Value.Name.Trim().Substring(3 , item.Value.Name.Trim().Length - 3);
                                    }
                                }
                            }
                            catch {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the table last assigned by RefreshAllData, which is null when the last
        /// BuildTable call returned null.
        /// </summary>
        public System.Data.DataTable GetDataTable() {
            return this._dataTable;
        }

        /// <summary>
        /// Linear search that matches on FullId and returns the first matching row, or null when
        /// none matches. It reads the "AGAElementHid" cell by name, so the column must exist. Cells
        /// that do not hold an ElementInfoCS give null through the as cast and are passed over.
        /// </summary>
        public System.Windows.Forms.DataGridViewRow GetRow(ElementInfoCS elementInfo) {
            foreach( System.Windows.Forms.DataGridViewRow row in this.bidBrowser.dataGridView.Rows ) {
                ElementInfoCS foundElement = row.Cells["AGAElementHid"].Value as ElementInfoCS;
                if( ( foundElement != null ) && //Check that found element is not null
                    ( foundElement.FullId == elementInfo.FullId ) ) {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as the ElementInfoCS overload, but it compares the Revit UniqueId of the
        /// given element with the element behind each row.
        /// </summary>
        public System.Windows.Forms.DataGridViewRow GetRow(Autodesk.Revit.DB.Element element) {
            foreach( System.Windows.Forms.DataGridViewRow row in this.bidBrowser.dataGridView.Rows ) {
                ElementInfoCS foundElement = row.Cells["AGAElementHid"].Value as ElementInfoCS;
                if( ( foundElement != null ) && //Check that found element is not null
                    ( element.UniqueId == foundElement.Element.UniqueId ) ) {
                    return row;
                }
            }
            return null;
        }
        /// <summary>
        /// Replaces selectedElements with a new set built from every grid row, so earlier contents
        /// are dropped. The as cast gives null for cells that hold no ElementInfoCS. An exception
        /// on a row is logged and the loop continues.
        /// </summary>
        public void SetSelectedElements() {
            this.selectedElements = new System.Collections.Generic.HashSet<ElementInfoCS>();
            foreach( System.Windows.Forms.DataGridViewRow row in this.bidBrowser.dataGridView.Rows ) {
                try {
                    ElementInfoCS elementInfoCS = row.Cells["AGAElementHid"].Value as ElementInfoCS;
                    this.selectedElements.Add(elementInfoCS);
                }
                catch( System.Exception ex ) {
                    Extentions.Utilities.DebugUtilities.WriteLine(" aaaaa " , ex);
                }
            } // end of grid rows loop
        }

        public System.Collections.Generic.Dictionary<string, ParameterInfo> GetAllParameters() {
            return this.allParameters;
        }

        public System.Collections.Generic.List<ElementInfoCS> GetAllElements() {
            return this._allElements;
        }

        /// <summary>
        /// Keys the result by category integer id, so the first element of each category supplies
        /// the Category object. Elements whose Element or Category is null throw inside the inner
        /// try and are skipped. When _allElements is null, the foreach throws, the outer catch
        /// takes it and the method returns null.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, Autodesk.Revit.DB.Category> GetAllElementsCategories() {
            try {
                System.Collections.Generic.Dictionary<int, Autodesk.Revit.DB.Category> result = new System.Collections.Generic.Dictionary<int, Autodesk.Revit.DB.Category>();
                System.Collections.Generic.List<ElementInfoCS> elementInfoList = this.GetAllElements();
                foreach( ElementInfoCS item in elementInfoList ) {
                    try {
                        if( !result.ContainsKey(item.Element.Category.Id.IntegerValue) ) {
                            result.Add(item.Element.Category.Id.IntegerValue , item.Element.Category);
                        }
                    }
                    catch {
                    }
                }
                return result;
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Has the shape of an event handler, with the sender carrying the row count as a boxed
        /// int; for example, 42 shows "42". A sender that is not a boxed int fails the unboxing,
        /// and the label keeps its previous text.
        /// </summary>
        public void SetRowsCountCallBack(System.Object rowCount , System.EventArgs e) {
            try {
                this.labelNumberOfRowsValue.Text = ( (int)rowCount ).ToString();
            }
            catch {
            }
        }

        /// <summary>
        ///  Refresh date inside browser with element loaded in Revit memory when specific Event was triggered.
        /// </summary>
        /// <param name="extractNewElements">Force updating all elements from all documents.</param>
        /// <returns>Return true on data refresh or false if error occured while refreshing data.</returns>
        public virtual bool RefreshAllData(bool extractNewElements = false) {
            // Recollecting before the rebuild lets the table reflect elements added to or removed
            // from the model since the last load.
            if( extractNewElements == true ) {
                this.ExtractNewElementsForUpdate();
            }
            // The parameter dictionaries are recreated on every refresh and filled by BuildTable
            // through its ref arguments.
            this.allParameters = new System.Collections.Generic.Dictionary<string , ParameterInfo>();  //A dictionary containing all parameters extracted from the ElementInfoCSs.
            this.hiddenColumns = new System.Collections.Generic.HashSet<string>();                //hidden columns for space and data
            // Copies allParameters right after it was created empty, so commonParameters also
            // starts empty.
            this.commonParameters = new System.Collections.Generic.Dictionary<string , ParameterInfo>(this.allParameters);
            this.groupingParameters = new System.Collections.Generic.Dictionary<string , ParameterInfo>();
            ElementsToDataTable builder = new ElementsToDataTable(false);
            // CategoryNames is added to here but not reset in this method, and its count decides
            // the caption.
            for( int i = 0 ; i < this._allElements.Count ; i++ ) {
                this.CategoryNames.Add(this._allElements[i].Category);
            }
            // With exactly one entry, the caption gets a suffix such as " - Walls". With several
            // entries, the suffix is empty and _isMultipleCategories is set. With none, both
            // fields keep their previous values.
            if( this.CategoryNames.Count == 1 ) {
                this.CategoryName = " - " + this.CategoryNames.ElementAt(0);
                this._isMultipleCategories = false;
            }
            else if( this.CategoryNames.Count > 1 ) {
                this.CategoryName = "";
                this._isMultipleCategories = true;
            }
            // If BuildTable returns null, the method returns false before the browser is touched,
            // so the grid keeps showing its previous data.
            this._dataTable = builder.BuildTable(this._allElements , this.hiddenColumns , ref this.allParameters , ref this.commonParameters , this._allDocuments , false , true , ref groupingParameters);
            if( this._dataTable == null ) {
                return false;
            }
            // The step that adds unique ids and removes duplicated rows runs only when the browser
            // has a tree view controller.
            if( this.bidBrowser != null && ( this.bidBrowser.treeViewController != null ) ) {
                AddUniqueIDandRemoveDublicatedRows(ref _dataTable);
            }
            this.bidBrowser.Init(this.commandData , this._dataTable , this.selectedParameters , this.controler , this._allElements , this._allDocuments);
            this.bidBrowser.AfterConfigure += this.bidBrowser.FillMoreElementInfoIfNeeded; // change height of row when we have to dispaly mutliple values. 
            // The element manager is created and its selection function generated only on the
            // first refresh; later refreshes reuse the same instance.
            if( this._bem == null ) {
                this._bem = new Extentions.Common.BidBrowserElementManagerModify2(this.bidBrowser , "AGAElementHid" , this.commandData , this.pnDynamicSection);
                this._bem.GenerateElementSelectionFunction();
            }
            return true;
        }

        /// <summary>
        /// Gathers the distinct categories, keyed by name, of the elements now loaded. It then
        /// clears _allElements and refills it with every non-type element of those categories from
        /// each document in _allDocuments. Elements from a document whose PathName differs from the
        /// active document's are marked ReadOnly. selectedCategories is cleared at the end, so
        /// categories do not carry over to the next run. When no category is found, _allElements is
        /// left untouched. Any exception ends the method silently, even after the Clear.
        /// </summary>
        private void ExtractNewElementsForUpdate() {
            try {
                if( this.selectedCategories == null ) {
                    this.selectedCategories = new System.Collections.Generic.Dictionary<string , Autodesk.Revit.DB.Category>();
                }
                foreach( Extentions.Common.ElementInfoCS elemInfo in this._allElements ) {
                    try {
                        // Elements lacking an Element, a Category or a category Id cannot give a
                        // category and are skipped. A name already present keeps its first
                        // Category.
                        if( elemInfo != null && elemInfo.Element != null && elemInfo.Element.Category != null && elemInfo.Element.Category.Id != null && !selectedCategories.ContainsKey(elemInfo.Element.Category.Name) ) {
                            selectedCategories.Add(elemInfo.Element.Category.Name , elemInfo.Element.Category);
                        }
                    }
                    catch {
                    }
                }
                if( selectedCategories != null && selectedCategories.Count > 0 ) {
                    this._allElements.Clear();
                    foreach( System.Collections.Generic.KeyValuePair<string , Autodesk.Revit.DB.Category> cat in this.selectedCategories ) {
                        if( cat.Value != null && cat.Value.Id != null ) {
                            foreach( Autodesk.Revit.DB.Document doc in this._allDocuments ) {
                                Autodesk.Revit.DB.FilteredElementCollector collector = new Autodesk.Revit.DB.FilteredElementCollector(doc);
                                foreach( Autodesk.Revit.DB.Element e in collector.OfCategoryId(cat.Value.Id).WhereElementIsNotElementType() ) {
                                    Extentions.Common.ElementInfoCS elementInfo = new Extentions.Common.ElementInfoCS(e , true);
                                    // Marks as ReadOnly every element that comes from a document
                                    // other than the active one, compared by PathName.
                                    if( commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName ) {
                                        elementInfo.ReadOnly = true;
                                    }
                                    this._allElements.Add(elementInfo); // add new elements to element list
                                }
                            }
                        }
                    }
                    this.selectedCategories.Clear();
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Moves every selected space into the given zone in steps. First each space is taken out
        /// of its current zone and the old zone is recorded. Then all spaces are added to the
        /// target zone, with a rollback on InvalidOperationException. After that, non-default zones
        /// left empty are deleted, and finally the new zone name is written into the bound
        /// DataTable rows. It returns false only after a rollback. Other exception types from
        /// AddSpaces reach the caller.
        /// </summary>
        private bool ChangeSpaceZone(Autodesk.Revit.DB.Mechanical.Zone zone) {
            // ToList fixes the row set, because the rows are enumerated twice: once for the Revit
            // changes and once for the DataTable update.
            System.Collections.Generic.IEnumerable<System.Windows.Forms.DataGridViewRow> selectedRows = this.bidBrowser.dataGridView.SelectedCells.Cast<System.Windows.Forms.DataGridViewCell>().Select(c => c.OwningRow).Distinct().ToList(); // in the case of multiple selections in a single row
            System.Collections.Generic.List<Autodesk.Revit.DB.Mechanical.Zone> zones = new System.Collections.Generic.List<Autodesk.Revit.DB.Mechanical.Zone>();
            Autodesk.Revit.DB.Mechanical.SpaceSet spaces = new Autodesk.Revit.DB.Mechanical.SpaceSet();
            // Each space taken out of a zone, with the zone it was in before.
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Autodesk.Revit.DB.Mechanical.Space, Autodesk.Revit.DB.Mechanical.Zone>> removedSpaces = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Autodesk.Revit.DB.Mechanical.Space, Autodesk.Revit.DB.Mechanical.Zone>>();
            foreach( System.Windows.Forms.DataGridViewRow row in selectedRows ) { // sometimes we have the element id column, and sometimes not (i.e. when we include the spaces into the rooms)                   
                Autodesk.Revit.DB.Mechanical.Space space = null;
                if( this.bidBrowser.dataGridView.Columns.Contains("AGAElementHid") && !( row.Cells["AGAElementHid"].Value is System.DBNull ) ) {
                    ElementInfoCS elementInfo = (ElementInfoCS)row.Cells["AGAElementHid"].Value;
                    // We check ID not null
                    if( elementInfo.Element != null ) {
                        space = elementInfo.Element as Autodesk.Revit.DB.Mechanical.Space;
                        Autodesk.Revit.DB.ElementId elementID = elementInfo.Element.Id;
                    }
                }
                // Rows whose element is not a Space are ignored, so a mixed selection moves only
                // its spaces.
                if( space != null ) {
                    spaces.Insert(space);                    
                    // remove space from other Zone                                      
                    Autodesk.Revit.DB.Mechanical.SpaceSet singleSpace = new Autodesk.Revit.DB.Mechanical.SpaceSet();
                    singleSpace.Insert(space);
                    try {
                        // Each source zone is recorded once, compared through ElementComparer, so
                        // that it can be checked for emptiness later. For example, three spaces
                        // from zone A and one from zone B give zones = [A, B].
                        if( !zones.Contains(space.Zone , ElementComparer<Autodesk.Revit.DB.Mechanical.Zone>.Instance) ) {
                            zones.Add(space.Zone);
                        }
                        Autodesk.Revit.DB.Mechanical.Zone oldZone = space.Zone;
                        // The pair goes into removedSpaces only after RemoveSpaces succeeds, so a
                        // rollback re-adds only spaces that really left a zone. A failure here is
                        // swallowed, and the space still stays in the set added to the target
                        // zone.
                        space.Zone.RemoveSpaces(singleSpace);                                                
                        removedSpaces.Add(new System.Collections.Generic.KeyValuePair<Autodesk.Revit.DB.Mechanical.Space, Autodesk.Revit.DB.Mechanical.Zone>(space, oldZone));
                    }
                    catch {
                    }
                } 
            }
            try {
                // If adding fails, the spaces go back to their old zones and the method returns
                // before any emptied zone is deleted or the grid is touched.
                zone.AddSpaces(spaces);
            } catch( Autodesk.Revit.Exceptions.InvalidOperationException ex) {
                Utilities.DebugUtilities.WriteLine(ex);
                // Each restore has its own try, so one failing restore does not stop the others
                // from returning to their old zones.
                foreach( var removed in removedSpaces ) {
                    try {
                        Autodesk.Revit.DB.Mechanical.SpaceSet restoreSet = new Autodesk.Revit.DB.Mechanical.SpaceSet();
                        restoreSet.Insert(removed.Key);
                        removed.Value.AddSpaces(restoreSet);
                    }
                    catch {
                    }
                }
                return false;
            }
            // Remove Zones without space.            
            foreach( Autodesk.Revit.DB.Mechanical.Zone z in from zz in zones
                                                            select zz ) {
                // Only zones this move left with no spaces are deleted, and never the default
                // zone. The cached entry is found by id among the non-default zones before the
                // element itself is deleted; a zone not in the cache gives null, which Remove ignores.
                if( z != null && z.Spaces.Size == 0 && z.IsDefaultZone == false ) {
                    Autodesk.Revit.DB.Mechanical.Zone zoneToRemove = Zones.Where(zoneN => zoneN.IsDefaultZone == false && zoneN.Id.IntegerValue == z.Id.IntegerValue).FirstOrDefault();
                    Zones.Remove(zoneToRemove);
                    ElementInfoCS.DeleteElement(this.commandData.Application.ActiveUIDocument.Document , z);
                }
            }
            // change data in DataGridView
            System.Data.DataTable dataTable = this.bidBrowser.dataGridView.DataSource as System.Data.DataTable;            
            // Only columns named "Zone Name" or "Zone" are updated. Without either column, the
            // method still accepts the changes and rebinds the grid.
            if( dataTable.Columns.Contains("Zone Name") || dataTable.Columns.Contains("Zone")  ) 
            {
                System.Collections.Generic.List<System.Data.DataRow> dataRowList = new System.Collections.Generic.List<System.Data.DataRow>();
                foreach( System.Windows.Forms.DataGridViewRow row in selectedRows ) {
                    System.Data.DataRow dataRow = null; 
                    // Both branches give the DataRow of the bound table, so SetField writes to the
                    // rows that AcceptChanges later commits.
                    if( row.DataBoundItem is System.Data.DataRow) {
                        dataRow = row.DataBoundItem as System.Data.DataRow;
                    }
                    else {
                        dataRow = (row.DataBoundItem as System.Data.DataRowView).Row; // We have filter so we are using master DataTable here
                    }
                    dataRowList.Add(dataRow);
                }
                bool changeZoneName = false;
                bool changeZone = false;
                // The columns are unlocked before writing, because SetField on a ReadOnly column
                // throws. The flags record which columns were unlocked so they can be handled
                // afterwards.
                if( dataTable.Columns.Contains("Zone Name") ) {
                    dataTable.Columns["Zone Name"].ReadOnly = false;
                    changeZoneName = true;
                }
                if( dataTable.Columns.Contains("Zone") ) {
                    dataTable.Columns["Zone"].ReadOnly = false;
                    changeZone = true;
                }
                // One try covers all rows, so a failure on one row stops the writes for the rows
                // after it, and the failure is swallowed.
                try {
                    foreach( System.Data.DataRow row in dataRowList ) {                                                        
                        if( dataTable.Columns.Contains("Zone Name") ) {
                            row.SetField<string>("Zone Name" , zone.Name);
                        }
                        if( dataTable.Columns.Contains("Zone") ) {
                            row.SetField<string>("Zone" , zone.Name);
                        }
                    }
                }
                catch {
                }
                // "Zone Name" is made ReadOnly again once the new names are written.
                if( dataTable.Columns.Contains("Zone Name") && changeZoneName ) {
                    dataTable.Columns["Zone Name"].ReadOnly = true;
                }
                if( dataTable.Columns.Contains("Zone") && changeZone ) {
                    dataTable.Columns["Zone"].ReadOnly = false;
                }
            }
            // AcceptChanges commits the edited fields so the rows no longer count as modified.
            // Setting DataSource again rebinds the grid so it shows the new zone names.
            dataTable.AcceptChanges();
            this.bidBrowser.dataGridView.DataSource = dataTable;
            return true;
        }

        /// <summary>
        /// Creates a zone named newZoneName on the level and phase of the first selected space,
        /// caches it and moves every selected space into it. Only the first selected row supplies
        /// the level and phase. If that row is not a space, no zone is created, even when later
        /// rows are spaces. A false result from the move shows a message box.
        /// </summary>
        private void ChangeSpaceZone(string newZoneName) {
            System.Collections.Generic.List<System.Windows.Forms.DataGridViewRow> selectedRows = this.bidBrowser.dataGridView.SelectedCells.Cast<System.Windows.Forms.DataGridViewCell>().Select(c => c.OwningRow).Distinct().ToList(); // in the case of multiple selections in a single row
            if( selectedRows.Count > 0 ) {
                System.Windows.Forms.DataGridViewRow row = selectedRows.First();
                Autodesk.Revit.DB.ElementId levelId = null;
                Autodesk.Revit.DB.Mechanical.Space space = null;
                if( this.bidBrowser.dataGridView.Columns.Contains("AGAElementHid") && !( row.Cells["AGAElementHid"].Value is System.DBNull ) ) {
                    ElementInfoCS elementInfo = (ElementInfoCS)row.Cells["AGAElementHid"].Value;
                    // We check ID not null
                    if( elementInfo.Element != null ) {
                        space = elementInfo.Element as Autodesk.Revit.DB.Mechanical.Space;
                        levelId = elementInfo.Element.Id;
                    }
                }
                if( space != null ) {
                    // The space's ROOM_PHASE parameter gives the phase id, and the Phase is looked
                    // up in the active document. NewZone needs that phase together with the
                    // space's level. The as cast gives null when the id does not resolve to a
                    // Phase.
                    levelId = space.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ROOM_PHASE).AsElementId();
                    Autodesk.Revit.DB.Phase phase = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document , levelId) as Autodesk.Revit.DB.Phase;
                    Autodesk.Revit.DB.Mechanical.Zone zone = commandData.Application.ActiveUIDocument.Document.Create.NewZone(space.Level , phase);
                    zone.Name = newZoneName;
                    // The new zone is created and used in every case. It is cached only if the
                    // cache does not hold it yet.
                    if( !this.Zones.Any(zz => !zz.IsDefaultZone && zz.Id.IntegerValue == zone.Id.IntegerValue) ) {
                        this.Zones.Add(zone);
                    }
                    bool result = this.ChangeSpaceZone(zone);
                    if( result == false ) {
                        System.Windows.Forms.MessageBox.Show("Unexpected Error Ocuured. Pleas try again.");
                    }
                }
            }
        }
        /// <summary>
        /// Lazily caches the non-default zones of the active document. The collector runs only
        /// while the cache is empty, so a model with no non-default zones is queried again on every
        /// read. ChangeSpaceZone adds new zones to this list and removes deleted ones, which keeps
        /// it current without a new query.
        /// </summary>
        public System.Collections.Generic.List<Autodesk.Revit.DB.Mechanical.Zone> Zones {
            get {
                if( this._zones.Count == 0 ) {
                    Autodesk.Revit.DB.FilteredElementCollector zonesCollector = new Autodesk.Revit.DB.FilteredElementCollector(this.commandData.Application.ActiveUIDocument.Document);
                    Autodesk.Revit.DB.ElementClassFilter filter = new Autodesk.Revit.DB.ElementClassFilter(typeof( Autodesk.Revit.DB.Mechanical.Zone ));
                    this._zones.Clear();
                    System.Collections.Generic.IList<Autodesk.Revit.DB.Element> zones = zonesCollector.WherePasses(filter).ToElements();
                    // remove default zone.
                    foreach( Autodesk.Revit.DB.Element zon in zones ) {
                        if( zon is Autodesk.Revit.DB.Mechanical.Zone ) {
                            Autodesk.Revit.DB.Mechanical.Zone z = zon as Autodesk.Revit.DB.Mechanical.Zone;
                            if( !z.IsDefaultZone ) {
                                this._zones.Add(z);
                            }
                        }
                    }
                }
                return this._zones;
            }
        }
        /// <summary>
        /// Reports whether AfterSelectParameters is set, returning false only when it is null.
        /// </summary>
        public bool IsAfterSelectParametersDefined() {
            if( this.AfterSelectParameters == null ) {
                return false;
            }
            return true;
        }
    }
}
