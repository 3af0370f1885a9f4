// Stand-in for ExcelDataReader 2.x (namespace Excel): the old reader names, handing the parsing on to ExcelDataReader 3.6.0.
using System;
using System.Data;
using System.IO;
using System.Text;

namespace Excel
{
    public interface IExcelDataReader
    {
        /// <summary>
        /// Every sheet as one table named after the sheet, one row per sheet row and one column per
        /// sheet column (named Column1, Column2, ...). Empty cells hold DBNull.
        /// </summary>
        DataSet AsDataSet();

        void Close();
    }

    public static class ExcelReaderFactory
    {
        static ExcelReaderFactory()
        {
            // The binary (.xls) format stores text in old code pages that .NET only knows once
            // this provider is registered.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static IExcelDataReader CreateBinaryReader(Stream fileStream)
        {
            return new Reader(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
        }

        public static IExcelDataReader CreateOpenXmlReader(Stream fileStream)
        {
            return new Reader(ExcelDataReader.ExcelReaderFactory.CreateOpenXmlReader(fileStream));
        }

        private class Reader : IExcelDataReader
        {
            private readonly ExcelDataReader.IExcelDataReader reader;

            public Reader(ExcelDataReader.IExcelDataReader reader)
            {
                this.reader = reader;
            }

            public DataSet AsDataSet()
            {
                DataSet dataSet = new DataSet();
                reader.Reset();
                do
                {
                    DataTable table = new DataTable(reader.Name);
                    for (int column = 0; column < reader.FieldCount; column++)
                    {
                        table.Columns.Add("Column" + (column + 1), typeof(object));
                    }
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        for (int column = 0; column < values.Length; column++)
                        {
                            values[column] = reader.GetValue(column) ?? DBNull.Value;
                        }
                        table.Rows.Add(values);
                    }
                    dataSet.Tables.Add(table);
                }
                while (reader.NextResult());
                return dataSet;
            }

            public void Close()
            {
                reader.Close();
            }
        }
    }
}
