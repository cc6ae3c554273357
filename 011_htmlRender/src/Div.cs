/*
 * Renders a div element and writes each child control inside it, in collection order.
 */
using System.Web.UI;

namespace htmlRender
{
    /// <summary>
    /// Summary description for Div
    /// </summary>
  public class Div : System.Web.UI.Control
  {
    public override void RenderControl(HtmlTextWriter writer) 
    {

      writer.RenderBeginTag(HtmlTextWriterTag.Div);
			foreach(System.Web.UI.Control _control in this.Controls) {
				_control.RenderControl(writer);
			}
      // Closes the div after all children.
      writer.RenderEndTag();
    }
  }
}
