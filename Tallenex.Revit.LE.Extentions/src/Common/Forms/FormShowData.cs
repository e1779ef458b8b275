/*
 * Displays a DataView in a grid inside an OK/Cancel dialog, with an optional message line docked
 * below the grid. Column visibility, width, header text and a fill column come from per-index
 * arrays passed to the constructor. They are applied in the DataBindingComplete handler, so they
 * take effect whenever the grid binds. The form opens at the cursor unless a location was passed.
 * Double clicks are forwarded to ShowDataCellDoubleClick and, when enabled, also close the form as
 * OK. ShowDataAfterShown fires once the form first appears.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Common.Forms
{
    /// <summary>
    /// Shows a table in a grid for the user to look at or to pick rows from (OK/Cancel). The
    /// picked rows are read from dataGrid.SelectedRows.
    /// </summary>
    public class FormShowData : Form
    {
        public DataGridView dataGrid;
        public TableLayoutPanel TableLayoutPanel1;
        public Button buttonOK;
        public Button buttonCancel;
        public ContextMenuStrip GridContextMenuStrip;
        // 022's: a message line above the buttons, and whether the form has been shown.
        public Label _msg = new Label { Name = "_msg", Dock = DockStyle.Bottom, AutoSize = true };
        /// <summary>
        /// Set in OnShown, so it is true only after the form has been displayed.
        /// </summary>
        public bool _isLoded;

        /// <summary>
        /// When set, the form opens where the mouse is.
        /// </summary>
        public bool SetFormLocationByMouse = true;

        /// <summary>
        /// When set, the message line is not shown.
        /// </summary>
        public bool HideMessage
        {
            get { return _hideMessage; }
            set
            {
                _hideMessage = value;
                _msg.Visible = !value;
            }
        }

        public event DataGridViewCellEventHandler ShowDataCellDoubleClick;
        public event EventHandler ShowDataAfterShown;

        private readonly DataView _dataSource;
        private bool[] _columnVisibility;
        private int[] _columnWidth;
        private string[] _columnNames;
        /// <summary>
        /// -1 means no column fills; an index past the last column has the same effect.
        /// </summary>
        private int _fillColumn = -1;
        private bool _doubleClickIsOk;
        private bool _hideElementList;
        private bool _hideMessage;

        /// <summary>
        /// columnVisibility, columnWidth and columnNames (header texts) go by column index; the
        /// column fillColumn takes the width left.
        /// </summary>
        public FormShowData(DataView dataGridViewDataSource, string captionDisplay, DataGridViewSelectionMode selectionMode,
            bool[] columnVisibility = null, int[] columnWidth = null, string[] columnNames = null, int fillColumn = -1,
            Size? size = null, Point? location = null)
        {
            // InitializeComponent binds the grid, and the binding handler reads these fields, so
            // they are stored first.
            _dataSource = dataGridViewDataSource;
            _columnVisibility = columnVisibility;
            _columnWidth = columnWidth;
            _columnNames = columnNames;
            _fillColumn = fillColumn;
            InitializeComponent(captionDisplay, selectionMode);
            if (size.HasValue)
                Size = size.Value;
            if (location.HasValue)
            {
                // An explicit location overrides cursor placement; OnLoad checks both this flag
                // and the Manual start position.
                SetFormLocationByMouse = false;
                StartPosition = FormStartPosition.Manual;
                Location = location.Value;
            }
        }

        /// <summary>
        /// The same, a double click on a row choosing it when doubleClickIsOk (022's job list).
        /// </summary>
        public FormShowData(DataView dataGridViewDataSource, string captionDisplay, DataGridViewSelectionMode selectionMode,
            bool[] columnVisibility, int[] columnWidth, string[] columnNames, bool doubleClickIsOk)
            : this(dataGridViewDataSource, captionDisplay, selectionMode, columnVisibility, columnWidth, columnNames)
        {
            // Set after the chained constructor has built and bound the grid; the double-click
            // handler reads it only when a click happens.
            _doubleClickIsOk = doubleClickIsOk;
        }

        /// <summary>
        /// A report: the rows can only be read; a column holding element lists is not shown when
        /// hideElementList is set.
        /// </summary>
        public FormShowData(DataView dataGridViewDataSource, string captionDisplay, DataGridViewSelectionMode selectionMode, bool readOnly, bool hideElementList = false)
        {
            // No column arrays are given here, so the binding handler applies only the ElementList
            // hiding.
            _dataSource = dataGridViewDataSource;
            _hideElementList = hideElementList;
            InitializeComponent(captionDisplay, selectionMode);
            // Overrides the ReadOnly = true set in InitializeComponent; false lets the cells be
            // edited.
            dataGrid.ReadOnly = readOnly;
        }

        /// <summary>
        /// The grid is docked Fill and takes the space left by the bottom-docked button panel and
        /// message label. The form defaults to 400 by 400 and centres on its parent unless the
        /// constructor or OnLoad moves it.
        /// </summary>
        private void InitializeComponent(string caption, DataGridViewSelectionMode selectionMode)
        {
            dataGrid = new DataGridView();
            TableLayoutPanel1 = new TableLayoutPanel();
            buttonOK = new Button();
            buttonCancel = new Button();

            dataGrid.Dock = DockStyle.Fill;
            dataGrid.Name = "dataGrid";
            dataGrid.AllowUserToAddRows = false;
            dataGrid.AllowUserToDeleteRows = false;
            dataGrid.ReadOnly = true;
            dataGrid.RowHeadersVisible = false;
            dataGrid.SelectionMode = selectionMode;
            dataGrid.DataBindingComplete += dataGrid_DataBindingComplete;
            dataGrid.CellDoubleClick += dataGrid_CellDoubleClick;

            buttonOK.Name = "buttonOK";
            buttonOK.Text = Localization.GetString("buttonOK");
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.AutoSize = true;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = Localization.GetString("buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.AutoSize = true;

            TableLayoutPanel1.Name = "TableLayoutPanel1";
            TableLayoutPanel1.Dock = DockStyle.Bottom;
            TableLayoutPanel1.AutoSize = true;
            TableLayoutPanel1.ColumnCount = 3;
            TableLayoutPanel1.RowCount = 1;
            TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            TableLayoutPanel1.Controls.Add(buttonOK, 1, 0);
            TableLayoutPanel1.Controls.Add(buttonCancel, 2, 0);

            Text = caption;
            Name = "FormShowData";
            Size = new Size(400, 400);
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Controls.Add(dataGrid);
            Controls.Add(TableLayoutPanel1);
            Controls.Add(_msg);
            dataGrid.DataSource = _dataSource;
        }

        /// <summary>
        /// A double click on a row closes the form as OK.
        /// </summary>
        public void EnableDoubleClick()
        {
            _doubleClickIsOk = true;
        }

        /// <summary>
        /// Gives the grid of the form a context menu (GridContextMenuStrip) for the caller's items.
        /// </summary>
        public void InitGridContextMenuStrip(FormShowData form)
        {
            // Acts on the form passed in, which need not be this one; the caller adds its items to
            // GridContextMenuStrip afterwards.
            form.GridContextMenuStrip = new ContextMenuStrip();
            form.dataGrid.ContextMenuStrip = form.GridContextMenuStrip;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // A Manual start position means a location was already given, so the cursor placement
            // is skipped.
            if (SetFormLocationByMouse && StartPosition != FormStartPosition.Manual)
            {
                StartPosition = FormStartPosition.Manual;
                Location = Cursor.Position;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The flag is set before the event is raised, so handlers already see the form as
            // shown.
            _isLoded = true;
            ShowDataAfterShown?.Invoke(this, e);
        }

        private void dataGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Arrays shorter than the column count leave the remaining columns as bound. For
            // example, widths {50, 80} with four columns set only columns 0 and 1.
            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {
                DataGridViewColumn column = dataGrid.Columns[i];
                if (_columnVisibility != null && i < _columnVisibility.Length)
                    column.Visible = _columnVisibility[i];
                if (_columnWidth != null && i < _columnWidth.Length)
                    column.Width = _columnWidth[i];
                // A null entry keeps the header text that came from the binding.
                if (_columnNames != null && i < _columnNames.Length && _columnNames[i] != null)
                    column.HeaderText = _columnNames[i];
                if (i == _fillColumn)
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                // Checked after the visibility array, so an ElementList column stays hidden
                // whatever that array says.
                if (_hideElementList && column.Name == "ElementList")
                    column.Visible = false;
            }
        }

        private void dataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            ShowDataCellDoubleClick?.Invoke(this, e);
            // The external handler runs first; a double click on the header (row index -1) never
            // closes the form.
            if (_doubleClickIsOk && e.RowIndex >= 0)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
