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
                // Cells are compacted on construction, dropping null, DBNull and empty strings.
                Cells = GetCleanCellsArray(cells);
            }

            //Removes any empty data.
            private object[,] GetCleanCellsArray(object[,] cells)
            {
                // Each column is compacted on its own and empty columns are removed, so values
                // move up within their column and rows of different columns may no longer line up.
                var columns = new List<List<object>>();

                //Get the columns with proper data in cells.
                for (int x = 0; x < cells.GetLength(0); x++)
                {
                    var column = new List<object>();
                    for (int y = 0; y < cells.GetLength(1); y++)
                    {
                        if (cells[x, y] != null && !(cells[x,y] is System.DBNull) && (!(cells[x,y] is string) || !string.IsNullOrEmpty((string)cells[x,y])))
                        {
                            column.Add(cells[x, y]);
                        }
                    }
                    if (column.Count > 0)
                        columns.Add(column);
                }

                //Build a new array with just the proper data.
                var newCells = new object[columns.Count, columns.Count > 0 ? columns[0].Count : 0];
                // The row count comes from the first kept column. Example: columns holding 3 and 5
                // values give a 2x3 array, the second column losing its last two values. Shorter
                // columns leave null at the end.
                for (int x = 0; x < newCells.GetLength(0); x++)
                {
                    for (int y = 0; y < newCells.GetLength(1); y++)
                    {
                        if (x < columns.Count && y < columns[x].Count)
                        {
                            newCells[x, y] = columns[x][y];
                        }
                            
                    }
                }

                return newCells;
            }
        }

    }
}
