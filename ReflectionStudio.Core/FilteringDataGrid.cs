using System.Windows.Controls;

namespace Labs.Filtering
{
    /// <summary>
    /// The grid the report screens show their results in.
    /// </summary>
    public class FilteringDataGrid : DataGrid
    {
    }
}
