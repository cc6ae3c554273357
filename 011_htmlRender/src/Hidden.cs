/*
 * Writes a hidden HTML input whose name is ID and whose value is Value, by overriding the
 * framework control's Render.
 */
using System;
using System.Web.UI;

namespace htmlRender
{
    public class Hidden : System.Web.UI.Control
    {

        public override String ID
        {
            get;
            set;
        }

        public String Value { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            // The attributes are queued on the writer and applied to the next RenderBeginTag, so
            // they must precede it.
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, ID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Value);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }
}
