/*
 * Holds a CSS class attribute value as an ordered list of class names. Add, Remove and Replace
 * return the same instance, so calls can be chained. The implicit string conversion joins the
 * names back with single spaces, in the order they were parsed or added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelmeNix.Web.UI
{
    public sealed class CssClassCollection
    {
        private List<string> Entries { get; set; }

        private CssClassCollection()
        {
            this.Entries = new List<string>();
        }

        public CssClassCollection(string value) : this()
        {
            // A null value gives an empty collection. Otherwise the value is split on single
            // spaces, so "btn active" gives the two entries "btn" and "active".
            Entries.AddRange((value?.Split(' ') ?? new string[0]));
        }

        public CssClassCollection Add(string cssClass)
        {
            // The comparison is case-sensitive, so "Active" is still added when "active" is
            // already present.
            if (!String.IsNullOrWhiteSpace(cssClass) && !Entries.Contains(cssClass))
            {
                Entries.Add(cssClass);
            }

            return this;
        }

        public CssClassCollection Remove(string cssClass)
        {
            if (!String.IsNullOrWhiteSpace(cssClass) && Entries.Contains(cssClass))
            {
                Entries.Remove(cssClass);
            }

            return this;
        }

        public CssClassCollection Replace(string removedClass, string addedClass)
        {
            // If removedClass and addedClass are the same name, the class ends up moved to the end
            // of the list.
            Remove(removedClass);
            Add(addedClass);

            return this;
        }

        
        public static implicit operator string(CssClassCollection source)
        {
            var cssClass = String.Empty;

            // An empty collection converts to String.Empty.
            if (source.Entries.Count > 0)
            {
                cssClass = String.Join(" ", source.Entries);
            }

            return cssClass;
        }
    }
}
