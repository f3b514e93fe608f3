/*
 * Stand-in for the combo box of C1.WPF: a WPF combo box that shows its items through an item
 * converter and reports a new selection.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace C1.WPF
{
    public class C1ComboBox : ComboBox
    {
        public TypeConverter ItemConverter { get; set; }

        public event EventHandler<PropertyChangedEventArgs<object>> SelectedItemChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, new PropertyChangedEventArgs<object>(e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null, SelectedItem));
            }
        }

        protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (ItemConverter != null && element is ContentControl)
            {
                ((ContentControl)element).Content = ItemConverter.ConvertTo(item, typeof(string));
            }
        }
    }
}
