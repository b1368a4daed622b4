/*
 * A Freezable that holds one bindable value of any type in its Data dependency property, which
 * starts as null.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this factory so that it can create new instances, for example when it
        /// clones the object.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
    }
}
