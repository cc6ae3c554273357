/*
 * Writes a div holding a hidden myData field to the console in several ways: Main renders a Hidden
 * control nested in a Div, and the other methods build the markup with tag enums, raw write calls
 * or a literal string.
 */
using System;
using System.IO;
using System.Web.UI;

namespace htmlRender
{
	class Program
  {
    static void Main(string[] args)
    {
      TextWriter _writer = Console.Out;
      XhtmlTextWriter _html = new XhtmlTextWriter(_writer);

			Hidden _hidden = new Hidden();
			_hidden.ID = "myData";
			_hidden.Value = "Hello, world.";
			Div _div = new Div();
			_div.Controls.Add(_hidden);
			_div.RenderControl(_html);

    }
    private static void htmlWriterWithHtmlTextWriterTag()
    {
      TextWriter _writer = Console.Out;
      XhtmlTextWriter _html = new XhtmlTextWriter(_writer);

      _html.RenderBeginTag(HtmlTextWriterTag.Div);
      // Attributes added before RenderBeginTag attach to the tag it opens, here the input, not the
      // div.
      _html.AddAttribute(HtmlTextWriterAttribute.Value, "Hello, world.");
      _html.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
      _html.AddAttribute(HtmlTextWriterAttribute.Name, "myData");
      _html.RenderBeginTag(HtmlTextWriterTag.Input);
      _html.RenderEndTag();
      _html.RenderEndTag();

    }

    private static void htmlWriterDemo()
    {
      TextWriter _writer = Console.Out;
      XhtmlTextWriter _html = new XhtmlTextWriter(_writer);

      _html.WriteFullBeginTag("div");
      _html.WriteBeginTag("input");
      _html.WriteAttribute("type", "hidden");
      _html.WriteAttribute("name", "myData");
      _html.WriteAttribute("value", "Hello, world.");
      // WriteBeginTag leaves the tag open, so the closing bracket is written by hand after the
      // attributes.
      _html.Write('>');
      _html.WriteEndTag("input");
      _html.WriteEndTag("div");
    }


    private static void TextWriterDemo()
    {
      string _html = "<div><input type='hidden' name='myData'/></div>";

      TextWriter _writer = Console.Out;
      _writer.WriteLine(_html);
    }
  }
}
