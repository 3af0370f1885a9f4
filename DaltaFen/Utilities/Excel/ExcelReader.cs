/*
 * Turns a .xls or .xlsx workbook into SpreadSheetData through the ExcelDataReader library. Every
 * overload leads to the Stream version. That version loads all sheets into a DataSet, closes the
 * reader, and copies each table cell by cell into an array indexed column first, then row. The
 * Sheet constructor then drops empty rows and columns.
 */
using System;
using System.Data;
using System.IO;
using Excel;

namespace DaltaFen.Utilities.Excel
{
    public class ExcelReader
    {
        public static SpreadSheetData ReadExcelDocument(Stream data, bool isXml)
        {
            IExcelDataReader reader;
            if (isXml)
                reader = ExcelReaderFactory.CreateOpenXmlReader(data);
            else
                reader = ExcelReaderFactory.CreateBinaryReader(data);

            DataTableCollection excelData = reader.AsDataSet().Tables;
            reader.Close();

            SpreadSheetData.Sheet[] sheets = new SpreadSheetData.Sheet[excelData.Count];
            for (int x = 0; x < sheets.Length; x++)
            {
                var table = excelData[x];

                var cells = new object[table.Columns.Count, table.Rows.Count];

                for (int column = 0; column < table.Columns.Count; column++)
                {
                    for (int row = 0; row < table.Rows.Count; row++)
                    {
                        // The array is [column, row], the transpose of the DataTable's row-major
                        // access; TableData relies on this when it reads cells[x, 0] as a column
                        // header.
                        cells[column, row] = table.Rows[row][column];
                    }
                }

                sheets[x] = new SpreadSheetData.Sheet(cells);
            }

            return new SpreadSheetData(sheets);
        }

        public static SpreadSheetData ReadExcelDocument(byte[] data, bool isXml)
        {
            using (MemoryStream stream = new MemoryStream(data))
                return ReadExcelDocument(stream, isXml);
        }

        /// <summary>
        /// The string is the file content itself, encoded as UTF-8 bytes, not a path; the
        /// single-argument overload takes a path.
        /// </summary>
        public static SpreadSheetData ReadExcelDocument(string data, bool isXml)
        {
            return ReadExcelDocument(System.Text.Encoding.UTF8.GetBytes(data), isXml);
        }

        public static SpreadSheetData ReadExcelDocument(string filepath)
        {
            // The check ignores case: 'Data.Xlsx' gives 'XLSX' and uses the OpenXml reader,
            // 'data.xls' uses the binary one, and anything else throws.
            string fileExt = Path.GetExtension(filepath).Replace(".", "").ToUpper();

            bool isXml = fileExt == "XLSX";

            if (!isXml && fileExt != "XLS")
                throw new ArgumentException("file type must be either .xls or .xlsx", "filepath");

            using (FileStream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                return ReadExcelDocument(stream, isXml);
            }
        }
    }
}
