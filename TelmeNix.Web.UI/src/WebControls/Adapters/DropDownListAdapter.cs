using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.Adapters;

namespace TelmeNix.Web.UI.WebControls.Adapters
{
    public class DropDownListAdapter : WebControlAdapter
    {
        private const string OptionGroupAttributeName = "optgroup";

        /// <summary>
        /// Items that share the same "optgroup" attribute value next to each other go in one
        /// optgroup; the same name appearing again after a different group opens a new one.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            DropDownList list = (Control as DropDownList);
            List<string> ConsumedIndices = new List<string>();

            String group = null;
            String groupName = null;


            foreach (ListItem item in list.Items)
            {
                // groupName holds the previous item's group and group holds the current one, so
                // each item is compared with the one before it.
                groupName = group;

                group = item.Attributes[OptionGroupAttributeName];

                if (groupName == null)
                {
                    if (group == null)
                    {
                        // case 1 - no optgroup before and no optgroup here
                        // nothing to do, render item afterwards
                        RenderListItem(item, writer);
                    }
                    else
                    {
                        // case 2 - no optgroup before and optgroup starts here
                        // open new optgroup and then render list items
                        RenderOptionGroupBeginTag(group, writer);
                        RenderListItem(item, writer);
                    }

                }
                else
                {

                    if (group == null)
                    {
                        // case 3 - optgroup existed before but optgroup ends
                        // close existing optgroup and then render list items
                        RenderOptionGroupEndTag(writer);
                        RenderListItem(item, writer);

                    }
                    else
                    {
                        if (groupName == group)
                        {
                            // case 4 - optgroup existed before and still exists
                            // nothing to do, render item afterwards
                            RenderListItem(item, writer);
                        }
                        else
                        {
                            // case 5 - optgroup existed before but different optgroup starts
                            // close existing optgroup and then render list items     
                            RenderOptionGroupEndTag(writer);
                            RenderOptionGroupBeginTag(group, writer);

                            RenderListItem(item, writer);
                        }
                    }

                }

                // Every value must be registered, or a posted value that was not registered is
                // rejected by event validation.
                Page.ClientScript.RegisterForEventValidation(Control.UniqueID, item.Value);
            }

            // finish DropDownList with closing optgroup if still open
            if (group != null)
            {
                RenderOptionGroupEndTag(writer);
            }
        }

        private void RenderOptionGroupBeginTag(String name, HtmlTextWriter writer)
        {
            writer.WriteBeginTag(OptionGroupAttributeName);
            writer.WriteAttribute("label", name, true);
            writer.Write('>');
            writer.WriteLine();
        }

        private void RenderOptionGroupEndTag(HtmlTextWriter writer)
        {
            writer.WriteEndTag(OptionGroupAttributeName);
            writer.WriteLine();
        }

        private void RenderListItem(ListItem item, HtmlTextWriter writer)
        {
            writer.WriteBeginTag("option");
       
            writer.WriteAttribute("value", item.Value, true);

            if (item.Selected)
            {
                writer.WriteAttribute("selected", "selected", false);
            }

            if (!item.Enabled)
            {
                writer.WriteAttribute("disabled", "disabled", false);
            }

            // The optgroup attribute is also written onto the option, since every attribute is
            // copied.
            foreach(var key in item.Attributes.Keys)
            {
                writer.WriteAttribute((string)key, item.Attributes[(string)key], true);
            }

            writer.Write('>');

            // The text is HTML-encoded so that markup in an item is shown as text.
            HttpUtility.HtmlEncode(item.Text, writer);

            writer.WriteEndTag("option");
            writer.WriteLine();
        }
    }
}
