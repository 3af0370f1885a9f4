/*
 * Wraps one sheet of SpreadSheetData as named, typed columns. LoadColumns takes row 0 of each
 * column as its header, turns it into a property-style name and keeps the remaining rows as
 * values. Columns can then be typed once, either explicitly by SetColumnTypes or from the first
 * data row by CalculateColumnTypes, which converts the stored values in place. GetValue reads a
 * cell by column index or by converted name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaltaFen.Utilities.Excel
{
    public class TableData
    {
        public Column[] Columns { get; private set; }

        /// <summary>
        /// Every column holds the same count, the sheet's row count minus the header row, so the
        /// first column's length is the entry count.
        /// </summary>
        public int Entires
        {
            get { return Columns[0].Values.Length; }
        }

        /// <summary>
        /// Keyed by converted name. If two headers convert to the same name, the later column wins
        /// here, while both stay in Columns.
        /// </summary>
        private Dictionary<string, Column> columnsDict = new Dictionary<string, Column>();

        public TableData(SpreadSheetData data, int sheetIndex = 0)
        {
            LoadColumns(data, sheetIndex);
        }

        public TableData(SpreadSheetData data, ColumnType[] columnTypes, int sheetIndex = 0)
        {
            LoadColumns(data, sheetIndex);
            SetColumnTypes(columnTypes);
        }

        public TableData(SpreadSheetData data, int sheetIndex, params ColumnType[] columnTypes)
        {
            LoadColumns(data, sheetIndex);
            SetColumnTypes(columnTypes);
        }

        /// <summary>
        /// Types are matched to columns by position. Once a column has a type other than Object,
        /// setting it again throws InvalidOperationException, so a second typing call fails. This
        /// includes CalculateColumnTypes after a typed constructor.
        /// </summary>
        public void SetColumnTypes(ColumnType[] columnTypes)
        {
            if (columnTypes.Length != Columns.Length)
                throw new ArgumentException("Column types length does not match length of columns, column count: " + Columns.Length + ", column type length: " + columnTypes.Length, "columnTypes");

            for (int x = 0; x < columnTypes.Length; x++)
            {
                Columns[x].SetType(columnTypes[x]); 
            }
        }

        /// <summary>
        /// Only the first data row is inspected. A first value of 2.5 stored as a double makes the
        /// column Float, and a blank first cell makes it Object whatever follows. With no data rows
        /// nothing changes.
        /// </summary>
        public void CalculateColumnTypes()
        {
            if (Entires > 0)
            {
                var columnTypes = new ColumnType[Columns.Length];
                for (int x = 0; x < Columns.Length; x++)
                {
                    object value = Columns[x].Values[0];
                    if (value == null)
                        columnTypes[x] = ColumnType.Object;
                    else if (value.GetType() == typeof(int))
                        columnTypes[x] = ColumnType.Int;
                    else if (value.GetType() == typeof(float))
                        columnTypes[x] = ColumnType.Float;
                    else if (value.GetType() == typeof(double))
                        columnTypes[x] = ColumnType.Float;
                    else if (value.GetType() == typeof(bool))
                        columnTypes[x] = ColumnType.Bool;
                    else if (value.GetType() == typeof(string))
                        columnTypes[x] = ColumnType.String;
                    else
                        columnTypes[x] = ColumnType.Object;
                }
                SetColumnTypes(columnTypes);
            }
        }

        /// <summary>
        /// The cast unboxes, so T must be the exact stored type: after Float conversion,
        /// GetValue&lt;float&gt; works and GetValue&lt;double&gt; throws InvalidCastException.
        /// </summary>
        public T GetValue<T>(int column, int row)
        {
            return (T) Columns[column].Values[row];
        }

        public T GetValue<T>(string column, int row)
        {
            return (T)columnsDict[column].Values[row];
        }

        private void LoadColumns(SpreadSheetData data, int sheetIndex)
        {
            // A negative index passes this check and fails at the array access below with
            // IndexOutOfRangeException instead.
            if (sheetIndex >= data.Sheets.Length)
                throw new ArgumentException("Sheet index '" + sheetIndex + "' is out of range of data sheets, total: " + data.Sheets.Length, "sheetIndex");
            
            var sheet = data.Sheets[sheetIndex];
            this.Columns = new Column[sheet.Cells.GetLength(0)];
            for (int x = 0; x < Columns.Length; x++)
            {
                // Every column kept by SpreadSheetData has a value, but its header cell may be
                // blank (null), and then ToString throws.
                string columnName = ConvertColumnName(sheet.Cells[x, 0].ToString());
                // Sheet cleanup keeps only rows holding a value, so any kept column spans at least
                // one row and this length is never negative.
                object[] values = new object[sheet.Cells.GetLength(1) - 1];
                for (int y = 0; y < values.Length; y++)
                {
                    values[y] = sheet.Cells[x, y + 1];
                }

                this.Columns[x] = new Column(columnName, values);
                columnsDict[columnName] = Columns[x];
            }
        }

        /// <summary>
        /// For 'max  health', the split gives 'max', '' and 'health'. Empty parts are dropped and
        /// each first letter is upper-cased, giving 'MaxHealth'. A name of only spaces passes the
        /// check but leaves no parts, so Aggregate throws InvalidOperationException.
        /// </summary>
        private string ConvertColumnName(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Column name cannot be empty", "name");

            //Transform name into a proper class property name.
            var cleanParts = name
                .Split(new[] { ' ' })
                .Select(n => n.Replace(" ",""))
                .Where(n => !string.IsNullOrEmpty(n) && n.Length >= 1)
                .Select(n => n.Substring(0, 1).ToUpper() + (n.Length > 1 ? n.Substring(1) : ""));

            return cleanParts.Aggregate((a, b) => a + b);
        }

        public class Column
        {
            public ColumnType Type { get; private set; }

            public string Name { get; private set; }

            public object[] Values { get; private set; }

            /// <summary>
            /// A type other than Object converts the values at once; an Object column keeps the raw
            /// cells until SetType.
            /// </summary>
            public Column(string name, object[] values, ColumnType type = ColumnType.Object)
            {
                this.Name = name;
                this.Values = values;
                this.Type = type;

                if (type != ColumnType.Object)
                    ConvertColumnValues();
            }

            public void SetType(ColumnType type)
            {
                if (Type != ColumnType.Object)
                    throw new InvalidOperationException("Type can only be set if the current type is 'Object'");

                this.Type = type;
                ConvertColumnValues();
            }

            /// <summary>
            /// Object, and any value not listed, maps to typeof(object).
            /// </summary>
            public Type GetSystemType()
            {
                switch (Type)
                {
                    case ColumnType.Bool:
                        return typeof(bool);
                    case ColumnType.Int:
                        return typeof(int);
                    case ColumnType.Float:
                        return typeof(float);
                    case ColumnType.String:
                        return typeof(string);
                    case ColumnType.Object:
                        break;
                }
                return typeof(object);
            }

            private void ConvertColumnValues()
            {
                for (int x = 0; x < Values.Length; x++)
                {
                    object value = Values[x];
                    // A missing value becomes an empty string before conversion, so Bool gives
                    // false and String gives "". Int and Float convert the missing value itself,
                    // which gives 0.
                    if (value == null)
                        value = string.Empty;

                    switch (Type)
                    {
                        // Matching uses the upper-cased text, so 'yes', 'Y', 'True' and a numeric
                        // 1 all give true. Every other value, blank included, gives false.
                        case ColumnType.Bool:
                            string boolVal = value.ToString().ToUpper();
                            Values[x] = boolVal == "TRUE" || boolVal == "1" || boolVal == "YES" || boolVal == "Y";
                            break;
                        case ColumnType.Float:
                            Values[x] = Convert.ToSingle(Values[x]);
                            break;
                        // Convert.ToInt32 rounds a double at halves to the even integer, so 2.5
                        // becomes 2 and 3.5 becomes 4. Text that is not a number throws
                        // FormatException.
                        case ColumnType.Int:
                            Values[x] = Convert.ToInt32(Values[x]);
                            break;
                        case ColumnType.String:
                            Values[x] = value.ToString();
                            break;
                        case ColumnType.Object:
                            break;
                        default:
                            throw new InvalidOperationException("Invalid type for table data column: " + Type);
                    }
                }
            }
        }
    }
}
