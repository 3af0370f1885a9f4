using System.Collections.Generic;
using System.Linq;

namespace DaltaFen.Utilities.Excel
{
    public class SpreadSheetData
    {
        public readonly Sheet[] Sheets;

        public SpreadSheetData(Sheet[] sheets)
        {
            Sheets = sheets;
        }

        public class Sheet
        {
            public readonly object[,] Cells;

            public Sheet(object[,] cells)
            {
                // Rows and columns without any value are dropped on construction; a blank cell
                // (null, DBNull or an empty string) inside the table stays, as null.
                Cells = GetCleanCellsArray(cells);
            }

            //Removes any empty data.
            private object[,] GetCleanCellsArray(object[,] cells)
            {
                // Blank cells keep their place, so the rows of all columns stay lined up.
                var columns = new List<List<object>>();

                //Get the columns with proper data in cells.
                for (int x = 0; x < cells.GetLength(0); x++)
                {
                    var column = new List<object>();
                    for (int y = 0; y < cells.GetLength(1); y++)
                    {
                        bool hasValue = cells[x, y] != null && !(cells[x,y] is System.DBNull) && (!(cells[x,y] is string) || !string.IsNullOrEmpty((string)cells[x,y]));
                        column.Add(hasValue ? cells[x, y] : null);
                    }
                    if (column.Any(cell => cell != null))
                        columns.Add(column);
                }

                // Rows where every kept column is blank are dropped.
                var rows = Enumerable.Range(0, cells.GetLength(1)).Where(y => columns.Any(column => column[y] != null)).ToList();

                //Build a new array with just the proper data.
                var newCells = new object[columns.Count, rows.Count];
                for (int x = 0; x < newCells.GetLength(0); x++)
                {
                    for (int y = 0; y < newCells.GetLength(1); y++)
                    {
                        newCells[x, y] = columns[x][rows[y]];
                    }
                }

                return newCells;
            }
        }

    }
}
