// Stand-in for the DevExpress tree list: nodes built from the key and parent fields of the data
// source, shown as an HTML table with expand links and an edit row, by ordinary postbacks.
// Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
}

namespace DevExpress.Web.ASPxTreeList
{
    using DevExpress.Utils;

    public class TreeListColumn
    {
        public string Caption { get; set; }
    }

    public class TreeListDataColumn : TreeListColumn
    {
        public string FieldName { get; set; }

        /// <summary>Shown in place of the editor in the row being edited.</summary>
        [TemplateContainer(typeof(TreeListEditCellTemplateContainer)), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate EditCellTemplate { get; set; }
    }

    public class TreeListTextColumn : TreeListDataColumn { }

    public class TreeListCommandColumn : TreeListColumn { }

    public class TreeListColumnCollection : List<TreeListColumn>
    {
        public TreeListColumn this[string fieldName]
        {
            get { return Find(c => (c as TreeListDataColumn)?.FieldName == fieldName); }
        }
    }

    public class TreeListEditCellTemplateContainer : Control, INamingContainer
    {
        public TreeListEditCellTemplateContainer(object dataItem) { DataItem = dataItem; }

        public object DataItem { get; private set; }
    }

    public class TreeListNode
    {
        readonly ASPxTreeList _Tree;

        internal TreeListNode(ASPxTreeList tree, string key, object dataItem) { _Tree = tree; Key = key; DataItem = dataItem; }

        public string Key { get; private set; }

        public object DataItem { get; private set; }

        public TreeListNode ParentNode { get; internal set; }

        public List<TreeListNode> ChildNodes { get; } = new List<TreeListNode>();

        /// <summary>Roots are level 1.</summary>
        public int Level { get { return ParentNode == null ? 1 : ParentNode.Level + 1; } }

        public object this[string fieldName] { get { return DataBinder.GetPropertyValue(DataItem, fieldName); } }

        public bool Expanded
        {
            get { return _Tree.ExpandedKeys.Contains(Key); }
            set
            {
                List<string> keys = _Tree.ExpandedKeys;
                keys.Remove(Key);
                if (value)
                    keys.Add(Key);
                _Tree.ExpandedKeys = keys;
            }
        }
    }

    public class TreeListColumnEditorEventArgs : EventArgs
    {
        internal TreeListColumnEditorEventArgs(string nodeKey, TreeListDataColumn column, WebControl editor) { NodeKey = nodeKey; Column = column; Editor = editor; }

        public string NodeKey { get; private set; }

        public TreeListDataColumn Column { get; private set; }

        public WebControl Editor { get; private set; }
    }

    public class TreeListCommandColumnButtonEventArgs : EventArgs
    {
        internal TreeListCommandColumnButtonEventArgs(string nodeKey) { NodeKey = nodeKey; }

        public string NodeKey { get; private set; }

        public DefaultBoolean Visible { get; set; } = DefaultBoolean.Default;
    }

    public class TreeListHtmlDataCellEventArgs : EventArgs
    {
        internal TreeListHtmlDataCellEventArgs(TreeListNode node, TreeListDataColumn column, TableCell cell) { Level = node.Level; Column = column; Cell = cell; }

        public int Level { get; private set; }

        public TreeListDataColumn Column { get; private set; }

        public TableCell Cell { get; private set; }
    }

    public class TreeListCustomCallbackEventArgs : EventArgs { }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxTreeList : ASPxWebControl, INamingContainer, IPostBackEventHandler
    {
        Dictionary<string, TreeListNode> _AllNodes = new Dictionary<string, TreeListNode>();

        public string KeyFieldName { get; set; }

        public string ParentFieldName { get; set; }

        public object DataSource { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();

        public List<TreeListNode> Nodes { get; } = new List<TreeListNode>();

        public event EventHandler<TreeListColumnEditorEventArgs> CellEditorInitialize;
        public event EventHandler<TreeListCommandColumnButtonEventArgs> CommandColumnButtonInitialize;
        public event EventHandler<TreeListHtmlDataCellEventArgs> HtmlDataCellPrepared;
        public event EventHandler<ASPxDataUpdatingEventArgs> NodeUpdating;
        public event EventHandler<TreeListCustomCallbackEventArgs> CustomCallback;

        internal List<string> ExpandedKeys
        {
            get { return new List<string>((string[])ViewState["ExpandedKeys"] ?? new string[0]); }
            set { ViewState["ExpandedKeys"] = value.ToArray(); }
        }

        string EditingKey
        {
            get { return (string)ViewState["EditingKey"]; }
            set { ViewState["EditingKey"] = value; }
        }

        /// <summary>Builds the nodes: a row whose parent value is no key of another row is a root.</summary>
        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            Nodes.Clear();
            _AllNodes.Clear();
            object source = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource;
            List<TreeListNode> nodes = new List<TreeListNode>();
            foreach (object row in (IEnumerable)source ?? new object[0])
            {
                TreeListNode node = new TreeListNode(this, Convert.ToString(DataBinder.GetPropertyValue(row, KeyFieldName)), row);
                nodes.Add(node);
                _AllNodes[node.Key] = node;
            }
            foreach (TreeListNode node in nodes)
            {
                TreeListNode parent;
                if (_AllNodes.TryGetValue(Convert.ToString(node[ParentFieldName]), out parent) && parent != node)
                {
                    node.ParentNode = parent;
                    parent.ChildNodes.Add(node);
                }
                else
                {
                    Nodes.Add(node);
                }
            }
        }

        public TreeListNode FindNodeByKeyValue(string keyValue)
        {
            TreeListNode node;
            return _AllNodes.TryGetValue(keyValue ?? "", out node) ? node : null;
        }

        public void CancelEdit()
        {
            EditingKey = null;
        }

        string EditorName(TreeListDataColumn column)
        {
            return UniqueID + IdSeparator + "editor" + column.FieldName;
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            string argument = eventArgument.Substring(eventArgument.IndexOf('|') + 1);
            if (eventArgument.StartsWith("Toggle|"))
            {
                TreeListNode node = FindNodeByKeyValue(argument);
                if (node != null)
                    node.Expanded = !node.Expanded;
            }
            else if (eventArgument.StartsWith("Edit|"))
            {
                EditingKey = argument;
            }
            else if (eventArgument == "Cancel")
            {
                CancelEdit();
            }
            else if (eventArgument == "Update")
            {
                ASPxDataUpdatingEventArgs e = new ASPxDataUpdatingEventArgs();
                e.Keys[KeyFieldName] = EditingKey;
                foreach (TreeListColumn column in Columns)
                    if (column is TreeListDataColumn && Page.Request.Form[EditorName((TreeListDataColumn)column)] != null)
                        e.NewValues[((TreeListDataColumn)column).FieldName] = Page.Request.Form[EditorName((TreeListDataColumn)column)];
                NodeUpdating?.Invoke(this, e);
                if (!e.Cancel)
                    CancelEdit();
            }
            else if (eventArgument.StartsWith("CustomCallback|"))
            {
                // The text after "CustomCallback|" is dropped and these args carry no Argument,
                // unlike the DevExpress tree list, whose custom callback args hand the handler the
                // string sent from the client.
                CustomCallback?.Invoke(this, new TreeListCustomCallbackEventArgs());
            }
        }

        /// <summary>
        /// Builds the table after the events, raising the initialize and prepared events. The table
        /// keeps no view state, so no row takes the last request's link or font by its position.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Controls.Clear();
            Table table = new Table { EnableViewState = false };
            TableRow header = new TableRow { CssClass = "dxh" };
            header.Cells.Add(new TableHeaderCell());
            foreach (TreeListColumn column in Columns)
                header.Cells.Add(new TableHeaderCell { Text = Encode(column.Caption) });
            table.Rows.Add(header);
            Controls.Add(table);
            AddRows(table, Nodes);
        }

        void AddRows(Table table, List<TreeListNode> nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                bool editing = node.Key == EditingKey;
                TableRow row = new TableRow();
                table.Rows.Add(row);
                row.Cells.Add(new TableCell
                {
                    Text = new string('\u00a0', 3 * (node.Level - 1)) + (node.ChildNodes.Count == 0 ? "" :
                        "<a href=\"" + PostBackLink("Toggle|" + node.Key) + "\">" + (node.Expanded ? "-" : "+") + "</a>")
                });
                foreach (TreeListColumn column in Columns)
                {
                    TableCell cell = new TableCell();
                    row.Cells.Add(cell);
                    TreeListDataColumn dataColumn = column as TreeListDataColumn;
                    if (dataColumn == null)
                        AddCommandButtons(cell, node, editing);
                    else if (editing && dataColumn.EditCellTemplate != null)
                        dataColumn.EditCellTemplate.InstantiateIn(Add(cell, new TreeListEditCellTemplateContainer(node.DataItem)));
                    else if (editing)
                    {
                        ASPxTextBox editor = Add(cell, new ASPxTextBox { ID = "editor" + dataColumn.FieldName, Text = Convert.ToString(node[dataColumn.FieldName]) });
                        CellEditorInitialize?.Invoke(this, new TreeListColumnEditorEventArgs(node.Key, dataColumn, editor));
                    }
                    else
                    {
                        cell.Text = Encode(node[dataColumn.FieldName]);
                        HtmlDataCellPrepared?.Invoke(this, new TreeListHtmlDataCellEventArgs(node, dataColumn, cell));
                    }
                }
                if (node.Expanded)
                    AddRows(table, node.ChildNodes);
            }
        }

        static T Add<T>(TableCell cell, T control) where T : Control
        {
            cell.Controls.Add(control);
            return control;
        }

        void AddCommandButtons(TableCell cell, TreeListNode node, bool editing)
        {
            if (editing)
            {
                cell.Text = "<a href=\"" + PostBackLink("Update") + "\">Update</a> <a href=\"" + PostBackLink("Cancel") + "\">Cancel</a>";
                return;
            }
            TreeListCommandColumnButtonEventArgs e = new TreeListCommandColumnButtonEventArgs(node.Key);
            CommandColumnButtonInitialize?.Invoke(this, e);
            if (e.Visible != DefaultBoolean.False)
                cell.Text = "<a href=\"" + PostBackLink("Edit|" + node.Key) + "\">Edit</a>";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }
    }
}
