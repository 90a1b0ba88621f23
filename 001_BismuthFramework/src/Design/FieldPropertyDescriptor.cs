/*
 * Exposes a public field through the PropertyDescriptor API using reflection. Reads and writes go
 * straight to the FieldInfo, the reported type is the field's type, and every write raises the
 * value-changed notification.
 */
using System;
using System.Reflection;

namespace Bismuth.Framework.Design
{
    public class FieldPropertyDescriptor : MemberPropertyDescriptor
    {
        private FieldInfo _field;

        public FieldPropertyDescriptor(FieldInfo field)
            : base(field)
        {
            _field = field;
        }

        public override Type PropertyType
        {
            get { return _field.FieldType; }
        }

        public override object GetValue(object component)
        {
            return _field.GetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            _field.SetValue(component, value);
            // Raised after the write so that listeners such as property grids see the new value.
            this.OnValueChanged(component, EventArgs.Empty);
        }
    }
}
