// Stand-in for the DevExpress file manager: browses the folders under a "~/" root folder, opens a
// file and uploads one, by ordinary postbacks. Called members only.
using System;
using System.IO;
using System.Web;
using System.Web.UI;

namespace DevExpress.Web
{
    public class FileManagerFile
    {
        public FileManagerFile(string fullName) { FullName = fullName; }

        /// <summary>The virtual path of the file ("~/..."), which Server.MapPath takes.</summary>
        public string FullName { get; private set; }
    }

    public class FileManagerSettings
    {
        readonly StateBag _State;

        internal FileManagerSettings(StateBag state) { _State = state; }

        public string RootFolder
        {
            get { return (string)_State["RootFolder"] ?? "~/"; }
            set { _State["RootFolder"] = value; }
        }
    }

    /// <summary>
    /// These arguments carry nothing in this stub, so a handler reads the opened file from
    /// SelectedFile. The real class also exposes the opened file through its own File property.
    /// </summary>
    public class FileManagerFileOpenedEventArgs : EventArgs { }

    public class FileManagerFileUploadEventArgs : EventArgs
    {
        public FileManagerFileUploadEventArgs(FileManagerFile file, string fileName) { File = file; FileName = fileName; }

        public FileManagerFile File { get; private set; }

        public string FileName { get; private set; }

        public bool Cancel { get; set; }

        public string ErrorText { get; set; }
    }

    public class ASPxFileManager : ASPxWebControl, IPostBackEventHandler
    {
        string _ErrorText;

        public ASPxFileManager() { Settings = new FileManagerSettings(ViewState); }

        public FileManagerSettings Settings { get; private set; }

        public FileManagerFile SelectedFile { get; private set; }

        public event EventHandler<FileManagerFileOpenedEventArgs> SelectedFileOpened;

        public event EventHandler<FileManagerFileUploadEventArgs> FileUploading;

        /// <summary>The folder shown, as a path below the root folder ("" is the root).</summary>
        string Folder
        {
            get { return (string)ViewState["Folder"] ?? ""; }
            set { ViewState["Folder"] = value; }
        }

        string VirtualPathOf(string name)
        {
            return VirtualPathUtility.AppendTrailingSlash(Settings.RootFolder) + Folder + name;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.Form.Enctype = "multipart/form-data";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string folder = Page.MapPath(VirtualPathOf(""));
            writer.Write("<div class=\"dxh\">{0}</div><ul>", Encode(VirtualPathOf("")));
            if (Folder.Length > 0)
                writer.Write("<li><a href=\"{0}\">..</a></li>", PostBackLink("up"));
            if (Directory.Exists(folder))
            {
                foreach (string path in Directory.GetDirectories(folder))
                    writer.Write("<li>[<a href=\"{0}\">{1}</a>]</li>", PostBackLink("folder:" + Path.GetFileName(path)), Encode(Path.GetFileName(path)));
                foreach (string path in Directory.GetFiles(folder))
                    writer.Write("<li><a href=\"{0}\">{1}</a></li>", PostBackLink("file:" + Path.GetFileName(path)), Encode(Path.GetFileName(path)));
            }
            writer.Write("</ul><input type=\"file\" name=\"{0}$file\" /> <input type=\"button\" value=\"Upload\" onclick=\"{1}\" /> <span class=\"dxfm-error\">{2}</span>",
                UniqueID, PostBackLink("upload").Substring("javascript:".Length), Encode(_ErrorText));
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            string name = Path.GetFileName(eventArgument.Substring(eventArgument.IndexOf(':') + 1));
            if (!IsFileName(name))
                return;
            if (eventArgument == "up")
            {
                string folder = Folder.TrimEnd('/');
                Folder = folder.Contains("/") ? folder.Substring(0, folder.LastIndexOf('/') + 1) : "";
            }
            else if (eventArgument.StartsWith("folder:"))
            {
                Folder = Folder + name + "/";
            }
            else if (eventArgument.StartsWith("file:"))
            {
                SelectedFile = new FileManagerFile(VirtualPathOf(name));
                SelectedFileOpened?.Invoke(this, new FileManagerFileOpenedEventArgs());
            }
            else if (eventArgument == "upload")
            {
                Upload(Page.Request.Files[UniqueID + "$file"]);
            }
        }

        /// <summary>"." and ".." would leave the folder shown, and so the root folder: they are no names here.</summary>
        static bool IsFileName(string name)
        {
            return name.Length > 0 && name != "." && name != "..";
        }

        /// <summary>
        /// Raises FileUploading, then saves the file unless the handler cancelled it. A file of the
        /// same name that is still there is not overwritten: the upload ends with an error text.
        /// </summary>
        void Upload(HttpPostedFile posted)
        {
            string fileName = Path.GetFileName(posted == null ? "" : posted.FileName);
            if (!IsFileName(fileName))
                return;

            FileManagerFileUploadEventArgs e = new FileManagerFileUploadEventArgs(new FileManagerFile(VirtualPathOf(fileName)), fileName);
            FileUploading?.Invoke(this, e);
            string path = Page.MapPath(e.File.FullName);
            if (!e.Cancel && File.Exists(path))
            {
                e.ErrorText = fileName + " already exists!";
            }
            else if (!e.Cancel)
            {
                posted.SaveAs(path);
            }
            _ErrorText = e.ErrorText;
        }
    }
}
