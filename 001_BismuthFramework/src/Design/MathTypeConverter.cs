using System;
using System.ComponentModel;
using System.Globalization;
using Bismuth.Framework.TileMapFramework;

namespace Bismuth.Framework.Design
{
	/// <summary>
	/// Base of the math type converters: a value expands into the properties a derived converter
	/// puts in propertyDescriptions, and converts from and to a list of its values.
	/// </summary>
	public class MathTypeConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// The properties that the converted type expands to; set by the derived converter.
		/// </summary>
		protected PropertyDescriptorCollection propertyDescriptions;

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return propertyDescriptions;
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		#region ConvertToValues

		/// <summary>
		/// Converts from the specified string.  expectedParams
		/// covers formatting errors.
		/// </summary>
		internal static T[] ConvertToValues<T>(ITypeDescriptorContext context, 
			CultureInfo culture, object value, int arrayCount, 
			params string[] expectedParams)
		{
			// Format template for the error message; {0} is filled with the expected parameter
			// names joined by the culture's list separator.
			string example = "Invalid string format. Expected a string in the " +
							"format \"{0}\".";

			string[] values;
			string valueString = value as string;

			// A non-string input returns null rather than throwing, and callers must handle that.
			if (valueString == null)
				return null;

			valueString = valueString.Trim();
			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}
			// Splits on the culture's list separator, so the same text parses differently per
			// culture; "1,2" gives two values where the separator is a comma but one where it is a
			// semicolon.
			values = valueString.Split(new string[] { culture.TextInfo.ListSeparator }, 
				StringSplitOptions.None);

			// Create a new array of values.
			T[] valueArray = new T[values.Length];
			TypeConverter tc = TypeDescriptor.GetConverter(typeof(T));

			// Build the array.
			for (int i = 0; i < valueArray.Length; i++)
			{
				try
				{
					valueArray[i] = (T)tc.ConvertFromString(context, culture, values[i]);
				}
				catch (Exception e)
				{
					throw new ArgumentException(
						string.Format(CultureInfo.CurrentCulture, example, 
						string.Join(culture.TextInfo.ListSeparator, expectedParams)), e);
				}
			}

			// Check the number of values.
			if (valueArray.Length != arrayCount)
				throw new ArgumentException(
					string.Format(CultureInfo.CurrentCulture, example, 
					string.Join(culture.TextInfo.ListSeparator, expectedParams)));
					

			return valueArray;
		}

		#endregion

		#region ConvertFromValues
		/// <summary>
		/// Converts the specified vector to a string.
		/// </summary>
		internal static string ConvertFromValues<T>(ITypeDescriptorContext context, 
			CultureInfo culture, T[] values)
		{
			// Get the separator.
			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}
			// Values are joined with the list separator plus a space; ConvertToValues splits on
			// the separator alone, and each element converter receives the untrimmed token.
			string format = culture.TextInfo.ListSeparator + " ";

			// Create a type converter.
			TypeConverter tc = TypeDescriptor.GetConverter(typeof(T));

			// Join and return the text representation.
			string[] stringArray = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				stringArray[i] = tc.ConvertToString(context, culture, values[i]);
			}

			return string.Join(format, stringArray);
		}
		#endregion
	}
}
