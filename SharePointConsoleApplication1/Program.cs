/*
 * Either fills a SharePoint list with numbered items or exports a list view's rows to an .xls
 * workbook, depending on the first command-line argument. For export, the view's internal field
 * names are collected and mapped to display titles. The items returned for the view become a
 * DataTable, and columns not in the view are dropped while the header row is written. Each
 * DataTable row then becomes a bordered sheet row, and the workbook is saved to test.xls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.SharePoint;
using System.Data;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
namespace SharePointConsoleApplication1
{
    class Program
    {
        static void Main(string[] args)
        {
            // Any other first argument, or none at all, runs the item-adding path.
            if (args.Length > 0 && args[0] == "export")
                ExportViewToExcel();
            else
                Additems();
        }

        private static void Additems()
        {
            using (SPSite oSite = new SPSite("http://sharepoint.example/excel"))
            {
                using (SPWeb oWeb = oSite.OpenWeb())
                {
                    SPList oList = oWeb.Lists["Excel"];

                    // Creates 95,000 items numbered 5000 through 99999, each saved with its own
                    // Update call.
                    for (int x = 5000; x < 100000; x++)
                    { 
                     
                      SPListItem oListItem = oList.Items.Add();

                      oListItem["标题"] = "我的任务"+x;
                      oListItem.Update();
                    }
                }
            }
            // Blocks on console input before returning, so the window stays open.
            Console.Read();
        }
        private static void ExportViewToExcel() 
        { 
        
          using (SPSite oSite = new SPSite("http://sharepoint.example/excel"))
            {
                using (SPWeb oWeb = oSite.OpenWeb())
                {
                    // Maps each view field's internal name to its display title; Hashtable.Add
                    // throws on a duplicate key, so a field listed twice in the view would stop
                    // the export here.
                    Hashtable hsMapList = new Hashtable();
                    SPList oList = oWeb.Lists["任务"];
                    //视图
                    SPView oView = oList.Views["我的任务"];

                    //得到列表中的数据集
                    SPListItemCollection oListItemCol = oList.GetItems(oView);

                    //视图中出现的字段名称链表
                    ArrayList lstViewFieldName = new ArrayList();

                    //Gets the list of the names (as string) of the fields that are currently used in the view.变量视图中出现的字段名称
                    foreach (string viewField in oView.ViewFields)
                    {
                        lstViewFieldName.Add(viewField);
                        SPField oField = oList.Fields.GetFieldByInternalName(viewField);
                        hsMapList.Add(viewField, oField.Title);
                    }

                    //把得到的列表数据集转换成DataTable
                    System.Data.DataTable oDataTable = oListItemCol.GetDataTable();
          


                    #region NPOI
                    HSSFWorkbook wb = new HSSFWorkbook();
                    NPOI.SS.UserModel.CellStyle headerStyle = SetHeaderStyle(wb);
                    NPOI.SS.UserModel.CellStyle bodyStyle = SetBodyStyle(wb);
                    NPOI.SS.UserModel.Sheet sheet = wb.CreateSheet("new sheet");
                    NPOI.SS.UserModel.Row headerRow = sheet.CreateRow(0);//创建第一行
                 

                    // The column count is reread on each pass because columns are removed inside
                    // the loop.
                    for (int i = 0; i < oDataTable.Columns.Count; i++)
                    {
                        //录入header
                        if (lstViewFieldName.Contains(oDataTable.Columns[i].ColumnName))
                        {//视图中存在列名
                            string strColumnName = hsMapList[oDataTable.Columns[i].ColumnName].ToString();//列头字段名称
                            // Header cells use the DataTable index, which stays aligned with the
                            // body cells because only later columns are ever removed.
                            NPOI.SS.UserModel.Cell headerCell = headerRow.CreateCell(i);//创建一个列(类似于Excel中的一个表格)
                            headerCell.SetCellValue(strColumnName);//裁剪列名（把视图中的一列字段显示为report中此列的表头)
                            headerCell.CellStyle = headerStyle;

                            // NPOI widths are in 1/256 of a character, hence the scaling.
                            sheet.SetColumnWidth(i,SetColumnWidth(strColumnName)*256);
                        }
                        else
                        {//视图中列不存在列名
                            // Removing a column shifts the later ones left, so i-- makes the next
                            // pass check the same index again. With columns A, B, C and B not in
                            // the view, B is removed at i=1, C moves to index 1 and is checked
                            // next.
                            oDataTable.Columns.Remove(oDataTable.Columns[i].ColumnName);
                            i--;
                        }
                    }
                    //赋值
                    for (int i = 0; i < oDataTable.Rows.Count; i++)
                    {
                        // Row 0 holds the headers, so data row i goes to sheet row i+1.
                        NPOI.SS.UserModel.Row dataRow = sheet.CreateRow(i + 1);
                        for (int j = 0; j < oDataTable.Columns.Count; j++)
                        {
                            NPOI.SS.UserModel.Cell bodyCell = dataRow.CreateCell(j);
                            bodyCell.CellStyle = bodyStyle;
                            // Every value is written as text through ToString, so numbers and
                            // dates become strings, and DBNull becomes an empty cell.
                            bodyCell.SetCellValue(oDataTable.Rows[i][j].ToString());
                        }
                    }
                    // The relative path resolves against the working directory, and
                    // FileMode.Create overwrites any existing file.
                    FileStream fs = new FileStream("test.xls", FileMode.Create);
                    wb.Write(fs);
                    fs.Close();
                    #endregion

                }

            }
          
         
        }
        static NPOI.SS.UserModel.CellStyle SetHeaderStyle(HSSFWorkbook p_workbook)
        {
            NPOI.SS.UserModel.CellStyle headerStyle = p_workbook.CreateCellStyle();
            NPOI.SS.UserModel.Font headerFont = p_workbook.CreateFont();
            headerStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.CENTER;
            headerFont.Boldweight = (short)NPOI.SS.UserModel.FontBoldWeight.BOLD;
            headerStyle.SetFont(headerFont);
            headerStyle.BorderBottom = NPOI.SS.UserModel.CellBorderType.THIN;
            headerStyle.BorderLeft = NPOI.SS.UserModel.CellBorderType.THIN;
            headerStyle.BorderRight = NPOI.SS.UserModel.CellBorderType.THIN;
            headerStyle.BorderTop = NPOI.SS.UserModel.CellBorderType.THIN;
            // The red fill only shows because the pattern below is set to SOLID_FOREGROUND.
            headerStyle.FillForegroundColor = HSSFColor.RED.index;
            headerStyle.FillPattern = NPOI.SS.UserModel.FillPatternType.SOLID_FOREGROUND;
            return headerStyle;
        }
        static NPOI.SS.UserModel.CellStyle SetBodyStyle(HSSFWorkbook p_workbook)
        {
            NPOI.SS.UserModel.CellStyle bodyStyle = p_workbook.CreateCellStyle();
            bodyStyle.BorderBottom = NPOI.SS.UserModel.CellBorderType.THIN;
            bodyStyle.BorderLeft = NPOI.SS.UserModel.CellBorderType.THIN;
            bodyStyle.BorderRight = NPOI.SS.UserModel.CellBorderType.THIN;
            bodyStyle.BorderTop = NPOI.SS.UserModel.CellBorderType.THIN;
            return bodyStyle;
        }
        static int SetColumnWidth(string p_fieldName)
        { 
           // A 4-character title gives (2*4+1)*3 = 27 characters, which the caller scales to
           // 27*256.
           return (2 * p_fieldName.Length + 1)*3 ;
        }
    }
}
