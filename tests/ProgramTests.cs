using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

public class ProgramTests {
    internal static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

    // A copy of the sample site, so that each test starts from it.
    internal static string CopyFarm() {
        string farm = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(farm, "excel"));
        File.Copy(Path.Combine(Bin, "farm", "excel", "web.xml"), Path.Combine(farm, "excel", "web.xml"));
        return farm;
    }

    // Runs a program as its users do: under Mono, in the farm's folder, standard input closed.
    internal static string Run(string farm, string program, string arguments) {
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + program + "\" " + arguments) {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = farm
        };
        start.EnvironmentVariables["SHAREPOINT_FARM"] = farm;
        using (Process process = Process.Start(start)) {
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }
    }

    internal static XElement List(string farm, string title) {
        return XDocument.Load(Path.Combine(farm, "excel", "web.xml")).Root.Elements("list").Single(l => (string)l.Attribute("title") == title);
    }

    // The first sheet's rows, as the text of their cells.
    internal static string[][] ReadSheet(string path) {
        using (FileStream file = File.OpenRead(path)) {
            ISheet sheet = new HSSFWorkbook(file).GetSheetAt(0);
            return Enumerable.Range(0, sheet.LastRowNum + 1).Select(r => sheet.GetRow(r).Cells.Select(c => c.StringCellValue).ToArray()).ToArray();
        }
    }

    // The view "我的任务" of the list "任务" shows Title, Status and DueDate, not Body, which stands before Status.
    internal static void AssertViewExported(string farm, string path) {
        string[][] rows = ReadSheet(path);
        Assert.Equal(new[] { "标题", "状态", "截止日期" }, rows[0]);
        Assert.Equal(List(farm, "任务").Elements("item").Select(i => new[] { "Title", "Status", "DueDate" }.Select(f => (string)i.Attribute(f)).ToArray()), rows.Skip(1));
    }

    [Fact]
    public void ExportsTheViewToTestXls() {
        string farm = CopyFarm();
        Run(farm, Path.Combine(Bin, "SharePointConsoleApplication1.exe"), "export");
        AssertViewExported(farm, Path.Combine(farm, "test.xls"));
    }

    [Fact]
    public void AddsTheItemsToTheListExcel() {
        string farm = CopyFarm();
        Run(farm, Path.Combine(Bin, "SharePointConsoleApplication1.exe"), "");
        string[] titles = List(farm, "Excel").Elements("item").Select(i => (string)i.Attribute("Title")).ToArray();
        Assert.Equal(Enumerable.Range(5000, 95000).Select(x => "我的任务" + x), titles);
    }
}
