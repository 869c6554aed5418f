/*
 * Builds empty DataTables for export, taking each column header from StringResource by integer key
 * and giving every column one type whose name is also read from a resource; summary and detail
 * layouts differ only in their key lists.
 */
using System;
using System.Data;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        private DataTable CreateSummaryTable()
        {
            // Five columns; three of these keys also appear in the detail layout.
            return CreateTextTable(15092, 15134, 15146, 15158, 15170);
        }

        private DataTable CreateDetailTable()
        {
            // Forty-one columns; each key must yield a distinct name, since DataTable rejects
            // duplicate column names.
            return CreateTextTable(
                15182, 15092, 15194, 15206, 15218, 15230, 15250, 15262, 15282, 15294,
                15314, 15326, 15338, 15350, 15134, 15370, 15390, 15402, 15424, 15438,
                15450, 15462, 15474, 15486, 15506, 15518, 15530, 15542, 15170, 15556,
                15568, 15580, 15596, 15612, 15624, 15636, 15648, 15660, 15680, 15698,
                15708);
        }

        private static DataTable CreateTextTable(params int[] columnKeys)
        {
            DataTable dataTable = new DataTable();
            // Columns follow argument order.
            foreach (int columnKey in columnKeys)
            {
                dataTable.Columns.Add(StringResource.Get(columnKey), Type.GetType(StringResource.Get(15104)));
            }
            return dataTable;
        }
    }
}
