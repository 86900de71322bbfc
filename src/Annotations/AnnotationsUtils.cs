/*
 * Declares annotation enums for assertion conditions, collection access, implicit-use kinds and
 * implicit-use targets. It also declares a marker attribute for methods that raise property-change
 * notifications, which SettingsDialog puts on RaisePropertyChanged.
 */
using System;

namespace WpfUtils.Annotations
{
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }

    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// UpdatedContent carries the ModifyExistingContent bit as well, so its value is 6.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4
    }

    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    { }

    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is the union of the three flags below (1 | 2 | 4 = 7). C# allows it to be
        /// declared before them.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
