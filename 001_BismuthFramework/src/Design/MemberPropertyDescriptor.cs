/*
 * Gives fields and properties one reflection-backed PropertyDescriptor base, so type converters
 * can describe members by their MemberInfo. Subclasses supply the type and the get/set logic. This
 * base fixes identity to the wrapped member and marks values as always writable and always
 * serialized.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Bismuth.Framework.Design
{
    /// <summary>
    ///     This base PropertyDescriptor allows the extended
    ///     TypeConverters to be used at both design-time and
    ///     runtime for standard properties and fields.
    /// </summary>
    public abstract class MemberPropertyDescriptor : PropertyDescriptor
    {
        private MemberInfo _member;

        /// <summary>
        /// Passes the member's name and all its attributes, inherited ones included, to the base
        /// descriptor, so attribute-driven metadata such as categories carries over.
        /// </summary>
        public MemberPropertyDescriptor(MemberInfo member)
            : base(member.Name, (Attribute[])member.GetCustomAttributes(typeof(Attribute), true))
        {
            _member = member;
        }

        /// <summary>
        /// Reports the type that declares the member, which may be a base class of the component
        /// actually being edited.
        /// </summary>
        public override Type ComponentType
        {
            get {
                return _member.DeclaringType; }
        }

        /// <summary>
        /// Always writable, even for members that a subclass cannot actually set.
        /// </summary>
        public override bool IsReadOnly
        {
            get {
                return false; }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Two descriptors are equal when they wrap equal MemberInfo objects, whatever their
        /// concrete subclass. GetHashCode uses the same member, so the two stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            MemberPropertyDescriptor other = obj as MemberPropertyDescriptor;
            return other != null && other._member.Equals(_member);
        }

        public override int GetHashCode()
        {
            return _member.GetHashCode();
        }

        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// Always true, so serializers write the value even when it equals a default; reset is not
        /// supported.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
    }
}
