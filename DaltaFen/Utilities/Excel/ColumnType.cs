namespace DaltaFen.Utilities.Excel
{
    /// <summary>
    /// Datatype for a coloumn in a sheet.
    /// </summary>
    public enum ColumnType 
    { 
        /// <summary>
        /// Value is string.
        /// </summary>
        String, 
         
        /// <summary>
        /// Value is bool.
        /// </summary>
        Bool, 
 
        /// <summary>
        /// Value is int.
        /// </summary>
        Int, 
 
        /// <summary>
        /// Value is float.
        /// </summary>
        Float, 
 
        /// <summary>
        /// Value is object.
        /// </summary>
        Object,
    } 
}
