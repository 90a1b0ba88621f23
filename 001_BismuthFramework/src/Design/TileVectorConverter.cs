/*
 * Lets designers and serializers convert TileVector values to and from text and code. It builds on
 * the XNA MathTypeConverter helpers. The X and Y fields are exposed as child properties, so a
 * property grid can expand them. Strings are parsed into exactly two ints, and for code generation
 * a TileVector is described as a call to its (int, int) constructor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using Bismuth.Framework.TileMapFramework;
using Microsoft.Xna.Framework.Design;

namespace Bismuth.Framework.Design
{
    public class TileVectorConverter : MathTypeConverter
    {
        public TileVectorConverter()
        {
            Type type = typeof(TileVector);

            // Sorts the two field descriptors into X, Y order so they always appear in that order
            // in an expanded property grid.
            this.propertyDescriptions = new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                new FieldPropertyDescriptor(type.GetField("X")),
                new FieldPropertyDescriptor(type.GetField("Y"))
            }).Sort(new string[]
            {
                "X",
                "Y"
            });
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Expects two int components named X and Y. When the helper returns null, the value
            // goes to the base converter instead.
            int[] values = ConvertToValues<int>(context, culture, value, 2, new string[]
            {
                "X",
                "Y"
            });

            if (values != null)
                return new TileVector(values[0], values[1]);

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Checked first because both type tests below compare against it.
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");

            if (destinationType == typeof(string) && value is TileVector)
            {
                TileVector tileVector = (TileVector)value;

                // Formats the components in X, Y order, matching the order ConvertFrom parses.
                return ConvertFromValues(context, culture, new int[] { tileVector.X, tileVector.Y });
            }

            if (destinationType == typeof(InstanceDescriptor) && value is TileVector)
            {
                TileVector tileVector = (TileVector)value;

                // Describes the value as a call to the (int, int) constructor so generated code
                // can rebuild it; if that constructor is not found, the base converter handles the
                // request.
                ConstructorInfo constructorInfo = typeof(TileVector).GetConstructor(new Type[]
                {
                    typeof(int),
                    typeof(int)
                });

                if (constructorInfo != null)
                    return new InstanceDescriptor(constructorInfo, new object[] { tileVector.X, tileVector.Y });
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            if (propertyValues == null)
                throw new ArgumentNullException("propertyValues", "This method does not accept null for this parameter.");

            // Both entries must be boxed ints; a missing key or a value of another type makes the
            // unboxing cast throw.
            return new TileVector((int)propertyValues["X"], (int)propertyValues["Y"]);
        }
    }
}
