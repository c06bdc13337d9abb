using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace ServerSetting
{
    /// <summary>
    /// 可視不可視変換クラス
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {
        #region 型変換
        /// <summary>
        /// カスタム型への変換
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False maps to Hidden, not Collapsed, so the control keeps its layout space. A null
            // or non-bool value throws.
            return ((bool)value) ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion

        #region 型変換
        /// <summary>
        /// xaml型への変換
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: any two-way binding through this converter throws.
            throw new Exception();
        }
        #endregion
    }
}
