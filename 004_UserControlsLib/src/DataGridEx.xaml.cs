/*
 * A DataGrid that, while AutoScrollToEndIs is true, calls ScrollToEnd when the flag turns on and
 * on every CollectionChanged of an observable items source.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using WPF_Helper;

namespace UserControlsLib {
   public class DataGridEx : DataGrid {
      public static readonly DependencyProperty AutoScrollToEndIsProperty = DependencyProperty.Register("AutoScrollToEndIs", typeof(bool), typeof(DataGridEx),
         new PropertyMetadata(false, (DependencyObject p, DependencyPropertyChangedEventArgs e) => {
            DataGridEx d = p as DataGridEx;
            // Only switching to true scrolls; switching to false does nothing immediate.
            if ((bool)e.NewValue) d.ScrollToEnd();
         }));
      public bool AutoScrollToEndIs { get { return (bool)GetValue(AutoScrollToEndIsProperty); } set { SetValue(AutoScrollToEndIsProperty, value); } }

      /// <summary>
      /// The handler moves from the old collection to the new one, so a replaced collection stops
      /// scrolling this grid. Sources without INotifyCollectionChanged are ignored.
      /// </summary>
      protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue) {
         base.OnItemsSourceChanged(oldValue, newValue);
         var na = newValue as INotifyCollectionChanged;
         var oa = oldValue as INotifyCollectionChanged;
         if (na != null)
            na.CollectionChanged += ItemsSourceCollectionChanged;
         if (oa != null)
            oa.CollectionChanged -= ItemsSourceCollectionChanged;
      }

      /// <summary>
      /// The flag is read at each event, so turning it off stops scrolling without unsubscribing.
      /// </summary>
      private void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
         if (AutoScrollToEndIs)
            this.ScrollToEnd();
      }
   }
}
