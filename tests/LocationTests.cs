/*
 * Exercises Location's type converter, its view-state save and load, and LocationEditor, fetching
 * the converter through TypeDescriptor as a property grid does. The editor test supplies two
 * service providers: one hands back a stub editor service whose ShowDialog answers OK at once
 * without showing anything, and one offers no services, so both outcomes of EditValue are covered.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using MyControlLibrary;
using Xunit;

namespace Tests
{
    public class LocationTests
    {
        /// <summary>
        /// One converter is shared by every test in the class.
        /// </summary>
        static readonly TypeConverter converter = TypeDescriptor.GetConverter(typeof(Location));

        [Fact]
        public void TextRoundTripKeepsBothParts()
        {
            string text = converter.ConvertToString(new Location("Spain", "Madrid"));
            Location back = (Location)converter.ConvertFromString(text);
            Assert.Equal("Spain, Madrid", text);
            Assert.Equal("Spain", back.Country);
            Assert.Equal("Madrid", back.City);
        }

        [Theory]
        [InlineData("  ")]
        [InlineData("Spain")]
        [InlineData("Spain, Madrid, Centro")]
        public void TextWithoutExactlyOneCommaIsEmpty(string text)
        {
            // Same, not Equal: any text that does not split into exactly two parts must return the
            // single shared Location.Empty instance; a blank string, one part and three parts are
            // tried.
            Assert.Same(Location.Empty, converter.ConvertFromString(text));
        }

        [Fact]
        public void InstanceDescriptorNamesTheCountryCityConstructor()
        {
            InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(new Location("Spain", "Madrid"), typeof(InstanceDescriptor));
            // The descriptor must name the two-string constructor and carry the parts in that
            // order, which is what generated code uses to rebuild the value.
            Assert.Equal(typeof(Location).GetConstructor(new[] { typeof(string), typeof(string) }), descriptor.MemberInfo);
            Assert.Equal(new object[] { "Spain", "Madrid" }, descriptor.Arguments);
        }

        [Fact]
        public void ViewStateRestoresBothFieldsAndIgnoresOtherStates()
        {
            Location copy = new Location();
            copy.LoadViewState(new Location("Spain", "Madrid").SaveViewState());
            // A state that is not the saved pair is ignored, so the values loaded on the line
            // before survive.
            copy.LoadViewState("not a pair");
            Assert.Equal("Spain", copy.Country);
            Assert.Equal("Madrid", copy.City);
        }

        class EditorService : IWindowsFormsEditorService, IServiceProvider
        {
            public object GetService(Type serviceType)
            {
                // Only the editor service is offered; any other request gets null.
                return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            }
            /// <summary>
            /// Answers OK without showing the dialog, so the editor's result is a new instance
            /// holding the same parts as the value passed in.
            /// </summary>
            public DialogResult ShowDialog(Form dialog) { return DialogResult.OK; }
            public void CloseDropDown() { }
            public void DropDownControl(Control control) { }
        }

        class NoServices : IServiceProvider
        {
            public object GetService(Type serviceType) { return null; }
        }

        [Fact]
        public void EditorReturnsTheDialogsValueOrTheOneItWasHanded()
        {
            Location value = new Location("Spain", "Madrid");
            LocationEditor editor = new LocationEditor();
            Location edited = (Location)editor.EditValue(null, new EditorService(), value);
            Assert.NotSame(value, edited);
            Assert.Equal("Spain", edited.Country);
            Assert.Equal("Madrid", edited.City);
            // With no editor service available the editor hands back the very object it was given.
            Assert.Same(value, editor.EditValue(null, new NoServices(), value));
        }
    }
}
