/*
 * Two ReactiveUI binding converters turn view-model values into what WPF controls show, and both
 * are registered in the Splat locator. ReactiveUI asks each registered converter for its affinity
 * to a source and target type and uses the highest bidder. Each converter returns 100 only for its
 * own pair and 0 for anything else. Its TryConvert then always reports success.
 */
namespace Plugin.AlroTra.App.Wpf.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    using Plugin.AlroTra.App.Enums;

    using ReactiveUI;

    /// <summary>
    /// Конвертер <see cref="AccessStatus"/> в текст и в цвет для привязок ReactiveUI
    /// </summary>
    public sealed class AccessStatusConverter : IBindingTypeConverter
    {
        /// <summary>
        /// Only AccessStatus to string or to Brush scores here; TryConvert treats every target that
        /// is not string as Brush, so this check is what keeps other targets away.
        /// </summary>
        public int GetAffinityForObjects(Type fromType, Type toType) =>
            fromType == typeof(AccessStatus) && (toType == typeof(string) || toType == typeof(Brush)) ? 100 : 0;

        public bool TryConvert(object from, Type toType, object conversionHint, out object result)
        {
            // The unboxing cast relies on the affinity check having chosen this converter only for
            // AccessStatus sources.
            var access = (AccessStatus) from;
            if (toType == typeof(string))
            {
                // NotChecked gives an empty string, so no message shows before the first check.
                result = access switch
                {
                    AccessStatus.Allowed => "Access allowed",
                    AccessStatus.Refused => "Access refused: check 'client_id', 'client_secret'",
                    AccessStatus.HostUnreachable => "Host unreachable: check the server and your internet connection",
                    _ => string.Empty
                };
            }
            else
            {
                // Allowed is green and NotChecked is black; Refused and HostUnreachable are both
                // red.
                result = access == AccessStatus.Allowed ? Brushes.Green : access == AccessStatus.NotChecked ? Brushes.Black : Brushes.Red;
            }

            return true;
        }
    }

    /// <summary>
    /// Конвертер bool в <see cref="Visibility"/>: true показывает, false сворачивает
    /// </summary>
    public sealed class BooleanToVisibilityConverter : IBindingTypeConverter
    {
        public int GetAffinityForObjects(Type fromType, Type toType) =>
            fromType == typeof(bool) && toType == typeof(Visibility) ? 100 : 0;

        public bool TryConvert(object from, Type toType, object conversionHint, out object result)
        {
            // The same reliance on the affinity holds here: only a bool source reaches this cast.
            result = (bool) from ? Visibility.Visible : Visibility.Collapsed;
            return true;
        }
    }
}
