using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace GarneVio.Client.Wpf.Resotre.Helpers
{
    /// <summary>
    /// Helper class used to simplify the operations of a combo box with items given by a list
    /// </summary>
    internal class ComboBoxHelper
    {
        /// <summary>
        /// Selects the specified element from the items of a combo box.
        /// </summary>
        /// <typeparam name="T">The type of the element.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="items">The items of the combo box.</param>
        /// <param name="comboBox">The combo box.</param>
        public void Select<T>(T element, List<ComboBoxItem> items, ComboBox comboBox)
        {
            ComboBoxItem item = GetFirst(element, items);

            if (item != null)
            {
                comboBox.SelectedItem = item;
            }
        }

        /// <summary>
        /// Removes the specified element from the items of the combo box.
        /// </summary>
        /// <typeparam name="T">The type of the element.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="items">The items of the combo box.</param>
        public void Remove<T>(T element, List<ComboBoxItem> items)
        {
            ComboBoxItem item = GetFirst(element, items);
            if (item != null)
            {
                items.Remove(item);
            }
        }

        /// <summary>
        /// Renames the specified element in the items of the combo box.
        /// </summary>
        /// <typeparam name="T">The type of the element.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="items">The items.</param>
        /// <param name="value">The value.</param>
        public void Rename<T>(T element, List<ComboBoxItem> items, string value)
        {
            ComboBoxItem item = GetFirst(element, items);
            if (item != null)
            {
                item.Content = value;
            }
        }

        /// <summary>
        /// Gets the first element from the items of the combo box.
        /// </summary>
        /// <typeparam name="T">The type of the element.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="items">The items.</param>
        /// <returns>The first element from the items of the combo box.</returns>
        private ComboBoxItem GetFirst<T>(T element, List<ComboBoxItem> items)
        {
            if (items.Any())
            {
                return items.FirstOrDefault(t => ((T)t.Tag).Equals(element));
            }

            return null;
        }
    }
}
