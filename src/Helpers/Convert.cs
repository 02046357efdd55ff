using System.Globalization;

namespace DeviceCatalogDesigner.Helpers.Convert;

public static class DecimalConvertation
{
    /// <summary>
    /// Запятая или точка как десятичный разделитель, invariant culture. Null or blank gives 0.
    /// </summary>
    public static double ToDouble(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return 0;
        return double.Parse(value.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
