// Replacement for NPOI 1.2's API, not NPOI itself: only the members that this solution calls,
// each handing on to NPOI 2.4.1 (package alias npoi2), which builds and writes the workbook.
extern alias npoi2;

namespace NPOI.HSSF.UserModel {
    using System.IO;
    using NPOI.SS.UserModel;

    public class HSSFWorkbook {
        private readonly npoi2::NPOI.HSSF.UserModel.HSSFWorkbook m_Workbook = new npoi2::NPOI.HSSF.UserModel.HSSFWorkbook();

        public CellStyle CreateCellStyle() {
            return new CellStyle(m_Workbook.CreateCellStyle());
        }

        public Font CreateFont() {
            return new Font(m_Workbook.CreateFont());
        }

        public Sheet CreateSheet(string sheetname) {
            return new Sheet(m_Workbook.CreateSheet(sheetname));
        }

        public void Write(Stream stream) {
            m_Workbook.Write(stream);
        }
    }
}

namespace NPOI.HSSF.Util {
    public class HSSFColor {
        public class RED {
            public const short index = npoi2::NPOI.HSSF.Util.HSSFColor.Red.Index;
        }
    }
}

namespace NPOI.SS.UserModel {
    using N = npoi2::NPOI.SS.UserModel;

    /// <summary>
    /// Each enum here carries only the one member the solution uses, with NPOI 2's value, while
    /// NPOI 1.2's enums hold the other values too.
    /// </summary>
    public enum HorizontalAlignment { CENTER = (int)N.HorizontalAlignment.Center }

    public enum FontBoldWeight { BOLD = (int)N.FontBoldWeight.Bold }

    public enum CellBorderType { THIN = (int)N.BorderStyle.Thin }

    public enum FillPatternType { SOLID_FOREGROUND = (int)N.FillPattern.SolidForeground }

    public class CellStyle {
        internal readonly N.ICellStyle Style;

        internal CellStyle(N.ICellStyle style) {
            Style = style;
        }

        /// <summary>
        /// These style properties can only be set here, unlike NPOI 1.2, where a cell style's
        /// settings can also be read back.
        /// </summary>
        public HorizontalAlignment Alignment { set { Style.Alignment = (N.HorizontalAlignment)value; } }
        public CellBorderType BorderBottom { set { Style.BorderBottom = (N.BorderStyle)value; } }
        public CellBorderType BorderLeft { set { Style.BorderLeft = (N.BorderStyle)value; } }
        public CellBorderType BorderRight { set { Style.BorderRight = (N.BorderStyle)value; } }
        public CellBorderType BorderTop { set { Style.BorderTop = (N.BorderStyle)value; } }
        public short FillForegroundColor { set { Style.FillForegroundColor = value; } }
        public FillPatternType FillPattern { set { Style.FillPattern = (N.FillPattern)value; } }

        public void SetFont(Font font) {
            Style.SetFont(font.Value);
        }
    }

    public class Font {
        internal readonly N.IFont Value;

        internal Font(N.IFont font) {
            Value = font;
        }

        public short Boldweight { set { Value.Boldweight = value; } }
    }

    public class Sheet {
        private readonly N.ISheet m_Sheet;

        internal Sheet(N.ISheet sheet) {
            m_Sheet = sheet;
        }

        public Row CreateRow(int rownum) {
            return new Row(m_Sheet.CreateRow(rownum));
        }

        public void SetColumnWidth(int columnIndex, int width) {
            m_Sheet.SetColumnWidth(columnIndex, width);
        }
    }

    public class Row {
        private readonly N.IRow m_Row;

        internal Row(N.IRow row) {
            m_Row = row;
        }

        public Cell CreateCell(int column) {
            return new Cell(m_Row.CreateCell(column));
        }
    }

    public class Cell {
        private readonly N.ICell m_Cell;

        internal Cell(N.ICell cell) {
            m_Cell = cell;
        }

        public CellStyle CellStyle { set { m_Cell.CellStyle = value.Style; } }

        public void SetCellValue(string value) {
            m_Cell.SetCellValue(value);
        }
    }
}
