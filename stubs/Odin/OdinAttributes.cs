// Stand-in for Sirenix.OdinInspector: inspector attributes only; they take their arguments and do nothing at run time.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Odin's ButtonSizes also has Small, Large and Gigantic; only Medium is kept here.
    /// </summary>
    public enum ButtonSizes { Medium = 22 }
    public enum InlineEditorModes { LargePreview = 4 }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class AssetListAttribute : Attribute { public string Path; }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class BoxGroupAttribute : Attribute
    {
        /// <summary>
        /// The constructors here drop their arguments, unlike Odin's attributes, which keep them as
        /// fields for the inspector to read.
        /// </summary>
        public BoxGroupAttribute(string group, bool showLabel = true) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string name) { }
        public ButtonAttribute(ButtonSizes size) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class EnableIfAttribute : Attribute
    {
        public EnableIfAttribute(string condition, object optionalValue = null) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, object optionalValue = null) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition, object optionalValue = null) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InlineEditorAttribute : Attribute
    {
        public bool DrawHeader = true; public bool DrawGUI = true;
        public InlineEditorAttribute(InlineEditorModes mode) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TabGroupAttribute : Attribute
    {
        public TabGroupAttribute(string tab) { }
    }
}
