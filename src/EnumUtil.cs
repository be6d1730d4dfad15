/*
 * Maps enum members to and from text: stringValueOf gives a member's first Description attribute
 * or its name, and enumValueOf scans all members for the first whose text matches.
 */
using System;
using System.ComponentModel;
using System.Reflection;

public class EnumUtil {
	public static string stringValueOf(Enum value)
	{
		FieldInfo fi = value.GetType().GetField(value.ToString());
		DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
		
		if(attributes.Length > 0)
		{
			return attributes[0].Description;
		}
		else
		{
			return value.ToString();
		}
	}

	public static object enumValueOf(string value, Type enumType)
	{
		string[] names = Enum.GetNames(enumType);
		foreach (string name in names) 
		{
			// Matching uses stringValueOf, so a member with a Description is found only by that
			// description, not by its name.
			if(stringValueOf((Enum)Enum.Parse(enumType, name)).Equals(value))
			{
				return Enum.Parse(enumType, name);
			}
		}
		
		throw new ArgumentException("The string is not a description or value of the specified enum.");
	}
}
