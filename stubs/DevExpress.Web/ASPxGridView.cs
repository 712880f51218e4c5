// Stand-in for the DevExpress grid view: a plain HTML table with New, Edit, Delete and custom
// buttons, an edit form and detail rows, all driven by ordinary postbacks. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.Data
{
    public class ASPxDataEventArgs : CancelEventArgs
    {
        public OrderedDictionary Keys { get; } = new OrderedDictionary();

        public OrderedDictionary NewValues { get; } = new OrderedDictionary();
    }

    public class ASPxDataInsertingEventArgs : ASPxDataEventArgs { }

    public class ASPxDataUpdatingEventArgs : ASPxDataEventArgs { }

    public class ASPxDataDeletingEventArgs : ASPxDataEventArgs { }

    public class ASPxDataValidationEventArgs : ASPxDataEventArgs
    {
        public ASPxDataValidationEventArgs(bool isNewRow) { IsNewRow = isNewRow; }

        public bool IsNewRow { get; private set; }

        public string RowError { get; set; } = "";
    }
}

namespace DevExpress.Web
{
    using DevExpress.Web.Data;

    public class GridViewColumn
    {
        public string Name { get; set; }

        public string Caption { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }
    }

    public class GridViewDataTextColumn : GridViewDataColumn { }

    public class GridViewCommandColumnCustomButton
    {
        public string ID { get; set; }

        public string Text { get; set; }
    }

    public class GridViewCommandColumn : GridViewColumn
    {
        public bool ShowNewButtonInHeader { get; set; }

        public bool ShowEditButton { get; set; }

        public bool ShowDeleteButton { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<GridViewCommandColumnCustomButton> CustomButtons { get; } = new List<GridViewCommandColumnCustomButton>();
    }

    public class GridViewTemplateContainer : Control, INamingContainer { }

    public class GridViewTemplates
    {
        [TemplateContainer(typeof(GridViewTemplateContainer)), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate EditForm { get; set; }

        [TemplateContainer(typeof(GridViewTemplateContainer)), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate DetailRow { get; set; }
    }

    public class GridViewClientSideEvents
    {
        /// <summary>Script function (s, e) run with e.buttonID, e.visibleIndex and e.key.</summary>
        public string CustomButtonClick { get; set; }
    }

    public class ASPxGridViewEditorEventArgs : EventArgs
    {
        public ASPxGridViewEditorEventArgs(GridViewDataColumn column, WebControl editor) { Column = column; Editor = editor; }

        public GridViewDataColumn Column { get; private set; }

        public WebControl Editor { get; private set; }
    }

    public class ASPxGridViewDetailRowEventArgs : EventArgs
    {
        public ASPxGridViewDetailRowEventArgs(int visibleIndex, bool expanded) { VisibleIndex = visibleIndex; Expanded = expanded; }

        public int VisibleIndex { get; private set; }

        public bool Expanded { get; private set; }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxGridView : ASPxWebControl, INamingContainer, IPostBackEventHandler
    {
        List<object> _Rows;
        string _RowError;
        GridViewTemplateContainer _EditForm;

        public string KeyFieldName { get; set; }

        public object DataSource { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<GridViewColumn> Columns { get; } = new List<GridViewColumn>();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewTemplates Templates { get; } = new GridViewTemplates();

        public GridViewClientSideEvents ClientSideEvents { get; } = new GridViewClientSideEvents();

        public event EventHandler<ASPxDataValidationEventArgs> RowValidating;
        public event EventHandler<ASPxDataInsertingEventArgs> RowInserting;
        public event EventHandler<ASPxDataUpdatingEventArgs> RowUpdating;
        public event EventHandler<ASPxDataDeletingEventArgs> RowDeleting;
        public event EventHandler<ASPxGridViewEditorEventArgs> CellEditorInitialize;
        public event EventHandler<ASPxGridViewDetailRowEventArgs> DetailRowExpandedChanged;

        public bool IsEditing
        {
            get { return (bool)(ViewState["IsEditing"] ?? false); }
            private set { ViewState["IsEditing"] = value; }
        }

        public bool IsNewRowEditing
        {
            get { return (bool)(ViewState["IsNewRowEditing"] ?? false); }
            private set { ViewState["IsNewRowEditing"] = value; }
        }

        string EditingKey
        {
            get { return (string)ViewState["EditingKey"]; }
            set { ViewState["EditingKey"] = value; }
        }

        List<int> ExpandedRows
        {
            get { return new List<int>((int[])ViewState["ExpandedRows"] ?? new int[0]); }
            set { ViewState["ExpandedRows"] = value.ToArray(); }
        }

        /// <summary>Raises DataBinding, whose handler sets DataSource, and reads its rows.</summary>
        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            _Rows = new List<object>();
            object source = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource;
            if (source is IEnumerable)
                foreach (object row in (IEnumerable)source)
                    _Rows.Add(row);
        }

        List<object> Rows
        {
            get
            {
                if (_Rows == null)
                    DataBind();
                return _Rows;
            }
        }

        object Value(object row, string fieldName)
        {
            return DataBinder.GetPropertyValue(row, fieldName);
        }

        string KeyOf(object row)
        {
            return Convert.ToString(Value(row, KeyFieldName));
        }

        /// <summary>The value of the row's field (the site asks for one field at a time).</summary>
        public object GetRowValues(int visibleIndex, string[] fieldNames)
        {
            // Only the first name in fieldNames is read, so the result is always a single value.
            // The real grid returns an array of values when it is given several field names.
            return Value(Rows[visibleIndex], fieldNames[0]);
        }

        public Control FindEditFormTemplateControl(string id)
        {
            EnsureChildControls();
            return _EditForm == null ? null : _EditForm.FindControl(id);
        }

        public Control FindDetailRowTemplateControl(int visibleIndex, string id)
        {
            EnsureChildControls();
            Control container = FindControl("detail" + visibleIndex);
            return container == null ? null : container.FindControl(id);
        }

        public void CancelEdit()
        {
            IsEditing = false;
            IsNewRowEditing = false;
            EditingKey = null;
            ChildControlsCreated = false;
        }

        IEnumerable<GridViewDataColumn> DataColumns
        {
            get
            {
                foreach (GridViewColumn column in Columns)
                    if (column is GridViewDataColumn)
                        yield return (GridViewDataColumn)column;
            }
        }

        /// <summary>
        /// Creates the editors and the EditForm template of the row being edited, and the DetailRow
        /// template of each expanded row, so that their posted values load.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();
            _EditForm = null;
            if (IsEditing)
            {
                object row = IsNewRowEditing ? null : Rows.Find(r => KeyOf(r) == EditingKey);
                int index = 0;
                foreach (GridViewDataColumn column in DataColumns)
                {
                    ASPxTextBox editor = new ASPxTextBox { ID = "editor" + index++ };
                    if (row != null)
                        editor.Text = Convert.ToString(Value(row, column.FieldName));
                    Controls.Add(editor);
                    CellEditorInitialize?.Invoke(this, new ASPxGridViewEditorEventArgs(column, editor));
                }
                _EditForm = new GridViewTemplateContainer { ID = "editForm" };
                if (Templates.EditForm != null)
                    Templates.EditForm.InstantiateIn(_EditForm);
                Controls.Add(_EditForm);
            }
            if (Templates.DetailRow != null)
            {
                foreach (int visibleIndex in ExpandedRows)
                {
                    GridViewTemplateContainer container = new GridViewTemplateContainer { ID = "detail" + visibleIndex };
                    Templates.DetailRow.InstantiateIn(container);
                    Controls.Add(container);
                }
            }
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            string argument = eventArgument.Substring(eventArgument.IndexOf('|') + 1);
            if (eventArgument == "New")
            {
                CancelEdit();
                IsEditing = true;
                IsNewRowEditing = true;
            }
            else if (eventArgument.StartsWith("Edit|"))
            {
                CancelEdit();
                IsEditing = true;
                EditingKey = argument;
            }
            else if (eventArgument == "Cancel")
            {
                CancelEdit();
            }
            else if (eventArgument == "Update")
            {
                Update();
            }
            else if (eventArgument.StartsWith("Delete|"))
            {
                ASPxDataDeletingEventArgs e = new ASPxDataDeletingEventArgs();
                e.Keys[KeyFieldName] = argument;
                // The handler's Cancel is not read here, and nothing is deleted after the event.
                // The real grid, unless the handler cancels, goes on to delete the row through its
                // data source.
                RowDeleting?.Invoke(this, e);
            }
            else if (eventArgument.StartsWith("Detail|"))
            {
                int visibleIndex = int.Parse(argument);
                List<int> expanded = ExpandedRows;
                bool expand = !expanded.Remove(visibleIndex);
                if (expand)
                    expanded.Add(visibleIndex);
                ExpandedRows = expanded;
                ChildControlsCreated = false;
                EnsureChildControls();
                DetailRowExpandedChanged?.Invoke(this, new ASPxGridViewDetailRowEventArgs(visibleIndex, expand));
            }
        }

        /// <summary>
        /// Raises RowValidating; a RowError keeps the form open and is shown in it. Otherwise raises
        /// RowInserting or RowUpdating and closes the form.
        /// </summary>
        void Update()
        {
            EnsureChildControls();
            ASPxDataValidationEventArgs validation = new ASPxDataValidationEventArgs(IsNewRowEditing);
            ASPxDataEventArgs e = IsNewRowEditing ? (ASPxDataEventArgs)new ASPxDataInsertingEventArgs() : new ASPxDataUpdatingEventArgs();
            int index = 0;
            foreach (GridViewDataColumn column in DataColumns)
            {
                string value = ((ASPxTextBox)FindControl("editor" + index++)).Text;
                validation.NewValues[column.FieldName] = value;
                e.NewValues[column.FieldName] = value;
            }
            if (!IsNewRowEditing)
            {
                validation.Keys[KeyFieldName] = EditingKey;
                e.Keys[KeyFieldName] = EditingKey;
            }

            RowValidating?.Invoke(this, validation);
            if (!string.IsNullOrEmpty(validation.RowError))
            {
                _RowError = validation.RowError;
                return;
            }

            if (IsNewRowEditing)
                RowInserting?.Invoke(this, (ASPxDataInsertingEventArgs)e);
            else
                RowUpdating?.Invoke(this, (ASPxDataUpdatingEventArgs)e);
            // The form closes whether or not the handler set Cancel. In the real grid, a handler
            // that sets Cancel keeps the form open and closes it itself with CancelEdit.
            CancelEdit();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DataBind();
            EnsureChildControls();
        }

        string Link(string text, string argument)
        {
            return "<a href=\"" + PostBackLink(argument) + "\">" + text + "</a> ";
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Table; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int columns = Columns.Count + (Templates.DetailRow != null ? 1 : 0);
            writer.Write("<tr class=\"dxh\">");
            if (Templates.DetailRow != null)
                writer.Write("<th></th>");
            foreach (GridViewColumn column in Columns)
            {
                GridViewCommandColumn command = column as GridViewCommandColumn;
                writer.Write("<th>{0}{1}</th>", Encode(column.Caption ?? (column as GridViewDataColumn)?.FieldName),
                    command != null && command.ShowNewButtonInHeader ? Link("New", "New") : "");
            }
            writer.Write("</tr>");

            if (IsNewRowEditing)
                RenderEditForm(writer, columns);
            List<int> expanded = ExpandedRows;
            for (int i = 0; i < Rows.Count; i++)
            {
                object row = Rows[i];
                string key = KeyOf(row);
                if (IsEditing && !IsNewRowEditing && key == EditingKey)
                {
                    RenderEditForm(writer, columns);
                    continue;
                }
                writer.Write("<tr>");
                if (Templates.DetailRow != null)
                    writer.Write("<td>{0}</td>", Link(expanded.Contains(i) ? "-" : "+", "Detail|" + i));
                foreach (GridViewColumn column in Columns)
                {
                    writer.Write("<td>");
                    if (column is GridViewDataColumn)
                        writer.Write(Encode(Value(row, ((GridViewDataColumn)column).FieldName)));
                    else
                        RenderCommandCell(writer, (GridViewCommandColumn)column, i, key);
                    writer.Write("</td>");
                }
                writer.Write("</tr>");
                if (expanded.Contains(i) && FindControl("detail" + i) != null)
                {
                    writer.Write("<tr><td colspan=\"{0}\">", columns);
                    FindControl("detail" + i).RenderControl(writer);
                    writer.Write("</td></tr>");
                }
            }
        }

        void RenderCommandCell(HtmlTextWriter writer, GridViewCommandColumn column, int visibleIndex, string key)
        {
            if (column.ShowEditButton)
                writer.Write(Link("Edit", "Edit|" + key));
            if (column.ShowDeleteButton)
                writer.Write(Link("Delete", "Delete|" + key));
            foreach (GridViewCommandColumnCustomButton button in column.CustomButtons)
            {
                // The script function gets null as its sender s. Real client events pass the
                // grid's client object there.
                string script = "(" + ClientSideEvents.CustomButtonClick + ")(null,{buttonID:'" + HttpUtility.JavaScriptStringEncode(button.ID) +
                    "',visibleIndex:" + visibleIndex + ",key:'" + HttpUtility.JavaScriptStringEncode(key) + "'});return false;";
                writer.Write("<a href=\"#\" onclick=\"{0}\">{1}</a> ", HttpUtility.HtmlAttributeEncode(script), Encode(button.Text));
            }
        }

        void RenderEditForm(HtmlTextWriter writer, int columns)
        {
            writer.Write("<tr><td colspan=\"{0}\">", columns);
            int index = 0;
            foreach (GridViewDataColumn column in DataColumns)
            {
                writer.Write("<label>{0}</label> ", Encode(column.Caption ?? column.FieldName));
                FindControl("editor" + index++).RenderControl(writer);
                writer.Write("<br />");
            }
            _EditForm.RenderControl(writer);
            writer.Write("<div class=\"dxgv-error\">{0}</div>{1}{2}</td></tr>", Encode(_RowError), Link("Update", "Update"), Link("Cancel", "Cancel"));
        }
    }
}
