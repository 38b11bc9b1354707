using System;
using System.ComponentModel;
using System.Reflection;
using GaldeVia.Models.Enums;

namespace GaldeVia.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's [Description] text, else its name, e.g. CompanyType.PayTV gives "Pay TV"
        /// and CompanyType.Gas gives "Gas".
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            var attribute = value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }

        /// <summary>
        /// The checklist tick cycle: No (empty) → Yes (ticked) → NA (not applicable) → No.
        /// </summary>
        public static Tristate Next(this Tristate value)
        {
            switch (value)
            {
                case Tristate.No:
                    return Tristate.Yes;
                case Tristate.Yes:
                    return Tristate.NA;
                default:
                    return Tristate.No;
            }
        }
    }
}
