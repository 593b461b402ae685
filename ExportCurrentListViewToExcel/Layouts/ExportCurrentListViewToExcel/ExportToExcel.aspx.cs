/*
 * Exports the items of a SharePoint list view to an Excel .xls workbook and hands the browser a
 * download link for it. After page processing, the page reads the list and view GUIDs from the
 * query string and runs the export inside an SPLongOperation that shows a progress page.
 * GetListViewItems runs the view's query and maps each view field's internal name to its display
 * title. BuildExcel writes a header row and one row per item with NPOI, and
 * CreateExcelFileToSharePoint stores the workbook in a document library and returns the file's
 * URL. The long operation ends with script that closes the modal dialog and points it at
 * download.aspx for that file.
 */
namespace ExportCurrentListViewToExcel.Layouts.ExportCurrentListViewToExcel {
    using System;
    using System.Web.UI;
    using System.Threading;
    using Microsoft.SharePoint;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using NPOI.HSSF.Util;
    using Microsoft.SharePoint.WebControls;
    using Microsoft.SharePoint.Utilities;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Web;

    public class ExportToExcel : LayoutsPageBase {

        /// <summary>
        /// Title of the document library that holds the exported files; CreateExcelFileToSharePoint
        /// looks it up by this title and creates it when the lookup fails.
        /// </summary>
        private readonly string m_ExcelSPLibraryTitle = "ExportToExcel";
        private readonly string m_LongOperLeadingHTML = "正在生成Excel文件...";
        private readonly string m_LongOperTrailingHTML = "正在响应您的请求. 这需要花费您一些时间.";

        #region 大批量操作的实现
        protected void Page_Load(object sender, EventArgs e) {
        }
           

        /// <summary>
        /// The export runs on every request to this page, once the base pre-render work is done.
        /// </summary>
        protected override void OnPreRenderComplete(EventArgs e) {
            base.OnPreRenderComplete(e);
            string p_ListId = Request.QueryString["listid"];
            string p_ViewId = Request.QueryString["viewid"];
            string p_SourceUrl = Request.QueryString["source"];
            this.ALongActionWithProgressIndicator(p_ListId, p_ViewId, p_SourceUrl);
        }

        /// <summary>
        /// 导出数据到Excel大批量操作演示
        /// 长操作会在页面上加入进度条
        /// 长操作开始的时候：LeadingHTML
        /// </summary>
        private void ALongActionWithProgressIndicator(string p_ListId, string p_ViewId, string p_SourceUrl) {
            try {
                // Begin sends the progress HTML to the browser; EndScript finishes the response,
                // so nothing after it in this block runs and the resulting ThreadAbortException is
                // swallowed below.
                using (SPLongOperation performLong = new SPLongOperation(Page)) {
                    performLong.LeadingHTML = this.m_LongOperLeadingHTML;
                    performLong.TrailingHTML = this.m_LongOperTrailingHTML;
                    performLong.Begin();
                    string excelWorkBook = GetListViewItems(p_ListId, p_ViewId);
                    // The file URL returned by CreateExcelFileToSharePoint is relative to the web,
                    // for example "ExportToExcel/Tasks.xls", so it is URL-encoded and appended to
                    // the web URL's download page.
                    string locationToGo = this.Web.Url + "/_layouts/download.aspx?sourceurl=" + SPEncode.UrlEncode(excelWorkBook) + "&FldUrl=";
                    //取消模态窗口，如果这样使用，不会出问提示“要离开此页吗？”
                    performLong.EndScript("window.frameElement.commonModalDialogClose(1, '" + locationToGo + "');");
                }
            } catch (ThreadAbortException) {
                // 重定向会跑到这里，忽略
            } catch (Exception ex) {
                // Any other failure lands here, including a missing or malformed listid or viewid,
                // since new Guid throws on those.
                SPUtility.TransferToErrorPage(ex.ToString());
            }
        }

        /// <summary>
        /// 取得视图项
        /// </summary>
        /// <param name="p_ListId">List Id</param>
        /// <param name="p_ViewId">View Id</param>
        /// <returns></returns>
        private string GetListViewItems(string p_ListId, string p_ViewId) {
            Hashtable fieldLists = new Hashtable();
            ArrayList fieldTitleLists = new ArrayList();
            SPList list = this.Web.Lists[new Guid(p_ListId)];
            SPView view = list.Views[new Guid(p_ViewId)];
            SPQuery queryObject = new SPQuery();
            // Only the view's CAML filter and sort are copied; the column set is trimmed
            // afterwards in BuildExcel against the view's fields.
            queryObject.Query = view.Query;
            // 得到用户定制的列视图的数据
            SPListItemCollection items = list.GetItems(queryObject);
            // 列出自定义列视图中显示的列名称
            foreach (string fieldName in view.ViewFields) {
                fieldTitleLists.Add(fieldName);
                SPField currentField = list.Fields.GetFieldByInternalName(fieldName);
                fieldLists.Add(fieldName, currentField.Title);
            }
            DataTable resultTable = items.GetDataTable();
            return BuildExcel(fieldLists, list.Title, view.Title, fieldTitleLists, resultTable);
        }
        #endregion

        #region 导出Excel

        private string BuildExcel(Hashtable p_FieldLists, string p_ListTitle, string p_ViewTitle, ArrayList p_FieldTitleLists, 
            DataTable p_ItemsData) {

            #region 创建Workbook
            HSSFWorkbook workbook = new HSSFWorkbook();
            CellStyle headerStyle = this.SetHeaderStyle(workbook);
            CellStyle bodyStyle = this.SetBodyStyle(workbook);
            #endregion

            #region 创建Sheet
            Sheet sheet1 = workbook.CreateSheet(p_ViewTitle);

            #region 存储表头
            Row headerRow = sheet1.CreateRow(0);

            // Data-table columns not in the view are removed, and i is decremented so the column
            // that shifts into slot i is checked next. Example: columns [ID, Title], view shows
            // Title: ID is removed at i=0, then Title, now at 0, gets header cell 0. Cells
            // therefore follow the data table's column order, not the view's.
            for (int i = 0; i < p_ItemsData.Columns.Count; i++) {
                if (p_FieldTitleLists.Contains(p_ItemsData.Columns[i].ColumnName)) {
                    string fieldName = p_FieldLists[p_ItemsData.Columns[i].ColumnName].ToString();
                    Cell headerCell = headerRow.CreateCell(i);
                    headerCell.SetCellValue(fieldName);
                    headerCell.CellStyle = headerStyle;
                    // NPOI widths are in 1/256 of a character, so the character count from
                    // SetColumnWidth is multiplied by 256.
                    sheet1.SetColumnWidth(i, this.SetColumnWidth(fieldName) * 256);
                } else {
                    p_ItemsData.Columns.Remove(p_ItemsData.Columns[i].ColumnName);
                    i--;
                }
            }
            #endregion

            #region 存储正文
            int rowCount = p_ItemsData.Rows.Count;

            // Sheet row j+1 holds item j, below the header in row 0; every value is written as
            // text through ToString, so numbers and dates arrive as strings.
            for (int j = 0; j < rowCount; j++) {
                Row row = sheet1.CreateRow(j + 1);

                for (int k = 0; k < p_ItemsData.Columns.Count; k++) {
                    Cell cell = row.CreateCell(k);
                    cell.CellStyle = bodyStyle;
                    cell.SetCellValue(p_ItemsData.Rows[j][k].ToString());
                }
            }
            #endregion

            #endregion

            // The list title becomes the file name, so a later export of the same list replaces
            // the earlier file.
            return this.CreateExcelFileToSharePoint(workbook, p_ListTitle);
        }
        #endregion

        #region 为SharePoint创建Excel文件
        /// <summary>
        /// 为SharePoint创建Excel文件
        /// </summary>
        /// <param name="p_ExcelWorkBook"></param>
        /// <param name="p_fileName"></param>
        /// <returns></returns>
        private string CreateExcelFileToSharePoint(HSSFWorkbook p_ExcelWorkBook, string p_fileName) {
            MemoryStream fileMemoryStream = new MemoryStream();
            p_ExcelWorkBook.Write(fileMemoryStream);
            // The stream is rewound after Write so Files.Add reads the workbook from its first
            // byte.
            fileMemoryStream.Position = 0;
            string fileTitle = string.Format("{0}.xls", p_fileName);
            this.Web.AllowUnsafeUpdates = true;
            SPFile spFile;
            SPList xlsxList;

            try {
                // The indexer throws when no list has this title; the catch then creates it as a
                // document library and fetches it by the returned GUID.
                xlsxList = this.Web.Lists[this.m_ExcelSPLibraryTitle];
            } catch {
                Guid guid = this.Web.Lists.Add(this.m_ExcelSPLibraryTitle, "", SPListTemplateType.DocumentLibrary);
                xlsxList = this.Web.Lists[guid];
            }

            string url = xlsxList.RootFolder.Url;
            SPFolder folder = this.Web.GetFolder(url);

            //// 文件存在，将被替换
            spFile = folder.Files.Add(fileTitle, fileMemoryStream, true);
            this.Web.AllowUnsafeUpdates = false;
            return spFile.Url;
        }
        #endregion

        #region 单元格样式辅助方法
        private CellStyle SetHeaderStyle(HSSFWorkbook p_workbook) {
            CellStyle cellStyle = p_workbook.CreateCellStyle();
            NPOI.SS.UserModel.Font fontStyle = p_workbook.CreateFont();
            cellStyle.Alignment = HorizontalAlignment.CENTER;
            fontStyle.Boldweight = (short)FontBoldWeight.BOLD;
            cellStyle.SetFont(fontStyle);
            cellStyle.BorderBottom = CellBorderType.THIN;
            cellStyle.BorderLeft = CellBorderType.THIN;
            cellStyle.BorderRight = CellBorderType.THIN;
            cellStyle.BorderTop = CellBorderType.THIN;
            cellStyle.FillForegroundColor = HSSFColor.RED.index; //Red
            // The red foreground colour only shows because the fill pattern is solid.
            cellStyle.FillPattern = FillPatternType.SOLID_FOREGROUND;
            return cellStyle;
        }

        private CellStyle SetBodyStyle(HSSFWorkbook p_workbook) {
            CellStyle cellStyle = p_workbook.CreateCellStyle();
            cellStyle.BorderBottom = CellBorderType.THIN;
            cellStyle.BorderLeft = CellBorderType.THIN;
            cellStyle.BorderRight = CellBorderType.THIN;
            cellStyle.BorderTop = CellBorderType.THIN;
            return cellStyle;
        }

        private int SetColumnWidth(string p_fieldName) {
            // Width in characters from the title length, for example "Title": (2*5+1)*3 = 33
            // characters, 8448 NPOI units.
            return (2 * p_fieldName.Length + 1) * 3;
        }
        #endregion
    }
}
