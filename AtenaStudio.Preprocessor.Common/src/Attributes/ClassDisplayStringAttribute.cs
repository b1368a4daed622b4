/*
 * Lets a class carry display metadata (name, short name, description, prompt, group, order and
 * auto-generate flags) by holding a private DataAnnotations DisplayAttribute and forwarding each
 * property and getter to it. The constructors set Name, and in one case ResourceType, so the Get
 * methods resolve text through that inner attribute: the literal text when no resource type is
 * set, otherwise a lookup on the resource type. At most one may be applied to a class, and
 * subclasses do not inherit it.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Attributes
{
    /// <summary>
    /// A custom attribute to add a display label to a class
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ClassDisplayStringAttribute : Attribute
    {
        /// <summary>
        /// Holds every value; this attribute keeps no state of its own, so both constructors must
        /// create it before any property is set.
        /// </summary>
        private readonly DisplayAttribute _attribute;

        public ClassDisplayStringAttribute(string text)
        {
            _attribute = new DisplayAttribute();
            Name = text;
        }

        /// <summary>
        /// With a resource type, GetName treats text as the name of a static string property on
        /// resourceType, not as literal display text.
        /// </summary>
        public ClassDisplayStringAttribute(string text, Type resourceType)
        {
            _attribute = new DisplayAttribute();
            Name = text;
            ResourceType = resourceType;
        }

        public string ShortName
        {
            get => _attribute.ShortName;
            set => _attribute.ShortName = value;
        }
        public string Name
        {
            get => _attribute.Name;
            set => _attribute.Name = value;
        }

        public string Description
        {
            get => _attribute.Description;
            set => _attribute.Description = value;
        }

        public string Prompt
        {
            get => _attribute.Prompt;
            set => _attribute.Prompt = value;
        }

        public string GroupName
        {
            get => _attribute.GroupName;
            set => _attribute.GroupName = value;
        }

        public Type ResourceType
        {
            get => _attribute.ResourceType;
            set => _attribute.ResourceType = value;
        }

        /// <summary>
        /// DisplayAttribute throws when this getter is read before a value was assigned;
        /// GetAutoGenerateField returns null in that case instead.
        /// </summary>
        public bool AutoGenerateField
        {
            get => _attribute.AutoGenerateField;
            set => _attribute.AutoGenerateField = value;
        }

        public bool AutoGenerateFilter
        {
            get => _attribute.AutoGenerateFilter;
            set => _attribute.AutoGenerateFilter = value;
        }

        /// <summary>
        /// Like AutoGenerateField, reading this before assignment throws inside DisplayAttribute,
        /// while GetOrder returns null.
        /// </summary>
        public int Order
        {
            get => _attribute.Order;
            set => _attribute.Order = value;
        }

        public string GetShortName()
        {
            return _attribute.GetShortName();
        }

        public string GetName()
        {
            return _attribute.GetName();
        }

        public string GetDescription()
        {
            return _attribute.GetDescription();
        }

        public string GetPrompt()
        {
            return _attribute.GetPrompt();
        }

        public string GetGroupName()
        {
            return _attribute.GetGroupName();
        }

        /// <summary>
        /// Returns null when AutoGenerateField was never assigned, so callers can tell unset apart
        /// from false.
        /// </summary>
        public bool? GetAutoGenerateField()
        {
            return _attribute.GetAutoGenerateField();
        }

        public bool? GetAutoGenerateFilter()
        {
            return _attribute.GetAutoGenerateFilter();
        }

        public int? GetOrder()
        {
            return _attribute.GetOrder();
        }
    }
}
