/*
 * Helpers for reading typed values from a DataKey and for detecting selection changes in a ListBox
 * by comparing selected counts.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TelmeNix.Web.UI.WebControls
{
    public static class Extensions
    {
        public static T ValueAs<T>(this DataKey source,  string key, T @default = default(T))
        {
            T value = @default;

            // A null DataKey or a null value returns the default. Otherwise Convert.ChangeType
            // converts the value, so "42" read as int gives 42.
            if(source?.Values[key] != null) {
                value = (T)(Convert.ChangeType(source.Values[key], typeof(T)));
            }

            return value;
        }

        public static bool ItemWasSelected(this ListBox source, int lastSelectedCount = 0)
        {
            // Only counts are compared: two previously selected and three now gives true. Swapping
            // one selection for another gives false here and in ItemWasUnselected.
            return source.Items.OfType<ListItem>().Where(l => l.Selected).Count() > lastSelectedCount;
        }

        public static bool ItemWasUnselected(this ListBox source, int lastSelectedCount = 0)
        {
            return source.Items.OfType<ListItem>().Where(l => l.Selected).Count() < lastSelectedCount;
        }
    }
}
