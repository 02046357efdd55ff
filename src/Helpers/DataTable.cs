using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using dravalix.devices;

namespace DeviceCatalogDesigner.Helpers.DataTable;

public static class DataTableExtensions
{
    /// <summary>
    /// Пишет &lt;folder&gt;/&lt;TableName&gt;.xlsx: a header row of the visible columns' names, then a
    /// row a device. An enum cell is written as its option's text.
    /// </summary>
    public static void ExportToExcel(this System.Data.DataTable table, string folder)
    {
        var columns = table.Columns.Cast<DataColumn>().Where(c => c.ColumnMapping != MappingType.Hidden).ToList();
        using var workbook = new XLWorkbook();
        var sheet = workbook.Worksheets.Add("Devices");
        for (var c = 0; c < columns.Count; c++)
        {
            sheet.Cell(1, c + 1).Value = columns[c].ColumnName;
        }
        for (var r = 0; r < table.Rows.Count; r++)
        {
            for (var c = 0; c < columns.Count; c++)
            {
                var value = table.Rows[r][columns[c]];
                sheet.Cell(r + 2, c + 1).Value = value switch
                {
                    DBNull => Blank.Value,
                    bool b => b,
                    string s => s,
                    _ when columns[c].DataType.IsEnum => System.Enum.GetName(columns[c].DataType, value) is { } option ? option : Blank.Value,
                    _ => System.Convert.ToDouble(value, CultureInfo.InvariantCulture)
                };
            }
        }
        workbook.SaveAs(Path.Combine(folder, table.TableName + ".xlsx"));
    }

    /// <summary>
    /// Добавляет строку таблицы на каждую строку листа, matching headers to column names; the
    /// table's RowChanged handler creates the devices. Blank cells and unknown headers are skipped.
    /// </summary>
    public static void ImportFromExcel(this System.Data.DataTable table, string path)
    {
        using var workbook = new XLWorkbook(path);
        var sheet = workbook.Worksheet(1);
        var headers = sheet.Row(1).CellsUsed().ToDictionary(c => c.Address.ColumnNumber, c => c.GetString());
        foreach (var sheetRow in sheet.RowsUsed().Skip(1))
        {
            var row = table.NewRow();
            foreach (var cell in sheetRow.CellsUsed())
            {
                if (!headers.TryGetValue(cell.Address.ColumnNumber, out var header) || !table.Columns.Contains(header))
                    continue;
                var column = table.Columns[header];
                var value = cell.Value;
                if (column.DataType.IsEnum)
                    row[column] = (int)System.Enum.Parse(column.DataType, value.GetText());
                else if (value.IsNumber)
                    row[column] = System.Convert.ChangeType(value.GetNumber(), column.DataType, CultureInfo.InvariantCulture);
                else if (value.IsBoolean)
                    row[column] = value.GetBoolean();
                else if (value.IsText)
                    row[column] = System.Convert.ChangeType(value.GetText(), column.DataType, CultureInfo.InvariantCulture);
            }
            table.Rows.Add(row);
        }
    }

    /// <summary>
    /// Фильтр DataView по запросу: the pairs joined with AND, each value quoted as the table
    /// page's filter does it. A pair whose parameter has no column is left out.
    /// </summary>
    public static string GetRequestString(this System.Data.DataTable table, DeviceInfoRequest request)
    {
        var conditions =
            from pair in request.Parameters
            let column = table.Columns.Cast<DataColumn>()
                .FirstOrDefault(c => c.ColumnName != "ID" && c.ExtendedProperties["Name"]?.ToString() == pair.Item1)
            where column != null
            select $"[{column.ColumnName}] = '{pair.Item2?.Replace("'", "''")}'";
        return string.Join(" AND ", conditions);
    }
}
