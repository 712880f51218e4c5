/*
 * Web control that picks a program file from the server's program list and shows that program's
 * override settings in a tree for editing. Each request rebuilds the tree by loading a fresh
 * OverrideFile for the selected program and binding its CreateDataTable rows. The tree handlers
 * look up rows by KeyField to decide which cells and edit buttons are available. Saving a node
 * reloads the INI file from disk, sets the one value, rewrites the file, cancels the tree's own
 * update and rebuilds the tree, so no settings are kept between requests.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using DevExpress.Web.ASPxTreeList;

namespace PellaRio.Admin
{
    public class ucDeploymentOverride : System.Web.UI.UserControl
    {
        #region Controls
        protected DevExpress.Web.ASPxFormLayout layoutDeployment;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer6;
        protected DevExpress.Web.ASPxComboBox cbProgram;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer1;
        protected DevExpress.Web.ASPxTreeList.ASPxTreeList treeSettings;
        #endregion
        #region Properties
        /// <summary>
        /// A new GUID is taken each time the control object is created, so the ID differs between
        /// requests.
        /// </summary>
        private string _FunctionID = "DeploymentOverride_" + System.Guid.NewGuid().ToString();
        public string FunctionID
        {
            get
            {
                return _FunctionID;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Runs on every request, callbacks included, so the tree's DataSource is set before the
        /// cell and button handlers below read it.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ((TreeListDataColumn)this.treeSettings.Columns["ValueKeyField"]).EditCellTemplate = new ReadOnlyTemplate();

            LoadTree();
        }

        protected void cbProgram_Callback(object sender, CallbackEventArgsBase e)
        {
            try
            {
                this.cbProgram.Items.Clear();
                string strITBPath = DRAVEVEXGlobalCore.GlobalHelpers.SafeString(System.Configuration.ConfigurationManager.AppSettings["ITBPath"]);
                string strITBLookupPath = Server.MapPath(strITBPath);
                DRAVEVEXOmniSvrCore.ServerConfiguration objServerConfiguration = new DRAVEVEXOmniSvrCore.ServerConfiguration();
                List<string> lstPrograms = objServerConfiguration.GetProgramFileList();
                foreach (string strItem in lstPrograms)
                {
                    // If the substring below throws, the entry shows the full program path as its
                    // text, which is also its value.
                    string strFriendlyItem = strItem;
                    // The display text drops as many characters as the mapped lookup path plus one
                    // separator. For example, lookup path C:\site\itb and item
                    // C:\site\itb\x\p.itbx give x\p.itbx. The cut is by length only, without
                    // comparing the prefix.
                    try
                    {
                        // Convert the friendly name - can fail with an exception if item not found
                        strFriendlyItem = strItem.Substring(strITBLookupPath.Length + 1);
                    }
                    catch { }

                    // The item's text is the short name and its value the full path, which
                    // GetSelectedProgramPath later reads back.
                    this.cbProgram.Items.Add(new DevExpress.Web.ListEditItem(strFriendlyItem, strItem));
                }
            }
            catch (Exception oException)
            {
                ErrorLogging.ErrorReport("", oException);
            }
        }

        /// <summary>
        /// Accepts the posted combo value only when it appears in the server's program list,
        /// ignoring case; otherwise it returns "", which OverrideFile treats as no file. Loading
        /// then yields a tree of empty default rows, and a save writes nothing.
        /// </summary>
        private string GetSelectedProgramPath()
        {
            string strProgram = DRAVEVEXGlobalCore.GlobalHelpers.SafeString(this.cbProgram.Value);
            if (strProgram.Length == 0)
            {
                return strProgram;
            }

            DRAVEVEXOmniSvrCore.ServerConfiguration objServerConfiguration = new DRAVEVEXOmniSvrCore.ServerConfiguration();
            List<string> lstPrograms = objServerConfiguration.GetProgramFileList();
            return ((lstPrograms != null) && lstPrograms.Contains(strProgram, StringComparer.OrdinalIgnoreCase)) ? strProgram : "";
        }

        private void LoadTree()
        {
            try
            {
                string strProgramPath = GetSelectedProgramPath();
                OverrideFile objOverrideFile = new OverrideFile();
                objOverrideFile.LoadOverrideFile(strProgramPath);

                DataTable dtbl = objOverrideFile.CreateDataTable(strProgramPath);

                this.treeSettings.DataSource = dtbl;
                this.treeSettings.DataBind();
                // Root nodes follow the table's section order, so index 0 is Program and index 1
                // is GPSTracking. Starting the loop at 2 leaves only the GPSTracking group
                // collapsed.
                this.treeSettings.Nodes[0].Expanded = true;
                for (int intCounter = 2; intCounter < this.treeSettings.Nodes.Count; intCounter++)
                {
                    this.treeSettings.Nodes[intCounter].Expanded = true;
                }
            }
            catch (Exception oException)
            {
                ErrorLogging.ErrorReport("", oException);
            }
        }

        protected void treeSettings_CellEditorInitialize(object sender, TreeListColumnEditorEventArgs e)
        {
            bool editable = false;
            // The filter doubles single quotes so a key containing one stays a valid literal; for
            // example, a'b becomes KeyField = 'a''b'. A key with no matching row counts as not
            // editable.
            DataRow[] rows = (this.treeSettings.DataSource as DataTable).Select("KeyField = '" + (e.NodeKey ?? "").Replace("'", "''") + "'");
            if (rows.Length > 0)
            {
                editable = DRAVEVEXGlobalCore.GlobalHelpers.SafeBool(rows[0]["Editable"]);
            }

            // The key-name column is never editable, and section rows get no enabled editor at
            // all.
            if ((e.Column.FieldName == "ValueKeyField") || (!editable))
            {
                e.Editor.Enabled = false;
            }
        }

        protected void treeSettings_CommandColumnButtonInitialize(object sender, TreeListCommandColumnButtonEventArgs e)
        {
            bool editable = false;
            DataRow[] rows = (this.treeSettings.DataSource as DataTable).Select("KeyField = '" + (e.NodeKey ?? "").Replace("'", "''") + "'");
            if (rows.Length > 0)
            {
                editable = DRAVEVEXGlobalCore.GlobalHelpers.SafeBool(rows[0]["Editable"]);
            }

            // Section rows and unknown keys get no command buttons, so only key rows can be
            // edited.
            e.Visible = (editable ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False);
        }

        protected void treeSettings_HtmlDataCellPrepared(object sender, TreeListHtmlDataCellEventArgs e)
        {
            if ((e.Column.FieldName == "ValueKeyField") && (e.Level == 1))
            {
                e.Cell.Font.Bold = true;
            }
        }

        /// <summary>
        /// Saves one edited value: the section and key come from the node's SectionField and
        /// ValueKeyField, and the text from the edited ValueField.
        /// </summary>
        protected void treeSettings_NodeUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
        {
            try
            {
                string key = DRAVEVEXGlobalCore.GlobalHelpers.SafeString(e.Keys[0]);
                TreeListNode currnode = this.treeSettings.FindNodeByKeyValue(key);

                if (currnode != null)
                {
                    string strSectionField = DRAVEVEXGlobalCore.GlobalHelpers.SafeString(currnode["SectionField"]);
                    string strValueKeyField = DRAVEVEXGlobalCore.GlobalHelpers.SafeString(currnode["ValueKeyField"]);
                    string strValueField = DRAVEVEXGlobalCore.GlobalHelpers.SafeString(e.NewValues["ValueField"]);

                    string strProgramPath = GetSelectedProgramPath();
                    // A fresh load from disk is needed because the store is not kept between
                    // requests; without it, WriteOverrideFile would rewrite the file from this one
                    // value alone.
                    OverrideFile objOverrideFile = new OverrideFile();
                    objOverrideFile.LoadOverrideFile(strProgramPath);
                    objOverrideFile.SetValue(strSectionField, strValueKeyField, strValueField);
                    // A blank new value is not written, so clearing a cell removes the key from
                    // the file.
                    objOverrideFile.WriteOverrideFile(strProgramPath);
                }
            }
            catch (Exception oException)
            {
                ErrorLogging.ErrorReport("", oException);
            }

            // Prevent the tree from handling the update
            e.Cancel = true;

            // CancelEdit closes the editor, and LoadTree rebinds from the file just written, so
            // the tree shows what was actually saved.
            this.treeSettings.CancelEdit();

            LoadTree();
        }

        /// <summary>
        /// A client-side custom callback only rebuilds the tree from the current selection.
        /// </summary>
        protected void treeSettings_CustomCallback(object sender, TreeListCustomCallbackEventArgs e)
        {
            LoadTree();
        }
        #endregion
    }

    /// <summary>
    /// Edit-mode template for the key-name column: it shows the row's ValueKeyField as a plain
    /// label, so the INI key cannot be changed.
    /// </summary>
    internal class ReadOnlyTemplate : ITemplate
    {
        #region ITemplate Members

        public void InstantiateIn(Control container)
        {
            ASPxLabel lbl = new ASPxLabel();
            TreeListEditCellTemplateContainer editorContainer = (TreeListEditCellTemplateContainer)container;
            lbl.Text = DataBinder.Eval(editorContainer.DataItem, "ValueKeyField").ToString();

            container.Controls.Add(lbl);
        }

        #endregion
    }
}
