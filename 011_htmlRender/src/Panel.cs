using System.Web.UI;

namespace htmlRender
{
    /// <summary>
    /// Summary description for Panel
    /// </summary>
  public class Panel : Control
  {
    public override string ID { get => base.ID;
        set => base.ID = value;
    }

    /// <summary>
    /// Writes an empty div; the local Control class holds no children.
    /// </summary>
    public override void RenderControl(HtmlTextWriter writer)
    {

      writer.RenderBeginTag(HtmlTextWriterTag.Div);
      writer.RenderEndTag();
    }
  }
}
