// Example host, not SharePoint: it does SharePoint's part for the layouts page and no more. Its own folder
// is the web root; it hosts ASP.NET there for the virtual directory of the page, runs one request for
// ExportToExcel.aspx with the query string given on its command line, and prints the response.
namespace ExportToExcelExample {
    using System;
    using System.IO;
    using System.Web;
    using System.Web.Hosting;

    public class Host : MarshalByRefObject {
        public void ProcessRequest(string page, string query, TextWriter output) {
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, output));
        }
    }

    class Program {
        static void Main(string[] args) {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            string bin = Directory.CreateDirectory(Path.Combine(root, "bin")).FullName;
            foreach (string assembly in Directory.GetFiles(root, "*.*")) {
                if (assembly.EndsWith(".dll") || assembly.EndsWith(".exe")) {
                    File.Copy(assembly, Path.Combine(bin, Path.GetFileName(assembly)), true);
                }
            }
            Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/excel/_layouts/ExportCurrentListViewToExcel", root);
            host.ProcessRequest("ExportToExcel.aspx", args[0], Console.Out);
            Console.Out.Flush();
        }
    }
}
