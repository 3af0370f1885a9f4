/*
 * Tests reading spreadsheets into sheets and typed tables, either from .xlsx and .xls files copied
 * beside the test binary or from cell arrays indexed [column, row] with DBNull for blank cells.
 * Column reads one column of a sheet back as an array, so results can be compared whole.
 */
using System;
using System.IO;
using DaltaFen.Utilities.Excel;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // Excel
    public class ExcelTests
    {
        [Theory]
        [InlineData("Stats.xlsx")]
        [InlineData("Stats.xls")]
        public void WorkbookReadsIntoATypedTable(string file)
        {
            UnityEngine.EngineLoop.Reset();
            var data = ExcelReader.ReadExcelDocument(Path.Combine(AppContext.BaseDirectory, "Data", "Library", file));
            // One type is given per column, in column order.
            var table = new TableData(data, new[] { ColumnType.String, ColumnType.Int, ColumnType.Float, ColumnType.Bool });

            // Entires counts the data rows and leaves out the header row.
            Assert.Equal(2, table.Entires);
            Assert.Equal("Gloop", table.GetValue<string>("Name", 1));
            Assert.Equal(3, table.GetValue<int>("HitPoints", 0));
            Assert.Equal(2.25f, table.GetValue<float>(2, 1));
            Assert.False(table.GetValue<bool>("Boss", 0));
            Assert.True(table.GetValue<bool>("Boss", 1));

            var importer = ScriptableObject.CreateInstance<ExcelImporter>();
            // The importer's name "stats.imp" gives the class name "Stats", without the extension
            // and with a capital first letter.
            importer.name = "stats.imp";
            Assert.Equal("Stats", importer.GetClassName());
        }

        [Fact]
        public void BlankCellsKeepRowsAlignedAndOnlyEmptyRowsAndColumnsGo()
        {
            UnityEngine.EngineLoop.Reset();
            // [column, row]: a blank cell in "hit points", an empty column, and a last row whose
            // only value lies beyond the end of the "name" column.
            object blank = DBNull.Value;
            var cells = new object[,]
            {
                { "name", "Putty", "Gloop", blank, blank },
                { blank, blank, "", blank, blank },
                { "hit points", blank, 5.0, blank, 7.0 },
            };

            // Of the three columns the middle one holds only blanks and an empty string, so it
            // goes; row 3 is blank in every column and goes too, while row 4 stays because of its
            // 7.0, which leaves 2 columns of 4 rows.
            var sheet = new SpreadSheetData.Sheet(cells);

            Assert.Equal(2, sheet.Cells.GetLength(0));
            Assert.Equal(4, sheet.Cells.GetLength(1));
            Assert.Equal(new object[] { "name", "Putty", "Gloop", null }, Column(sheet, 0));
            Assert.Equal(new object[] { "hit points", null, 5.0, 7.0 }, Column(sheet, 1));
        }

        [Fact]
        public void ColumnTypesAreWorkedOutFromTheFirstRowAndAHeaderOnlyColumnStaysObject()
        {
            UnityEngine.EngineLoop.Reset();
            var cells = new object[,]
            {
                { "name", "Putty", "Gloop", "Blob" },
                { "hit points", 3.0, 5.0, DBNull.Value },
                { "notes", DBNull.Value, DBNull.Value, DBNull.Value },
            };
            var table = new TableData(new SpreadSheetData(new[] { new SpreadSheetData.Sheet(cells) }));

            // Types come from the first data row: "Putty" gives String and 3.0 gives a number; the
            // notes column has only DBNull below its header, so it stays Object.
            table.CalculateColumnTypes();

            Assert.Equal(ColumnType.String, table.Columns[0].Type);
            Assert.Equal(5f, table.GetValue<float>("HitPoints", 1));
            // The DBNull cell under "hit points" reads back as 0.
            Assert.Equal(0f, table.GetValue<float>("HitPoints", 2));
            Assert.Equal(ColumnType.Object, table.Columns[2].Type);
        }

        static object[] Column(SpreadSheetData.Sheet sheet, int column)
        {
            var values = new object[sheet.Cells.GetLength(1)];
            for (int row = 0; row < values.Length; row++)
                values[row] = sheet.Cells[column, row];
            return values;
        }
    }
}
