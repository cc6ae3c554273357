/*
 * Defines a country-and-city value type for web controls and the design-time support around it.
 * Location keeps two strings and stores them in ASP.NET view state as a Pair.
 * LocationTypeConverter turns "country, city" text into a Location and back, and builds an
 * InstanceDescriptor so a designer can write a call to the two-string constructor. LocationEditor
 * opens a modal form that is seeded with the current fields and returns a new Location.
 * MyControlLabelDesigner draws a styled label that shows the control's ID, and DemoControl is a
 * Label subclass that adds nothing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Globalization;


namespace MyControlLibrary
{
    /// <summary>
    /// Annotations on the Location type
    /// add a special converter and editor
    /// </summary>
    [TypeConverter(typeof(LocationTypeConverter))]
    [Editor(typeof(LocationEditor), typeof(UITypeEditor))]
    [Serializable]
    public class Location : System.Web.UI.IStateManager
    {
        private string _country;
        private string _city;

        /// <summary>
        /// Empty is one shared instance whose country and city are both null. The converter checks
        /// for it by reference, so a Location built elsewhere with the default constructor is not
        /// treated as empty.
        /// </summary>
        public static readonly Location Empty;

        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                _country = value;
            }
        }


        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                _city = value;
            }
        }

        static Location()
        {
            Empty = new Location();
        }


        // Fields
        private bool _isTrackingViewState = false;

        public Location() { }

        public Location(string country, string city)
        {
            _country = country;
            _city = city;
        }

        public override string ToString()
        {
            // String.Format writes null arguments as empty text, so new Location(null, "Madrid")
            // gives ", Madrid".
            return string.Format("{0}, {1}", _country, _city);
        }

        #region IStateManager Members

        public bool IsTrackingViewState
        {
            get { return _isTrackingViewState;  }
        }

        public void TrackViewState()
        {
            _isTrackingViewState = true;
        }

        public void LoadViewState(object state)
        {
            if (state != null)
            {
                if (state is System.Web.UI.Pair)
                {
                    var pair = state as System.Web.UI.Pair;
                    // The pair holds city first and country second. This order must stay the same
                    // as in SaveViewState, or the two fields come back swapped.
                    _city = pair.First as string;
                    _country = pair.Second as string;
                }
            }
        }

        public object SaveViewState()
        {
            return new System.Web.UI.Pair(_city, _country);
        }

        #endregion
    }

    public class LocationTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Accepting strings lets a property grid or markup attribute give the value as typed
            // text.
            if (sourceType == typeof(string))
            {
                return true;
            }
            else
            {
                return base.CanConvertFrom(context, sourceType);
            }
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string))
            {
                return base.ConvertFrom(context, culture, value);
            }

            string strValue = ((string)value).Trim();

            if (strValue.Length == 0)
            {
                // Blank or all-whitespace text maps to the shared Empty instance. ConvertTo then
                // turns Empty back into string.Empty, so blank text round-trips.
                return Location.Empty;
            }

            char[] splitter = new char[]{','};

            // This splits on every comma and trims both parts, so "Spain, Madrid" gives a city of
            // "Madrid". A text with no comma or with more than one comma falls through and comes
            // back as Location.Empty.
            string[] split = ((string)value).Split(splitter);

            // "Spain, Madrid" splits into "Spain" and " Madrid", and trimming gives country
            // "Spain" and city "Madrid".
            if (split.Length == 2)
            {
                string country = split[0].Trim();
                string city = split[1].Trim();

                return new Location(country,
                                      city);
            }

            // and if you fall through to here, you got an error
            return Location.Empty;

        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {

            // An InstanceDescriptor is what the designer's code serializer needs to write the
            // value as a constructor call.
            if (destinationType == typeof(string) ||
                destinationType == typeof(InstanceDescriptor))
                return true;
            else
                return base.CanConvertTo(context, destinationType);

        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {

            // The descriptor points at the (string, string) constructor with Country and City as
            // arguments, so the value is written as new Location("Spain", "Madrid"). If no such
            // constructor is found, control falls through to the later checks.
            if (destinationType == typeof(InstanceDescriptor))
            {
                Location location = value as Location;

                // First, try and locate a constructor
                Type[] paramTypes = new Type[2] { typeof(string), typeof(string) };

                System.Reflection.MemberInfo memberInfo = typeof(Location).GetConstructor(paramTypes);
                if (memberInfo != null)
                {
                   var paramValues = new object[] { location.Country,
                                                    location.City };

                    InstanceDescriptor id = new InstanceDescriptor(memberInfo, paramValues);
                    return id;
                }

            }
            // common string conversion code
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    Location location = value as Location;
                    // This is a reference comparison, so only the shared Empty instance gives an
                    // empty string. Any other Location is formatted through ToString.
                    if (location != Location.Empty)
                    {
                        return location.ToString();
                    }
                }
                return string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);

        }
    }


    public class MyControlLabelDesigner : System.Web.UI.Design.ControlDesigner
    {
        public override string GetDesignTimeHtml()  
        {
            // The component's ID is put into the label twice, once as its id attribute and once as
            // its visible text.
            System.Web.UI.Control ctrl = this.Component as System.Web.UI.Control;
            string id = ctrl.ID;


            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat(@"<label id='{0}' style='align:center;font-size:small;font-weight:bold;color:#00008b;valign:middle;background-color:#f0f0f0;border-width:2px;border-style:outset;height:20px;width:20px;'><center>{0}</center></label>", id);
        
            return sb.ToString();
        }
    }

    public class LocationEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show a button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            System.Windows.Forms.Design.IWindowsFormsEditorService service =
                provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService))
                as System.Windows.Forms.Design.IWindowsFormsEditorService;

            if (service != null)
            {
                // A null value, or one that is not a Location, seeds the form from Empty, whose
                // fields are null.
                Location location = (value as Location) ?? Location.Empty;
                using (MyLocationEditorForm form =
                    new MyLocationEditorForm(location.Country, location.City))
                {
                    service.ShowDialog(form);
                    // A new Location is built from the form's fields after the dialog closes, and
                    // the value passed in is left unchanged. The using block disposes the form
                    // after the return value has been built.
                    return new Location(form.Country, form.City);
                }
            }
            else
                return base.EditValue(context, provider, value);
        }
    }
}

namespace MyControlLibrary
{
    /// <summary>
    /// Everything here comes from Label, because this class adds no members.
    /// </summary>
    public class DemoControl : System.Web.UI.WebControls.Label
    {
    }
}
