using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Triggers.Email.UI.Converters
{
    /// <summary>
    /// Turns an enum member name into the label from that member's EnumMarkupAttribute. Members are
    /// looked up on Type.
    /// </summary>
    public class EnumToResourceStringConverter : IValueConverter
    {
        public Type Type { get; set; }

        /// <summary>
        /// Parameterless constructor so the converter can be declared in XAML, with Type set as a
        /// property.
        /// </summary>
        public EnumToResourceStringConverter()
        {

        }

        public EnumToResourceStringConverter(Type type)
        {
            Type = type;
        }

        /// <summary>
        /// The value must be the member name as a string. A boxed enum value fails the "as string"
        /// cast and yields UnsetValue. UnsetValue makes the binding fall back to its FallbackValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This converter is designed to take an enum value and attempt to find markup resources
            // linked to the enum value specified in the Type property. First we validate the incoming 
            // value (enum to markup) and then the Type. Then we get the FieldInfo object for field and
            // then attempt to find the first custom attribute that is an EnumMarkupAttribute.
            // We then check to see if we got non-null object and attempt to pull our markup from it
            // and if provided, return it

            var memberName = value as string;

            // If we were provided a non-nullable value AND a valid Type then lets attempt to return some markup
            if (!string.IsNullOrWhiteSpace(memberName) && Type != null)
            {
                // Attempt to get the FieldInfo object for the Type provided (Reflection required)
                var fieldInfo = Type.GetField(memberName);

                // Be sure it is valid and continue
                if (fieldInfo != null)
                {
                    // Get our EnumMarkup object
                    var enumMarkupAttr = (EnumMarkupAttribute) fieldInfo.GetCustomAttributes(typeof(EnumMarkupAttribute), false).FirstOrDefault();

                    // Pull our label object, if it was provided
                    var label = enumMarkupAttr != null ? EnumMarkupAttribute.GetLabel(fieldInfo, enumMarkupAttr) : null;

                    // Be sure the label actually contains a value, and return it.
                    return !string.IsNullOrWhiteSpace(label) ? label : DependencyProperty.UnsetValue;
                }
            }

            //no match found
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// One-way only. Labels are never mapped back to names.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
