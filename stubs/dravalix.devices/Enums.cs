// Stand-in for the host program's library dravalix.devices, which can't be had here: the
// parameter enums that the catalog designer's grids list, each member with its [Description].
using System.ComponentModel;

namespace dravalix.devices;

public enum ParameterType
{
    [Description("Строка")] _string,
    [Description("Целое")] _int,
    [Description("Вещественное")] _float,
    [Description("Логическое")] _bool,
    [Description("Перечисление")] _enum
}

public enum ParameterDimension
{
    [Description("Нет")] None,
    [Description("Длина")] Length,
    [Description("Масса")] Mass,
    [Description("Давление")] Pressure,
    [Description("Площадь")] Surface,
    [Description("Объём")] Volume,
    [Description("Угол")] Angle,
    [Description("Сила")] Force,
    [Description("Плотность")] Density
}

public enum LengthUnits
{
    [Description("мм")] Millimeter,
    [Description("см")] Centimeter,
    [Description("м")] Meter
}

public enum MassUnits
{
    [Description("г")] Gram,
    [Description("кг")] Kilogram,
    [Description("т")] Tonne
}

public enum PressureUnits
{
    [Description("Па")] Pascal,
    [Description("кПа")] Kilopascal,
    [Description("МПа")] Megapascal,
    [Description("бар")] Bar
}

public enum SqureUnits
{
    [Description("мм²")] SquareMillimeter,
    [Description("см²")] SquareCentimeter,
    [Description("м²")] SquareMeter
}

public enum VolumeUnits
{
    [Description("см³")] CubicCentimeter,
    [Description("л")] Liter,
    [Description("м³")] CubicMeter
}

public enum PlaneAngleUnits
{
    [Description("°")] Degree,
    [Description("рад")] Radian
}

public enum ForceUnits
{
    [Description("Н")] Newton,
    [Description("кН")] Kilonewton
}

public enum DensityUnits
{
    [Description("кг/м³")] KilogramPerCubicMeter,
    [Description("г/см³")] GramPerCubicCentimeter
}
