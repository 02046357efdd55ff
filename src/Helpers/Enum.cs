using System;
using System.ComponentModel;
using System.Reflection;
using System.Reflection.Emit;

namespace DeviceCatalogDesigner.Helpers.Enum;

public static class EnumExtensions
{
    /// <summary>
    /// Текст атрибута [Description] значения, иначе его имя.
    /// </summary>
    public static string GetEnumDescription(this System.Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
    }
}

public static class EnumUtils
{
    /// <summary>
    /// Создает во время выполнения тип перечисления "Options" + name: one literal per option,
    /// valued by its index. Each call builds a new dynamic assembly, so the grid can be rebuilt.
    /// </summary>
    public static Type CreateEnum(string[] options, string name)
    {
        var assemblyName = new AssemblyName("Options" + Guid.NewGuid().ToString("N"));
        var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
        var module = assembly.DefineDynamicModule(assemblyName.Name);
        var enumBuilder = module.DefineEnum("Options" + name, TypeAttributes.Public, typeof(int));
        for (var i = 0; i < options.Length; i++)
        {
            enumBuilder.DefineLiteral(options[i], i);
        }
        return enumBuilder.CreateType();
    }
}
