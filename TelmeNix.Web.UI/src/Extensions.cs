/*
 * Extension methods for WebForms pages and controls. They find the control that caused a postback,
 * search the control tree by type and ID, and remove a control from nested collections. They also
 * cover ScriptManager data items, view-state defaults and the chain of master pages. The
 * descendant searches walk the tree recursively in pre-order and return arrays. The single-result
 * variants take the first element of those arrays, so a match on the source control itself wins
 * over any child. The ancestor searches follow Parent links upward and never test the source
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace TelmeNix.Web.UI
{
    public static class Extensions
    {
        /// <summary>
        /// Returns null when the request is not a postback, when no control is found, or when the
        /// control found is not a T.
        /// </summary>
        public static T GetPostBackControlOfType<T>(this Page page) where T : class
        {
            T control = null;

            if (page.IsPostBack)
            {
                // This field is filled for postbacks raised through script. Plain submit buttons
                // leave it empty and post their own name as a form key instead.
                var controlName = page.Request.Params["__EVENTTARGET"];

                if (!String.IsNullOrEmpty(controlName))
                {
                    control = page.FindControl(controlName) as T;
                }
                else
                {
                    string controlId = null;
                    Control c = null;

                    foreach (string key in page.Request.Form)
                    {
                        // Image buttons post their click coordinates as "name.x" and "name.y".
                        // Stripping the two-character suffix leaves the control name, so "btnGo.x"
                        // becomes "btnGo".
                        if (key.EndsWith(".x") || key.EndsWith(".y"))
                        {
                            controlId = key.Substring(0, key.Length - 2);
                            c = page.FindControl(controlId);
                        }
                        else
                        {
                            c = page.FindControl(key);
                        }

                        // The first form key that resolves to a button control ends the loop. If
                        // that button is not a T, the method returns null without checking further
                        // keys.
                        if (!(c is IButtonControl))
                            continue;
                  
                        control = c as T;
                        break;
                    }
                }
            }

            return control;
        }

        public static ContentPlaceHolder FindContentPlaceHolder(this MasterPage source, string id)
        {
            // Placeholders with the same ID can exist at several master-page levels. Only one
            // whose template control is of this master's type, or derives from it, is accepted.
            var contentPlaceHolder = source.FindDescendantControlsOfType<ContentPlaceHolder>(id)
                .Where(q_cph => (q_cph.TemplateControl != null) && source.GetType().IsAssignableFrom(q_cph.TemplateControl.GetType())).FirstOrDefault();

            return contentPlaceHolder;
        }

        public static T FindControlOfType<T>(this Control source, string id) where T : Control
        {
            // The lookup goes through FindControl, so it searches the naming container. A result
            // of the wrong type gives null.
            return source.FindControl(id) as T;
        }

        public static IEnumerable<T> FindControlsOfType<T>(this Control source) where T : Control
        {
            var list = new List<T>();

            // Only the direct children of the source's naming container are scanned, not the
            // source's own children and not deeper levels. The source itself can therefore be
            // among the results.
            foreach (Control c in source.NamingContainer.Controls)
            {
                if ((c as T) != null)
                {
                    list.Add(c as T);
                }
            }

            return list.ToArray();
        }

        public static T FindDescendantControlOfType<T>(this Control source) where T : Control
        {
            return source.FindDescendantControlsOfType<T>().FirstOrDefault();
        }

        public static IEnumerable<T> FindDescendantControlsOfType<T>(this Control source) where T : Control
        {
            var list = new List<T>();

            // The source is listed before its children, and each child's subtree is listed before
            // the next child's. For a panel P holding textboxes A then B, a search for TextBox
            // returns A, B.
            if (source is T && !list.Contains(source))
            {
                list.Add(source as T);
            }

            if (source.HasControls())
            {
                foreach (Control childControl in source.Controls)
                {
                    list.AddRange(childControl.FindDescendantControlsOfType<T>());
                }
            }

            return list.ToArray();
        }

        public static T FindDescendantControlOfType<T>(this Control source, string id) where T : Control
        {
            return source.FindDescendantControlsOfType<T>(id).FirstOrDefault();
        }

        public static IEnumerable<T> FindDescendantControlsOfType<T>(this Control source, string id) where T : Control
        {
            var list = new List<T>();

            // The ID is compared with ordinal, case-sensitive string equality, and matches are
            // collected from the whole subtree.
            if (source.ID == id && source is T)
            {
                list.Add(source as T);
            }

            if (source.HasControls())
            {
                foreach (Control childControl in source.Controls)
                {
                    list.AddRange(childControl.FindDescendantControlsOfType<T>(id));
                }
            }

            return list.ToArray();
        }

        public static T FindAncestorControlOfType<T>(this Control source, string id) where T : Control
        {
            // The search starts at the parent and recurses upward until a parent is a T with an
            // equal ID. It returns null at the top of the tree.
            var parent = source.Parent;

            if (parent != null && (!(parent is T) || parent.ID != id))
            {
                parent = (Control)parent.FindAncestorControlOfType<T>(id);
            }

            return parent as T;
        }

        public static T FindAncestorControlOfType<T>(this Control source) where T : Control
        {
            // The nearest ancestor of type T is returned, or null when no ancestor matches.
            var parent = source.Parent;

            if (parent != null && !(parent is T))
            {
                parent = (Control)parent.FindAncestorControlOfType<T>();
            }

            return parent as T;
        }

        public static void RemoveDescendant(this ControlCollection source, Control value)
        {
            // The value is looked for in the Controls of each member of source and of their
            // descendants, not among the members of source itself. Removal happens at every level
            // where it is found.
            foreach (Control control in source)
            {
                if (control.HasControls())
                {
                    if (control.Controls.Contains(value))
                    {
                        control.Controls.Remove(value);
                    }

                    control.Controls.RemoveDescendant(value);
                }
            }
        }

        /// <summary>
        /// Registers and stores string data within a literal for later access from javascript
        /// </summary>
        /// <param name="source">The extension method target</param>
        /// <param name="key">The key used for registering data and querying by id for javascript access</param> 
        /// <param name="dataItem">The data to register</param>
        public static void RegisterDataItem(this ScriptManager source, string key, string dataItem)
        {
            source.RegisterDataItem(key, dataItem, false);
        }

        /// <summary>
        /// Registers and stores data within a literal for later access from javascript
        /// </summary>
        /// <param name="source">The extension method target</param>
        /// <param name="key">The key used for registering data and querying by id for javascript access</param> 
        /// <param name="dataItem">The data to register</param>
        /// <param name="isJsonSerialized">Specifies whether or not the data is stored as JSON</param>
        public static void RegisterDataItem(this ScriptManager source, string key, string dataItem, bool isJsonSerialized)
        {
            // The Literal is created only so the key can be passed as a control ID. It is not
            // added to any control tree here.
            source.RegisterDataItem(new Literal() { ID = key }, dataItem, isJsonSerialized);
        }

        public static T SafeGet<T>(this StateBag source, string key, T @default)
        {
            T value = default(T);

            // A missing or null entry is first filled with the default, so the default is stored
            // in the state bag. The cast below throws InvalidCastException if the stored value is
            // not a T.
            if (source[key] == null)
            {
                source.Add(key, @default);
            }

            value = (T)source[key];

            return value;
        }

        /// <summary>
        /// Retrieves master pages, starting in inheritence order (top-most to parent master page) 
        /// </summary>
        /// <param name="source">The <see cref="Page"/> as the extension method target</param>
        public static IEnumerable<MasterPage> MasterPages(this Page source)
        {
            var masterPages = new List<MasterPage>();

            // The list starts at the page's own master and moves outward. A page using
            // Inner.master, which in turn uses Outer.master, gives [Inner, Outer]. A page without
            // a master gives an empty list.
            for (var master = source.Master; master != null; master = master.Master)
            {
                masterPages.Add(master);
            }

            return masterPages;
        }

    }
}
