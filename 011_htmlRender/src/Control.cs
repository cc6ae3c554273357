/*
 * Base type with a virtual ID and an empty RenderControl that subclasses may override.
 */
using System;
using System.Web.UI;

namespace htmlRender
{
    public class Control
    {
        public virtual String ID
        {
            get;
            set;
        }

        public virtual void RenderControl(HtmlTextWriter writer){}
      
    }
}
