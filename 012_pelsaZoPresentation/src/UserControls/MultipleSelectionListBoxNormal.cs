/*
 * A ListBox subclass that keeps MultipleSelectItems and SelectedItems in step in both directions.
 * A user's selection change pushes the SelectedItems collection into the property. Setting the
 * property, for example from a binding, replaces the selection with the given list's items. The
 * static changedStatus flag silences the push-back while the callback edits the selection. Because
 * the flag is static, all instances share it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Linq;

namespace pelsaZo.Presentation.UserControls
{
    public class MultipleSelectionListBoxNormal : ListBox
    {
        public MultipleSelectionListBoxNormal()
        {
            this.SelectionChanged += (a, b) =>
            {
                if (!changedStatus)
                {
                    // The SelectedItems collection itself is assigned, so afterwards the property
                    // and the selection are the same object.
                    this.MultipleSelectItems = this.SelectedItems;
                }
            };
        }

        public IList MultipleSelectItems
        {
            get { return (IList)this.GetValue(MultipleSelectItemsProperty); }
            set { this.SetValue(MultipleSelectItemsProperty, value); }
        }
        private static bool changedStatus = false;
        public static readonly DependencyProperty MultipleSelectItemsProperty =
            DependencyProperty.Register("MultipleSelectItems", typeof(IList)
            , typeof(MultipleSelectionListBoxNormal), new PropertyMetadata((s, e) =>
            {
                changedStatus = true;
                var ItemSource = s as MultipleSelectionListBoxNormal;
                // In single-selection mode the incoming list is ignored and the selection is left
                // as it is.
                if (ItemSource.SelectionMode == SelectionMode.Single)
                {
                    changedStatus = false;
                    return;
                }
                var MultiItemSource = ItemSource.MultipleSelectItems;

                // When the incoming list is SelectedItems itself, clearing it would empty the very
                // list about to be copied, so the clear is skipped.
                if (!ReferenceEquals(MultiItemSource, ItemSource.SelectedItems))
                {
                    ItemSource.SelectedItems.Clear();
                }

                if (MultiItemSource != null)
                {
                    var collection = (MultiItemSource as IEnumerable).Cast<object>();
                    if (collection.Count() > 0)
                    {
                        for (int i = 0; i < collection.Count(); i++)
                        {
                            // Earlier selections were cleared above, so only the bound list's
                            // items end up selected.
                            ItemSource.SelectedItems.Add(collection.ElementAt(i));
                        }
                    }
                }
                changedStatus = false;
            }));
    }
}
