/*
 * Holds any object in a Data dependency property on a Freezable, so an element that cannot reach
 * the DataContext can still bind to it through a resource.
 */
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class BindingProxy : Freezable
    {
        #region Data 依赖属性
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy));

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        #endregion
        /// <summary>
        /// WPF calls this when cloning a Freezable, so it must return a new instance of this
        /// derived type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
    }
}
