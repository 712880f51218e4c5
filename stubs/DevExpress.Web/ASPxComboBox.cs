// Stand-in for the DevExpress combo box, callback and menu controls: plain HTML, called members only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter) { Parameter = parameter; }

        public string Parameter { get; private set; }
    }

    public class CallbackEventArgs : CallbackEventArgsBase
    {
        public CallbackEventArgs(string parameter) : base(parameter) { }

        public string Result { get; set; }
    }

    public class ListEditItem
    {
        public ListEditItem(string text, object value) { Text = text; Value = value; }

        public string Text { get; set; }

        public object Value { get; set; }
    }

    public class ListEditItemCollection : List<ListEditItem>
    {
        public void Add(string text) { Add(new ListEditItem(text, text)); }
    }

    /// <summary>
    /// A select element. Its items are kept in view state; its Callback is raised by a postback to
    /// the control (__doPostBack(UniqueID, parameter)).
    /// </summary>
    public class ASPxComboBox : ASPxWebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        object _Value;

        public ListEditItemCollection Items { get; } = new ListEditItemCollection();

        public event EventHandler<CallbackEventArgsBase> Callback;

        /// <summary>The value of the item whose value reads the same as the one set or posted.</summary>
        public object Value
        {
            get
            {
                ListEditItem item = Items.Find(i => Same(i.Value, _Value));
                return item != null ? item.Value : _Value;
            }
            set { _Value = value; }
        }

        static bool Same(object a, object b)
        {
            return b != null && Convert.ToString(a) == Convert.ToString(b);
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Select; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            base.AddAttributesToRender(writer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            PostBackLink("");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (ListEditItem item in Items)
                writer.Write("<option value=\"{0}\"{1}>{2}</option>", Encode(item.Value), Same(item.Value, _Value) ? " selected=\"selected\"" : "", Encode(item.Text));
        }

        protected override object SaveViewState()
        {
            List<object> items = new List<object>();
            foreach (ListEditItem item in Items)
                items.Add(new Pair(item.Text, item.Value));
            return new Triplet(base.SaveViewState(), items.ToArray(), _Value);
        }

        protected override void LoadViewState(object savedState)
        {
            Triplet state = (Triplet)savedState;
            base.LoadViewState(state.First);
            Items.Clear();
            foreach (Pair item in (object[])state.Second)
                Items.Add(new ListEditItem((string)item.First, item.Second));
            _Value = state.Third;
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            _Value = postCollection[postDataKey];
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        /// <summary>
        /// Callback is raised here by a full page postback. In DevExpress it is raised by the
        /// client-side PerformCallback, without reloading the page.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            Callback?.Invoke(this, new CallbackEventArgsBase(eventArgument));
        }
    }

    public class CallbackClientSideEvents
    {
        /// <summary>Script function (s, e) run with e.result when the callback returns.</summary>
        public string CallbackComplete { get; set; }
    }

    /// <summary>
    /// A client callback: script calls window[ClientInstanceName].PerformCallback(parameter), the
    /// server raises Callback, and the Result goes to ClientSideEvents.CallbackComplete, or to an
    /// alert when it is not empty and no such function is set.
    /// </summary>
    public class ASPxCallback : Control, ICallbackEventHandler
    {
        string _Result;

        public string ClientInstanceName { get; set; }

        public CallbackClientSideEvents ClientSideEvents { get; } = new CallbackClientSideEvents();

        public event EventHandler<CallbackEventArgs> Callback;

        public void RaiseCallbackEvent(string eventArgument)
        {
            CallbackEventArgs e = new CallbackEventArgs(eventArgument);
            try
            {
                Callback?.Invoke(this, e);
                _Result = e.Result;
            }
            catch (Exception ex)
            {
                _Result = ex.Message;
                ASPxWebControl.RaiseCallbackError(this);
            }
        }

        public string GetCallbackResult()
        {
            return _Result ?? "";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ASPxWebControl.RegisterScript(Page);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string name = ClientInstanceName ?? ID;
            writer.Write("<script type=\"text/javascript\">window.{0}={{PerformCallback:function(arg){{{1};}},CallbackComplete:{2}}};</script>",
                name, Page.ClientScript.GetCallbackEventReference(this, "arg", "dxDone", "window." + name, "dxError", true),
                ClientSideEvents.CallbackComplete ?? "null");
        }
    }

    public class MenuItem
    {
        public string Name { get; set; }

        public string Text { get; set; }
    }

    public class MenuItemEventArgs : EventArgs
    {
        public MenuItemEventArgs(MenuItem item) { Item = item; }

        public MenuItem Item { get; private set; }
    }

    /// <summary>A row of links; each posts back its item's Name and raises ItemClick.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class ASPxMenu : ASPxWebControl, IPostBackEventHandler
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<MenuItem> Items { get; } = new List<MenuItem>();

        public event EventHandler<MenuItemEventArgs> ItemClick;

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"dxh\">");
            foreach (MenuItem item in Items)
                writer.Write("<a href=\"{0}\" style=\"color:inherit;margin-right:12px\">{1}</a>", PostBackLink(item.Name), Encode(item.Text));
            writer.Write("</div>");
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            MenuItem item = Items.Find(i => i.Name == eventArgument);
            if (item != null)
                ItemClick?.Invoke(this, new MenuItemEventArgs(item));
        }
    }
}
