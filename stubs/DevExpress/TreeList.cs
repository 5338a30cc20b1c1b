// STAND-IN for the DevExpress XtraTreeList / XtraEditors controls (commercial, not served): a grid of the
// bound rows whose check column writes ValueChecked / ValueUnchecked into the row. See README.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList
{
    #region CLASS TreeList
    public class TreeList : DataGridView
    {
        #region Global Variables
        /// <summary>
        /// KeyFieldName is only stored here and the rows stay a flat grid, unlike DevExpress, whose
        /// TreeList builds its node tree from KeyFieldName and ParentFieldName.
        /// </summary>
        public string KeyFieldName = string.Empty;
        public TreeListOptions OptionsMenu = new TreeListOptions();
        public TreeListOptions OptionsSelection = new TreeListOptions();
        public TreeListOptions OptionsView = new TreeListOptions();
        public List<RepositoryItem> RepositoryItems = new List<RepositoryItem>();
        #endregion

        #region Constructor
        public TreeList()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
        }
        #endregion

        #region Properties
        /// <summary>Binding applies the columns' options and editors first.</summary>
        public new object DataSource
        {
            get { return base.DataSource; }
            set
            {
                // The options reach the grid only here, when DataSource is set, and this stub
                // reads only OptionsSelection.MultiSelect and each column's edit and sizing flags;
                // DevExpress applies option changes to the control at any time.
                MultiSelect = OptionsSelection.MultiSelect;
                foreach (DataGridViewColumn oColumn in Columns)
                {
                    TreeListColumn oTreeColumn = oColumn as TreeListColumn;
                    if (oTreeColumn != null) oTreeColumn.ApplyOptions();
                }
                base.DataSource = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>Commits the cell being edited into its row.</summary>
        public void EndCurrentEdit()
        {
            EndEdit();
            if (base.DataSource != null) BindingContext[base.DataSource, DataMember].EndCurrentEdit();
        }
        #endregion
    }
    #endregion

    #region CLASS TreeListOptions
    public class TreeListOptions
    {
        public bool EnableColumnMenu = true;
        public bool EnableFooterMenu = true;
        public bool EnableAppearanceFocusedCell = true;
        public bool MultiSelect = false;
        public bool ShowRoot = true;
        public bool ShowFocusedFrame = true;
    }
    #endregion
}

namespace DevExpress.XtraTreeList.Columns
{
    #region CLASS TreeListColumn
    public class TreeListColumn : DataGridViewColumn
    {
        #region Global Variables
        public TreeListOptionsColumn OptionsColumn = new TreeListOptionsColumn();
        private RepositoryItem oColumnEdit = null;
        #endregion

        #region Constructor
        public TreeListColumn() : base(new DataGridViewTextBoxCell())
        {
        }
        #endregion

        #region Properties
        public string FieldName
        {
            get { return DataPropertyName; }
            set { DataPropertyName = value; }
        }

        public string Caption
        {
            get { return HeaderText; }
            set { HeaderText = value; }
        }

        public RepositoryItem ColumnEdit
        {
            get { return oColumnEdit; }
            set { oColumnEdit = value; }
        }
        #endregion

        #region Methods
        internal void ApplyOptions()
        {
            RepositoryItemCheckEdit oCheckEdit = oColumnEdit as RepositoryItemCheckEdit;
            // Only a check editor changes the cell here; any other repository item is ignored,
            // unlike DevExpress, which edits the column with whichever item ColumnEdit holds.
            if (oCheckEdit != null) CellTemplate = new TreeListCheckCell();
            ReadOnly = !OptionsColumn.AllowEdit || OptionsColumn.ReadOnly;
            Resizable = OptionsColumn.AllowSize && !OptionsColumn.FixedWidth ? DataGridViewTriState.True : DataGridViewTriState.False;
        }
        #endregion
    }
    #endregion

    #region CLASS TreeListCheckCell
    /// <summary>A check cell ticked when its row value equals ValueChecked; a tick writes ValueChecked or ValueUnchecked into the row.</summary>
    public class TreeListCheckCell : DataGridViewCheckBoxCell
    {
        private RepositoryItemCheckEdit CheckEdit
        {
            get { return (RepositoryItemCheckEdit)((TreeListColumn)OwningColumn).ColumnEdit; }
        }

        protected override object GetValue(int iRowIndex)
        {
            return Convert.ToString(base.GetValue(iRowIndex)) == Convert.ToString(CheckEdit.ValueChecked);
        }

        protected override bool SetValue(int iRowIndex, object oValue)
        {
            bool bChecked = true.Equals(oValue) || CheckState.Checked.Equals(oValue) || Convert.ToString(oValue) == Convert.ToString(CheckEdit.ValueChecked);
            return base.SetValue(iRowIndex, bChecked ? CheckEdit.ValueChecked : CheckEdit.ValueUnchecked);
        }
    }
    #endregion

    #region CLASS TreeListOptionsColumn
    public class TreeListOptionsColumn
    {
        public bool AllowEdit = true;
        public bool AllowFocus = true;
        public bool AllowMove = true;
        public bool AllowMoveToCustomizationForm = true;
        public bool AllowSize = true;
        public bool FixedWidth = false;
        public bool ReadOnly = false;
        public bool ShowInCustomizationForm = true;
    }
    #endregion
}

namespace DevExpress.XtraEditors.Repository
{
    #region CLASS RepositoryItem
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name = string.Empty;

        /// <summary>Nothing of an item waits for the end of its initialisation.</summary>
        public void BeginInit() { }

        public void EndInit() { }
    }
    #endregion

    #region CLASS RepositoryItemCheckEdit
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public object ValueChecked = true;
        public object ValueUnchecked = false;
    }
    #endregion
}
