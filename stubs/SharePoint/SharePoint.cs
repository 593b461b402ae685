// Stand-in for SharePoint Server, not SharePoint itself: only the members that this solution calls.
// A farm is a folder (setting SHAREPOINT_FARM, by default "farm" beside the program, which the build
// fills with the sample site); a web is the folder named by its URL's path, the host ignored. Its
// lists, fields, views and items live in its web.xml, a document library's files in a folder beside it.
// A CAML query is carried, not evaluated: GetItems gives all the list's items.

namespace Microsoft.SharePoint {
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Web.UI;
    using System.Xml.Linq;

    public enum SPListTemplateType { DocumentLibrary = 101 }

    public class SPSite : IDisposable {
        private readonly string m_Url;

        public SPSite(string requestUrl) {
            m_Url = requestUrl.TrimEnd('/');
        }

        public SPWeb OpenWeb() {
            return new SPWeb(m_Url);
        }

        /// <summary>
        /// Does nothing here, while SharePoint's releases the site collection's resources.
        /// </summary>
        public void Dispose() {
        }
    }

    public class SPWeb : IDisposable {
        private readonly string m_Folder;
        private readonly XDocument m_Document;

        internal SPWeb(string url) {
            Url = url;
            string farm = Environment.GetEnvironmentVariable("SHAREPOINT_FARM") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "farm");
            m_Folder = Path.Combine(farm, Uri.UnescapeDataString(new Uri(url).AbsolutePath).Trim('/'));
            m_Document = XDocument.Load(Path.Combine(m_Folder, "web.xml"));
            Lists = new SPListCollection(this, m_Document.Root);
        }

        public string Url { get; private set; }
        public bool AllowUnsafeUpdates { get; set; }
        public SPListCollection Lists { get; private set; }

        public SPFolder GetFolder(string strUrl) {
            return new SPFolder(Path.Combine(m_Folder, strUrl), strUrl);
        }

        /// <summary>
        /// Saves every change to web.xml at once. SharePoint's Dispose only frees resources, since
        /// there lists and items are stored by their own Add and Update calls.
        /// </summary>
        public void Dispose() {
            m_Document.Save(Path.Combine(m_Folder, "web.xml"));
        }

        // The element whose attribute has the value; none is an ArgumentException, as SharePoint's indexers give.
        internal static XElement Find(XElement parent, string name, string attribute, object value) {
            XElement found = parent.Elements(name).FirstOrDefault(e => string.Equals((string)e.Attribute(attribute), value.ToString(), StringComparison.OrdinalIgnoreCase));
            if (found == null) {
                throw new ArgumentException(string.Format("No {0} with {1} \"{2}\".", name, attribute, value));
            }
            return found;
        }
    }

    public class SPListCollection {
        private readonly SPWeb m_Web;
        private readonly XElement m_Element;

        internal SPListCollection(SPWeb web, XElement element) {
            m_Web = web;
            m_Element = element;
        }

        public SPList this[string strListName] { get { return new SPList(m_Web, SPWeb.Find(m_Element, "list", "title", strListName)); } }
        public SPList this[Guid uniqueID] { get { return new SPList(m_Web, SPWeb.Find(m_Element, "list", "id", uniqueID)); } }

        /// <summary>
        /// A title already in use gives a second list here, where SharePoint throws an SPException.
        /// </summary>
        public Guid Add(string strTitle, string strDescription, SPListTemplateType templateType) {
            Guid id = Guid.NewGuid();
            m_Element.Add(new XElement("list", new XAttribute("id", id), new XAttribute("title", strTitle),
                new XAttribute("description", strDescription), new XAttribute("template", templateType)));
            return id;
        }
    }

    public class SPList {
        private readonly SPWeb m_Web;
        private readonly XElement m_Element;

        internal SPList(SPWeb web, XElement element) {
            m_Web = web;
            m_Element = element;
        }

        public string Title { get { return (string)m_Element.Attribute("title"); } }
        public SPFieldCollection Fields { get { return new SPFieldCollection(m_Element); } }
        public SPViewCollection Views { get { return new SPViewCollection(m_Element); } }
        public SPListItemCollection Items { get { return new SPListItemCollection(m_Element); } }
        public SPFolder RootFolder { get { return m_Web.GetFolder(Title); } }

        public SPListItemCollection GetItems(SPQuery query) {
            return Items;
        }

        /// <summary>
        /// The view's fields, filter and row limit are ignored too, while SharePoint applies them.
        /// </summary>
        public SPListItemCollection GetItems(SPView view) {
            return Items;
        }
    }

    public class SPField {
        internal SPField(XElement element) {
            InternalName = (string)element.Attribute("name");
            Title = (string)element.Attribute("title");
        }

        internal string InternalName { get; private set; }
        public string Title { get; private set; }
    }

    public class SPFieldCollection {
        private readonly XElement m_List;

        internal SPFieldCollection(XElement list) {
            m_List = list;
        }

        public SPField GetFieldByInternalName(string strName) {
            return new SPField(SPWeb.Find(m_List, "field", "name", strName));
        }

        // A field by its internal name or its display title.
        internal SPField GetField(string strName) {
            XElement field = m_List.Elements("field").FirstOrDefault(e => (string)e.Attribute("title") == strName);
            return field != null ? new SPField(field) : GetFieldByInternalName(strName);
        }

        internal string[] InternalNames { get { return m_List.Elements("field").Select(e => (string)e.Attribute("name")).ToArray(); } }
    }

    public class SPView {
        private readonly XElement m_Element;

        internal SPView(XElement element) {
            m_Element = element;
        }

        public string Title { get { return (string)m_Element.Attribute("title"); } }
        public string Query { get { return (string)m_Element.Attribute("query"); } }
        public string[] ViewFields { get { return ((string)m_Element.Attribute("fields")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); } }
    }

    public class SPViewCollection {
        private readonly XElement m_List;

        internal SPViewCollection(XElement list) {
            m_List = list;
        }

        public SPView this[string strViewName] { get { return new SPView(SPWeb.Find(m_List, "view", "title", strViewName)); } }
        public SPView this[Guid guid] { get { return new SPView(SPWeb.Find(m_List, "view", "id", guid)); } }
    }

    public class SPQuery {
        public string Query { get; set; }
    }

    public class SPListItem {
        private readonly XElement m_List;
        private readonly XElement m_Element = new XElement("item");

        internal SPListItem(XElement list) {
            m_List = list;
        }

        public object this[string fieldName] {
            set { m_Element.SetAttributeValue(new SPFieldCollection(m_List).GetField(fieldName).InternalName, value); }
        }

        // Adds a new item to the list; the web's file is written when the web is disposed.
        public void Update() {
            if (m_Element.Parent == null) {
                m_List.Add(m_Element);
            }
        }
    }

    public class SPListItemCollection {
        private readonly XElement m_List;

        internal SPListItemCollection(XElement list) {
            m_List = list;
        }

        public SPListItem Add() {
            return new SPListItem(m_List);
        }

        /// <summary>
        /// A list with no items gives an empty table with its columns here, where SharePoint gives
        /// null.
        /// </summary>
        public DataTable GetDataTable() {
            string[] names = new SPFieldCollection(m_List).InternalNames;
            DataTable table = new DataTable();
            foreach (string name in names) {
                table.Columns.Add(name);
            }
            foreach (XElement item in m_List.Elements("item")) {
                table.Rows.Add(names.Select(name => (object)(string)item.Attribute(name)).ToArray());
            }
            return table;
        }
    }

    public class SPFolder {
        private readonly string m_Path;

        internal SPFolder(string path, string url) {
            m_Path = path;
            Url = url;
        }

        public string Url { get; private set; }
        public SPFileCollection Files { get { return new SPFileCollection(this, m_Path); } }
    }

    public class SPFileCollection {
        private readonly SPFolder m_Folder;
        private readonly string m_Path;

        internal SPFileCollection(SPFolder folder, string path) {
            m_Folder = folder;
            m_Path = path;
        }

        // Writes the stream from where it stands.
        public SPFile Add(string urlOfFile, Stream file, bool overwrite) {
            Directory.CreateDirectory(m_Path);
            using (FileStream target = new FileStream(Path.Combine(m_Path, urlOfFile), overwrite ? FileMode.Create : FileMode.CreateNew)) {
                file.CopyTo(target);
            }
            return new SPFile(m_Folder.Url + "/" + urlOfFile);
        }
    }

    public class SPFile {
        internal SPFile(string url) {
            Url = url;
        }

        public string Url { get; private set; }
    }

    public class SPLongOperation : IDisposable {
        private readonly Page m_Page;

        public SPLongOperation(Page page) {
            m_Page = page;
        }

        public string LeadingHTML { get; set; }
        public string TrailingHTML { get; set; }

        public void Begin() {
            m_Page.Response.Write(LeadingHTML);
            m_Page.Response.Write(TrailingHTML);
            m_Page.Response.Flush();
        }

        public void EndScript(string strScript) {
            m_Page.Response.Write("<script type=\"text/javascript\">" + strScript + "</script>");
            m_Page.Response.End();
        }

        public void Dispose() {
        }
    }
}

namespace Microsoft.SharePoint.WebControls {
    using System.Web.UI;

    public class LayoutsPageBase : Page {
        private SPWeb m_Web;

        // The web at the request URL's part before "/_layouts/", opened once per request.
        public SPWeb Web {
            get {
                if (m_Web == null) {
                    string url = Request.Url.ToString();
                    m_Web = new SPSite(url.Substring(0, url.IndexOf("/_layouts/"))).OpenWeb();
                }
                return m_Web;
            }
        }

        /// <summary>
        /// Disposing also saves web.xml here. SharePoint's LayoutsPageBase hands out the context's
        /// web and never disposes it.
        /// </summary>
        protected override void OnUnload(System.EventArgs e) {
            if (m_Web != null) {
                m_Web.Dispose();
            }
            base.OnUnload(e);
        }
    }
}

namespace Microsoft.SharePoint.Utilities {
    using System.Web;

    public static class SPEncode {
        public static string UrlEncode(string urlToEncode) {
            return HttpUtility.UrlEncode(urlToEncode);
        }
    }

    public static class SPUtility {
        /// <summary>
        /// Writes a small error page into the response and ends it, where SharePoint transfers the
        /// request to its own error page.
        /// </summary>
        public static void TransferToErrorPage(string message) {
            HttpResponse response = HttpContext.Current.Response;
            response.Write("<html><head><title>Error</title></head><body><h1>Error</h1><pre>" + HttpUtility.HtmlEncode(message) + "</pre></body></html>");
            response.End();
        }
    }
}
