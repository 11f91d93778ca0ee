// Stand-in for the host's UI utility library (AutoMate.Utilities.UI.Attributes): the label that an
// enum member shows in the host's lists.
using System;
using System.Reflection;

namespace AutoMate.Utilities.UI.Attributes
{
    /// <summary>
    /// Gives an enum member the label that the user sees in place of its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumMarkupAttribute : Attribute
    {
        public string Label { get; }

        public EnumMarkupAttribute(string label)
        {
            Label = label;
        }

        /// <summary>
        /// The label of the member, or null when its markup has none.
        /// </summary>
        public static string GetLabel(FieldInfo field, EnumMarkupAttribute markup)
        {
            return markup?.Label;
        }
    }
}
