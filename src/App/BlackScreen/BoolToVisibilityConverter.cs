/*
 * Maps a bool to one of two configurable Visibility values for WPF bindings, defaulting to Visible
 * for true and Collapsed for false, and maps those values back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.BlackScreen
{
[ValueConversion(typeof(bool), typeof(Visibility))]
public sealed class BoolToVisibilityConverter : IValueConverter
{
	private Visibility trueValue;

	private Visibility falseValue;

	public Visibility TrueValue
	{
		get
		{
			return trueValue;
		}
		set
		{
			trueValue = value;
		}
	}

	public Visibility FalseValue
	{
		get
		{
			return falseValue;
		}
		set
		{
			falseValue = value;
		}
	}

	public BoolToVisibilityConverter()
	{
		TrueValue = Visibility.Visible;
		FalseValue = Visibility.Collapsed;
	}

	public object Convert(object value, Type targetType, object param, System.Globalization.CultureInfo culture)
	{
		// Any non-bool input, null included, gives null.
		if (!(value is bool))
		{
			return null;
		}
		return (((bool)value) ? TrueValue : FalseValue);
	}

	public object ConvertBack(object value, Type targetType, object param, System.Globalization.CultureInfo culture)
	{
		// TrueValue is tested first, so it wins if both properties hold the same Visibility.
		if (Equals(value, TrueValue))
		{
			return true;
		}
		if (Equals(value, FalseValue))
		{
			return false;
		}
		return null;
	}
}
}
