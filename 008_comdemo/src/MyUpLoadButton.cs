/*
 * Defines a plain settings holder with an enabled flag, two integer timings and a callback string,
 * and a Button subclass that carries one such holder in a public field.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace com.demo
{
    public class UploadProgress
    {
        private int dueTime;
        private int period;
        private bool enabled;
        private string callback;
        public int DueTime { get { return dueTime; } set { dueTime = value; } }
        public int Period { get { return period; } set { period = value; } }
        public bool Enabled { get { return enabled; } set { enabled = value; } }
        public string Callback { get { return callback; } set { callback = value; } }
        public UploadProgress() { }
        /// <summary>
        /// Stores all four values as given, unchecked; the parameterless constructor leaves them
        /// false, zero, zero and null.
        /// </summary>
        public UploadProgress(bool enabled, int dueTime, int period, string callback)
        {
            this.enabled = enabled;
            this.dueTime = dueTime;
            this.period = period;
            this.callback = callback;
        }

    }
    public class MyUpLoadButton:Button
    {
        [Category("Appearance")]
        public UploadProgress UploadProgressSetting;
    }
}
