/*
 * Extends MenuItem so that its icon follows IsEnabled: IconIsEnabled is shown while the item is
 * enabled, IconIsNotEnabled while it is disabled, and the plain Icon whenever the matching one is
 * null. A new Icon property hides MenuItem.Icon, so setting Icon only stores the fallback, and
 * OnIsEnabledChanged writes the chosen value into the base property.
 */
using System.Windows;
using System.Windows.Controls;

namespace UserControlsLib
{
    public class MenuItemEx : MenuItem
    {
        /// <summary>
        /// A change to any of the three icon properties reapplies the choice at once, not only when
        /// IsEnabled changes.
        /// </summary>
        public static readonly DependencyProperty IconProperty
                 = DependencyProperty.Register("Icon", typeof(object), typeof(MenuItemEx),
                     new UIPropertyMetadata(null, (se, ea) => { (se as MenuItemEx).OnIsEnabledChanged(); }));
        new public object Icon
        {
            set { SetValue(IconProperty, value); }
            get { return GetValue(IconProperty); }
        }

        public static readonly DependencyProperty IconIsEnabledProperty
                 = DependencyProperty.Register("IconIsEnabled", typeof(object), typeof(MenuItemEx),
                     new UIPropertyMetadata(null, (se, ea) => { (se as MenuItemEx).OnIsEnabledChanged(); }));
        public object IconIsEnabled
        {
            set { SetValue(IconIsEnabledProperty, value); }
            get { return GetValue(IconIsEnabledProperty); }
        }

        public static readonly DependencyProperty IconIsNotEnabledProperty
                 = DependencyProperty.Register("IconIsNotEnabled", typeof(object), typeof(MenuItemEx),
                     new UIPropertyMetadata(null, (se, ea) => { (se as MenuItemEx).OnIsEnabledChanged(); }));
        public object IconIsNotEnabled
        {
            set { SetValue(IconIsNotEnabledProperty, value); }
            get { return GetValue(IconIsNotEnabledProperty); }
        }
        /// <summary>
        /// Writes to base.Icon, which is the icon that MenuItem displays. If both the preferred
        /// icon and Icon are null, the displayed icon becomes null.
        /// </summary>
        void OnIsEnabledChanged()
        {
            if (IsEnabled)
            {//if IconEnabled is not set, set the icon back to initial icon
                base.Icon = IconIsEnabled ?? Icon;
            }
            else
            {//if IconNotEnabled is not set, set the icon back to initial icon
                base.Icon = IconIsNotEnabled ?? Icon;
            }
        }

        public MenuItemEx()
        {
            // This subscription is what makes a change in the enabled state switch the icon.
            this.IsEnabledChanged += MenuItemEx_IsEnabledChanged;
        }

        private void MenuItemEx_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnIsEnabledChanged();//update icon
        }
    }
}
