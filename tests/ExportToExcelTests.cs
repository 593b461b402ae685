/*
 * Runs the example host as its own Mono process against a fresh copy of the sample farm, then
 * checks the text it prints, the workbook it writes into the farm and the lists left in web.xml.
 */
using System.IO;
using Xunit;

public class ExportToExcelTests {
    // The example runs from its own folder, which is its web root.
    private static readonly string Example = Path.Combine(ProgramTests.Bin.Replace(Path.Combine("tests", "bin"), Path.Combine("ExportCurrentListViewToExcel", "example", "bin")), "ExportToExcelExample.exe");

    [Fact]
    public void StoresTheViewInTheLibraryAndClosesTheDialog() {
        string farm = ProgramTests.CopyFarm();
        string query = "listid=9b1f3c64-2d8a-4e57-b0c3-7a4e5f6d1b02&viewid=c3e8a1d5-6f2b-4a9c-8d7e-0b5f4a3c2d03&source=http://127.0.0.1/excel";
        string response = ProgramTests.Run(farm, Example, "\"" + query + "\"");
        Assert.StartsWith("正在生成Excel文件...正在响应您的请求. 这需要花费您一些时间.", response);
        Assert.EndsWith("commonModalDialogClose(1, 'http://127.0.0.1/excel/_layouts/download.aspx?sourceurl=ExportToExcel%2f%e4%bb%bb%e5%8a%a1.xls&FldUrl=');</script>", response);
        ProgramTests.AssertViewExported(farm, Path.Combine(farm, "excel", "ExportToExcel", "任务.xls"));
        // The next request reuses the library.
        ProgramTests.Run(farm, Example, "\"" + query + "\"");
        Assert.Single(ProgramTests.List(farm, "ExportToExcel").Parent.Elements("list"), l => (string)l.Attribute("title") == "ExportToExcel");
    }

    [Fact]
    public void AListIdThatIsNoGuidEndsInTheErrorPage() {
        string response = ProgramTests.Run(ProgramTests.CopyFarm(), Example, "\"listid=nope&viewid=x&source=y\"");
        // The exception's text appears inside the stub's error page, and the process still exits
        // with 0, which Run asserts.
        Assert.Contains("<h1>Error</h1><pre>System.FormatException", response);
    }
}
