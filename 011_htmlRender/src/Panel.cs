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
    /// Writes only an opening div tag; children in Controls are not visited.
    /// </summary>
    public override void RenderControl(HtmlTextWriter writer)
    {

      writer.RenderBeginTag(HtmlTextWriterTag.Div);
    }
  }
}
