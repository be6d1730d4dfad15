/*
 * Keeps a uint alongside redundant copies so that a changed field can be spotted and the number
 * recovered. It stores a random uint, their sum as UInt64, the decimal text, and an encrypted
 * string of the text followed by the random digits. Reads go through GetValue, which uses the
 * field when the sum and text agree, and otherwise decrypts, throwing SecureUIntException if the
 * decrypted suffix no longer matches. Equality and ordering report false when a side fails its
 * check, and each arithmetic operator builds a new instance.
 */
using System;
using UnityExtensions;

[Serializable]
public class SecureUInt : IComparable<SecureUInt>, IComparable /// unsigned integer IS !!! NOT CLS COMPLIANT
{
	#region private members
	private readonly uint
		value;
	
	private uint
		randomValue;
	
	private UInt64
		checkValue;
	
	private string
		valueString;
	
	private string
		hashedString;
	#endregion
	
	#region public operators
	public SecureUInt(uint value)
	{
		this.value = value;
		
		var r = new Random(DateTime.Now.Millisecond);
		
		// r.Next() is never negative, so the cast keeps its value and randomValue stays below
		// 2^31.
		randomValue = (uint)r.Next();
		
		// UInt64 holds the largest sum: 4,294,967,295 + 2,147,483,646 = 6,442,450,941, which is
		// above the uint range.
		checkValue = (UInt64)randomValue + value;
		
		valueString = value.ToString();
		
		hashedString = (valueString + randomValue).Encrypt();
	}
	#endregion
	
	#region implicit cast operators
	public static implicit operator SecureUInt(uint integer)
	{
		return new SecureUInt(integer);
	}
	
	public static implicit operator uint(SecureUInt integer)
	{
		// There is no null check, so a null SecureUInt throws NullReferenceException here, while
		// SecureInt converts null to 0.
		return integer.GetValue();
	}
	#endregion
	
	/// <summary>
	/// Validates the obfuscated uint.
	/// </summary>
    private bool isValid()
    {
		// The subtraction runs in UInt64 and is compared with value widened; 6,442,450,941 -
		// 2,147,483,646 gives 4,294,967,295 and passes.
		if (checkValue - randomValue != value ||
		    !value.ToString().Equals(valueString))
		{
			return false;
		}
		return true;
    }
	
	/// <summary>
	/// Retrieves the original uint from the hashedString stored.
	/// Throws an exception if it can't verify the hashedString stored.
	/// </summary>
    private uint retrieveOriginalValue()
    {
    	string
			originalValueString = hashedString.Decrypt(),
			randomString = originalValueString.Substring(originalValueString.Length - randomValue.ToString().Length);
			
		// For example, value 7 and random 31 decrypt to "731"; the last two characters "31" match,
		// so "7" is parsed.
		if (randomValue.ToString().Equals(randomString))
		{
			return Convert.ToUInt32(originalValueString.Substring(0, originalValueString.Length - randomValue.ToString().Length));
		}
		throw new SecureUIntException("Tampered SecureUInt. Unable to retrieve original value.");
    }
	
	/// <summary>
	/// Returns the uint stored by this data structure.
	/// </summary>
    public uint GetValue()
    {
		if (isValid())
		{
			return value;
		}
		return retrieveOriginalValue();
    }
	
	#region System.Object overrides
	public override bool Equals(object obj) 
    {
		var s = obj as SecureUInt;
		
		if (System.Object.ReferenceEquals(s, null))
		{
		    return false;
		}

        // Both sides must pass validation, so equal numbers compare unequal when either instance
        // has been altered.
        if (!isValid() || !s.isValid())
            return false;

        return value == s.value;
    }

    public bool Equals(SecureUInt other)
    {
		if (System.Object.ReferenceEquals(other, (SecureUInt)null))
		{
		    return false;
		}
		
		if (!isValid() || !other.isValid())
			return false;


		return value == other.value;
    }

    public int CompareTo(object obj)
    {
        // Null or another type counts as smaller, so this instance returns 1.
        if (obj == null)
            return 1;

        var s = obj as SecureUInt;
		
		if (System.Object.ReferenceEquals(s, null))
		{
		    return 1;
		}

        if (obj is SecureUInt)
        {
			if (value < s.value)
			{
				return -1;
			}
			
			if (value > s.value)
			{
				return 1;
			}
			
			return 0;
		}

        throw new ArgumentException("Argument must be SecureUInt");
    }

    public int CompareTo(SecureUInt other)
    {
        if (System.Object.ReferenceEquals(other, (SecureUInt)null))
            return 1;
			
		// Reads the fields directly, skipping the validation the relational operators perform.
		if (value < other.value)
		{
			return -1;
		}
		
		if (value > other.value)
		{
			return 1;
		}
		
		return 0;
    }

    public override int GetHashCode()
    {
        // The cast keeps the bits, so values above Int32.MaxValue hash as negative ints;
        // 4,294,967,295 hashes to -1.
        return (int)value;
    }
	
    public override string ToString()
    {
		// Printing needs a valid instance; otherwise the result is empty.
		if (isValid())
		{
			return value.ToString();
		}
		else
		{
			return string.Empty;
		}
    }
    #endregion
	
    #region operator overloads
	#region SecureUInt overloads
    public static SecureUInt operator ++(SecureUInt integer)
    {
        return new SecureUInt(integer.GetValue() + 1);
    }

    public static SecureUInt operator --(SecureUInt integer)
    {
        // uint arithmetic wraps in the default unchecked context, so decrementing 0 gives
        // 4,294,967,295.
        return new SecureUInt(integer.GetValue() - 1);
    }

    public static SecureUInt operator +(SecureUInt one, SecureUInt two)
    {
        return new SecureUInt(one.GetValue() + two.GetValue());
    }

    public static SecureUInt operator -(SecureUInt one, SecureUInt two)
    {
        return new SecureUInt(one.GetValue() - two.GetValue());
    }

    public static SecureUInt operator *(SecureUInt one, SecureUInt two)
    {
        return new SecureUInt(one.GetValue() * two.GetValue());
    }

    public static SecureUInt operator /(SecureUInt one, SecureUInt two)
    {
        // A zero divisor throws DivideByZeroException.
        return new SecureUInt(one.GetValue() / two.GetValue());
    }

    public static SecureUInt operator %(SecureUInt one, SecureUInt two)
    {
        return new SecureUInt(one.GetValue() % two.GetValue());
    }

    /// <summary>
    /// A null operand equals only null. Otherwise both sides must pass validation.
    /// </summary>
    public static bool operator ==(SecureUInt one, SecureUInt two)
    {
        if (SecureUInt.ReferenceEquals(one, (SecureUInt)null) || SecureUInt.ReferenceEquals(two, (SecureUInt)null))
            return SecureUInt.ReferenceEquals(one, two);

        return one.isValid() && two.isValid() && one.value == two.value;
    }

    public static bool operator !=(SecureUInt one, SecureUInt two)
    {
        if (SecureUInt.ReferenceEquals(one, (SecureUInt)null) || SecureUInt.ReferenceEquals(two, (SecureUInt)null))
            return !SecureUInt.ReferenceEquals(one, two);

        // With an invalid side this is false as well, so == and != can both be false.
        return one.isValid() && two.isValid() && one.value != two.value;
    }

    public static bool operator >=(SecureUInt one, SecureUInt two)
    {
        // These have no null check, so a null operand throws NullReferenceException from isValid.
        return one.isValid() && two.isValid() && one.value >= two.value;
    }

    public static bool operator <=(SecureUInt one, SecureUInt two)
    {
        return one.isValid() && two.isValid() && one.value <= two.value;
    }

    public static bool operator >(SecureUInt one, SecureUInt two)
    {
        return one.isValid() && two.isValid() && one.value > two.value;
    }

    public static bool operator <(SecureUInt one, SecureUInt two)
    {
        return one.isValid() && two.isValid() && one.value < two.value;
    }
	#endregion
	
	#region uint overloads
    public static SecureUInt operator +(SecureUInt one, uint two)
    {
        return new SecureUInt(one.GetValue() + two);
    }

    public static SecureUInt operator -(SecureUInt one, uint two)
    {
        // Subtracting a larger uint wraps: 3 - 5 gives 4,294,967,294.
        return new SecureUInt(one.GetValue() - two);
    }

    public static SecureUInt operator *(SecureUInt one, uint two)
    {
        return new SecureUInt(one.GetValue() * two);
    }

    public static SecureUInt operator /(SecureUInt one, uint two)
    {
        return new SecureUInt(one.GetValue() / two);
    }

    public static SecureUInt operator %(SecureUInt one, uint two)
    {
        return new SecureUInt(one.GetValue() % two);
    }

    public static bool operator ==(SecureUInt one, uint two)
    {
        // Only the left side is validated, since the plain uint has nothing to check.
        return one.isValid() && one.value == two;
    }

    public static bool operator !=(SecureUInt one, uint two)
    {
        return one.isValid() && one.value != two;
    }

    public static bool operator >=(SecureUInt one, uint two)
    {
        return one.isValid() && one.value >= two;
    }

    public static bool operator <=(SecureUInt one, uint two)
    {
        return one.isValid() && one.value <= two;
    }

    public static bool operator >(SecureUInt one, uint two)
    {
        return one.isValid() && one.value > two;
    }

    public static bool operator <(SecureUInt one, uint two)
    {
        return one.isValid() && one.value < two;
    }
	#endregion
    #endregion
}

public class SecureUIntException : Exception
{
    /// <summary>
    /// Raised when the decrypted copy's random suffix disagrees with randomValue.
    /// </summary>
    public SecureUIntException()
    {
    }

    public SecureUIntException(string message)
        : base(message)
    {
    }

    public SecureUIntException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
