// Stand-in for the DevExpress ASP.NET controls (assembly DevExpress.Web). These are plain server
// controls that render plain HTML, built on System.Web's own controls where one fits, with only the
// members that the site calls or its markup sets. Callbacks of the combo box, grid, tree and file
// manager are ordinary postbacks; ASPxCallback uses ASP.NET's own client callbacks.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public class ASPxWebControl : WebControl
    {
        const string Script =
            "function dxTab(id,i){document.getElementById(id+'_s').value=i;" +
            "for(var t=0,p;(p=document.getElementById(id+'_t'+t));t++){p.style.display=t==i?'':'none';" +
            "document.getElementById(id+'_h'+t).style.fontWeight=t==i?'bold':'';}}" +
            "function dxPopup(id,show){document.getElementById(id).style.display=show?'block':'none';}" +
            "function dxDone(r,s){if(s.CallbackComplete)s.CallbackComplete(s,{result:r});else if(r)alert(r);}" +
            "function dxError(m){alert(m);}";

        /// <summary>The theme that every control renders as the CSS class dx-[theme].</summary>
        public static string GlobalTheme { get; set; }

        /// <summary>Raised when the handler of a callback throws.</summary>
        public static event EventHandler CallbackError;

        internal static void RaiseCallbackError(object sender)
        {
            CallbackError?.Invoke(sender, EventArgs.Empty);
        }

        internal static void RegisterScript(Page page)
        {
            page.ClientScript.RegisterClientScriptBlock(typeof(ASPxWebControl), "dx", Script, true);
        }

        /// <summary>
        /// Adds the theme class to a control before it renders; the first control of a request also
        /// writes the colours of the theme, so that each theme looks different.
        /// </summary>
        internal static void RenderTheme(WebControl control, HtmlTextWriter writer)
        {
            string theme = GlobalTheme ?? "";
            control.CssClass = (control.CssClass + " dx-" + theme).Trim();
            HttpContext context = HttpContext.Current;
            if (context != null && context.Items["dxTheme"] == null)
            {
                context.Items["dxTheme"] = theme;
                int hue = 0;
                foreach (char c in theme)
                    hue = (hue * 31 + c) % 360;
                writer.Write("<style>.dx-{0}{{border:1px solid hsl({1},55%,40%)}}.dx-{0} .dxh{{background:hsl({1},55%,40%);color:#fff;padding:2px 6px}}</style>", theme, hue);
            }
        }

        internal string PostBackLink(string argument)
        {
            return Page.ClientScript.GetPostBackClientHyperlink(this, argument);
        }

        internal static string Encode(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            RegisterScript(Page);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            RenderTheme(this, writer);
            base.Render(writer);
        }
    }

    public class ASPxLabel : Label
    {
        protected override void Render(HtmlTextWriter writer) { ASPxWebControl.RenderTheme(this, writer); base.Render(writer); }
    }

    public class ASPxTextBox : TextBox
    {
        protected override void Render(HtmlTextWriter writer) { ASPxWebControl.RenderTheme(this, writer); base.Render(writer); }
    }

    public class ASPxMemo : ASPxTextBox
    {
        public ASPxMemo() { TextMode = TextBoxMode.MultiLine; }

        /// <summary>Writes the text right after the tag, so that no indentation shows in it.</summary>
        protected override void Render(HtmlTextWriter writer)
        {
            ASPxWebControl.RenderTheme(this, writer);
            AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
            writer.Write(HttpUtility.HtmlEncode(Text));
            writer.RenderEndTag();
        }
    }

    public class ASPxCheckBox : CheckBox
    {
        protected override void Render(HtmlTextWriter writer) { ASPxWebControl.RenderTheme(this, writer); base.Render(writer); }
    }

    public class ASPxButton : Button
    {
        protected override void Render(HtmlTextWriter writer) { ASPxWebControl.RenderTheme(this, writer); base.Render(writer); }
    }

    public class ASPxRoundPanel : Panel
    {
        public string HeaderText { get { return GroupingText; } set { GroupingText = value; } }

        protected override void Render(HtmlTextWriter writer) { ASPxWebControl.RenderTheme(this, writer); base.Render(writer); }
    }

    public class PanelContent : Panel { }

    public class ASPxSplitter : Panel
    {
        protected override void Render(HtmlTextWriter writer) { ASPxWebControl.RenderTheme(this, writer); base.Render(writer); }
    }

    public class SplitterContentControl : Panel { }

    public class ASPxFormLayout : Panel
    {
        protected override void Render(HtmlTextWriter writer) { ASPxWebControl.RenderTheme(this, writer); base.Render(writer); }
    }

    /// <summary>One item of a form layout: its caption, then its controls.</summary>
    public class LayoutItemNestedControlContainer : Panel
    {
        public string Caption { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<label>" + ASPxWebControl.Encode(Caption) + "</label> ");
            base.RenderContents(writer);
        }
    }

    /// <summary>A panel that stays hidden until script calls dxPopup(its client id, true).</summary>
    public class ASPxPopupControl : Panel
    {
        public string HeaderText { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            Style["display"] = "none";
            Style["position"] = "fixed";
            Style["top"] = "10%";
            Style["left"] = "30%";
            Style["background"] = "#fff";
            ASPxWebControl.RenderTheme(this, writer);
            base.Render(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"dxh\">" + ASPxWebControl.Encode(HeaderText) +
                " <a href=\"javascript:dxPopup('" + ClientID + "',false)\">[x]</a></div>");
            base.RenderContents(writer);
        }
    }

    public class ASPxLoadingPanel : ASPxWebControl { }

    public class ASPxGlobalEvents : Control { }

    /// <summary>A tab of a page control; Text is its caption.</summary>
    public class ContentControl : Panel
    {
        public string Text { get; set; }
    }

    /// <summary>Tabs switched in the browser; the shown tab is posted back and kept.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class ASPxPageControl : ASPxWebControl, IPostBackDataHandler
    {
        public int ActiveTabIndex
        {
            get { return (int)(ViewState["ActiveTabIndex"] ?? 0); }
            set { ViewState["ActiveTabIndex"] = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            List<ContentControl> tabs = new List<ContentControl>();
            foreach (Control control in Controls)
                if (control is ContentControl)
                    tabs.Add((ContentControl)control);

            writer.Write("<input type=\"hidden\" name=\"{0}\" id=\"{1}_s\" value=\"{2}\" /><div class=\"dxh\">", UniqueID, ClientID, ActiveTabIndex);
            for (int i = 0; i < tabs.Count; i++)
                writer.Write("<a id=\"{0}_h{1}\" href=\"javascript:dxTab('{0}',{1})\" style=\"color:inherit;margin-right:12px{3}\">{2}</a>",
                    ClientID, i, Encode(tabs[i].Text), i == ActiveTabIndex ? ";font-weight:bold" : "");
            writer.Write("</div>");
            for (int i = 0; i < tabs.Count; i++)
            {
                writer.Write("<div id=\"{0}_t{1}\"{2}>", ClientID, i, i == ActiveTabIndex ? "" : " style=\"display:none\"");
                tabs[i].RenderControl(writer);
                writer.Write("</div>");
            }
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            int index;
            if (int.TryParse(postCollection[postDataKey], out index))
                ActiveTabIndex = index;
            return false;
        }

        public void RaisePostDataChangedEvent() { }
    }
}
