// Stand-in for Sirenix.OdinInspector: inspector attributes only; they carry their arguments and do nothing at run time.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small = 0, Medium = 22, Large = 31, Gigantic = 62 }
    public enum InlineEditorModes { GUIOnly, GUIAndHeader, GUIAndPreview, SmallPreview, LargePreview, FullEditor }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class AssetListAttribute : Attribute { public string Path; }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class BoxGroupAttribute : Attribute
    {
        public string GroupID; public bool ShowLabel;
        public BoxGroupAttribute(string group, bool showLabel = true) { GroupID = group; ShowLabel = showLabel; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ButtonAttribute : Attribute
    {
        public string Name; public int ButtonHeight;
        public ButtonAttribute() { }
        public ButtonAttribute(string name) { Name = name; }
        public ButtonAttribute(ButtonSizes size) { ButtonHeight = (int)size; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class EnableIfAttribute : Attribute
    {
        public string Condition; public object Value;
        public EnableIfAttribute(string condition, object optionalValue = null) { Condition = condition; Value = optionalValue; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowIfAttribute : Attribute
    {
        public string Condition; public object Value;
        public ShowIfAttribute(string condition, object optionalValue = null) { Condition = condition; Value = optionalValue; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HideIfAttribute : Attribute
    {
        public string Condition; public object Value;
        public HideIfAttribute(string condition, object optionalValue = null) { Condition = condition; Value = optionalValue; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InlineEditorAttribute : Attribute
    {
        public InlineEditorModes Mode; public bool DrawHeader = true; public bool DrawGUI = true;
        public InlineEditorAttribute(InlineEditorModes mode = InlineEditorModes.GUIOnly) { Mode = mode; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class MinMaxSliderAttribute : Attribute
    {
        public float MinValue, MaxValue; public bool ShowFields;
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { MinValue = minValue; MaxValue = maxValue; ShowFields = showFields; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TabGroupAttribute : Attribute
    {
        public string TabName;
        public TabGroupAttribute(string tab) { TabName = tab; }
    }
}
