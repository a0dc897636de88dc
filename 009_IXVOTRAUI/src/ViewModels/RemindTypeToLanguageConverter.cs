/*
 * Converts a RemindType value into a fixed Chinese label for display: FixedDateTime gives the
 * timed-reminder text and every other value gives the periodic-reminder text.
 */
using IXVOTRA.Common.Enum;
using System.Globalization;
using System.Windows.Data;

namespace IXVOTRA.UI.ViewModels
{
    public class RemindTypeToLanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If parsing fails, remindType keeps the enum's default value, and that value then
            // decides which label is returned.
            System.Enum.TryParse(value.ToString(), out RemindType remindType);
            if (remindType == RemindType.FixedDateTime)
            {
                return "定时提醒";
            }
            else
            {
                return "周期提醒";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way only.
            throw new NotSupportedException();
        }
    }
}
