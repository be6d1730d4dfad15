/*
 * Wraps an int so that changes to its stored fields can be detected and the number recovered. The
 * constructor stores the value beside a random number, their sum as Int64, the value's decimal
 * text, and an encrypted string of that text followed by the random digits. GetValue returns the
 * field when the sum and text agree with it, and otherwise decrypts and parses the stored string,
 * throwing SecureIntException if the random suffix no longer matches. Arithmetic returns new
 * instances, while equality and ordering operators return false when either side fails validation.
 */
using System;
using UnityExtensions;

[Serializable]
public class SecureInt : IComparable<SecureInt>, IComparable
{
	#region private members
	private readonly int
		value;
	
	private int
		randomValue;
	
	private Int64
		checkValue;
	
	private string
		valueString;
	
	private string
		hashedString;
	#endregion
	
	#region public operators
	public SecureInt(int value)
	{
		this.value = value;
		
		var r = new Random(DateTime.Now.Millisecond);
		
		randomValue = r.Next();
		
		// The sum is widened to Int64 so it cannot overflow: 2,000,000,000 + 500,000,000 gives
		// 2,500,000,000, which is above Int32.MaxValue.
		checkValue = (Int64)randomValue + value;
		
		valueString = value.ToString();
		
		// For example, value 42 and random 987654 encrypt "42987654"; the digit count of the
		// random number is what lets retrieveOriginalValue split the text again.
		hashedString = (valueString + randomValue).Encrypt();
	}
	#endregion
	
	#region implicit cast operators
	public static implicit operator SecureInt(int integer)
	{
		return new SecureInt(integer);
	}
	
	public static implicit operator int(SecureInt integer)
	{
		// A null reference converts to 0 instead of throwing.
		if (SecureInt.ReferenceEquals(integer, (SecureInt)null)) {
            return 0;
        }
        return integer.GetValue();
	}
	#endregion
	
    #region string validation
	
    private bool isValid()
    {
		// Both the sum check and the text check must hold, so changing any one of value,
		// randomValue, checkValue or valueString alone fails validation.
		if (checkValue - randomValue != value ||
		    !value.ToString().Equals(valueString))
		{
			return false;
		}
		return true;
    }
    private int retrieveOriginalValue()
    {
    	// The suffix length is the digit count of randomValue: with random 987654, "42987654"
    	// splits into "987654", which is compared, and "42", which is parsed.
    	string
			originalValueString = hashedString.Decrypt(),
			randomString = originalValueString.Substring(originalValueString.Length - randomValue.ToString().Length);
			
		if (randomValue.ToString().Equals(randomString))
		{
			return Convert.ToInt32(originalValueString.Substring(0, originalValueString.Length - randomValue.ToString().Length));
		}
		// When the suffix differs, the encrypted text and randomValue disagree, so the value
		// cannot be rebuilt.
		throw new SecureIntException("Tampered SecureInt. Unable to retrieve original value.");
    }
    #endregion
	
	#region retrieving integer value

	//returns the integer stored by this data structure
    public int GetValue()
    {
		// Validation runs on every read; the decrypt path runs only when some field disagrees with
		// the value.
		if (isValid())
		{
			return value;
		}
		return retrieveOriginalValue();
    }
    #endregion
	
	#region System.Object overrides
	public override bool Equals(object obj) 
    {
		var s = obj as SecureInt;
		
		if (System.Object.ReferenceEquals(s, null))
		{
		    return false;
		}

        // Two instances holding the same number are unequal if either fails validation.
        if (!isValid() || !s.isValid())
            return false;

        return value == s.value;
    }

    public bool Equals(SecureInt other)
    {
		if (System.Object.ReferenceEquals(other, (SecureInt)null))
		{
		    return false;
		}
		
		if (!isValid() || !other.isValid())
			return false;

		return value == other.value;
    }

    /// <summary>
    /// A null or non-SecureInt argument returns 1, ranking this instance above it.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj == null)
            return 1;

        var s = obj as SecureInt;
		
		if (System.Object.ReferenceEquals(s, null))
		{
		    return 1;
		}

        if (obj is SecureInt)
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

        throw new ArgumentException("Argument must be SecureInt");
    }

    public int CompareTo(SecureInt other)
    {
        if (System.Object.ReferenceEquals(other, (SecureInt)null))
            return 1;
			
		// Reads the fields directly, without the validation the relational operators apply.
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
        // The number itself is the hash, so equal values hash alike.
        return value;
    }
	
    public override string ToString()
    {
		// An invalid instance prints as an empty string instead of a recovered value.
		if (isValid())
		{
			return value.ToString();
		}
		else
		{
			return  string.Empty;
		}
    }
    #endregion
	
    #region operator overloads
	#region SecureInt overloads
    /// <summary>
    /// Each operator reads through GetValue, so it may recover or throw, and returns a new instance
    /// without changing its operands.
    /// </summary>
    public static SecureInt operator ++(SecureInt integer)
    {
        return new SecureInt(integer.GetValue() + 1);
    }

    public static SecureInt operator --(SecureInt integer)
    {
        return new SecureInt(integer.GetValue() - 1);
    }

    public static SecureInt operator -(SecureInt integer)
    {
        return new SecureInt(-integer.GetValue());
    }

    public static SecureInt operator +(SecureInt one, SecureInt two)
    {
        return new SecureInt(one.GetValue() + two.GetValue());
    }

    public static SecureInt operator -(SecureInt one, SecureInt two)
    {
        return new SecureInt(one.GetValue() - two.GetValue());
    }

    /// <summary>
    /// int arithmetic is unchecked by default, so int.MaxValue * 2 wraps to -2.
    /// </summary>
    public static SecureInt operator *(SecureInt one, SecureInt two)
    {
        return new SecureInt(one.GetValue() * two.GetValue());
    }

    public static SecureInt operator /(SecureInt one, SecureInt two)
    {
        // A zero divisor throws DivideByZeroException, as for plain int.
        return new SecureInt(one.GetValue() / two.GetValue());
    }

    public static SecureInt operator %(SecureInt one, SecureInt two)
    {
        return new SecureInt(one.GetValue() % two.GetValue());
    }

    /// <summary>
    /// A null operand equals only null. With any invalid side, both == and != return false.
    /// </summary>
    public static bool operator ==(SecureInt one, SecureInt two)
    {
        if (SecureInt.ReferenceEquals(one, (SecureInt)null) || SecureInt.ReferenceEquals(two, (SecureInt)null))
            return SecureInt.ReferenceEquals(one, two);

        return one.isValid() && two.isValid() && one.value == two.value;
    }

    public static bool operator !=(SecureInt one, SecureInt two)
    {
        if (SecureInt.ReferenceEquals(one, (SecureInt)null) || SecureInt.ReferenceEquals(two, (SecureInt)null))
            return !SecureInt.ReferenceEquals(one, two);

        return one.isValid() && two.isValid() && one.value != two.value;
    }

    public static bool operator >=(SecureInt one, SecureInt two)
    {
        // These have no null check, so a null operand throws NullReferenceException from isValid.
        return one.isValid() && two.isValid() && one.value >= two.value;
    }

    public static bool operator <=(SecureInt one, SecureInt two)
    {
        return one.isValid() && two.isValid() && one.value <= two.value;
    }

    public static bool operator >(SecureInt one, SecureInt two)
    {
        return one.isValid() && two.isValid() && one.value > two.value;
    }

    public static bool operator <(SecureInt one, SecureInt two)
    {
        return one.isValid() && two.isValid() && one.value < two.value;
    }
	#endregion
	
	#region integer overloads
    public static SecureInt operator +(SecureInt one, int two)
    {
        return new SecureInt(one.GetValue() + two);
    }

    public static SecureInt operator -(SecureInt one, int two)
    {
        return new SecureInt(one.GetValue() - two);
    }

    public static SecureInt operator *(SecureInt one, int two)
    {
        return new SecureInt(one.GetValue() * two);
    }

    public static SecureInt operator /(SecureInt one, int two)
    {
        return new SecureInt(one.GetValue() / two);
    }

    public static SecureInt operator %(SecureInt one, int two)
    {
        return new SecureInt(one.GetValue() % two);
    }

    public static bool operator ==(SecureInt one, int two)
    {
        // Only the left side is validated; an invalid left side makes every comparison with an int
        // false, and a null left side throws.
        return one.isValid() && one.value == two;
    }

    public static bool operator !=(SecureInt one, int two)
    {
        return one.isValid() && one.value != two;
    }

    public static bool operator >=(SecureInt one, int two)
    {
        return one.isValid() && one.value >= two;
    }

    public static bool operator <=(SecureInt one, int two)
    {
        return one.isValid() && one.value <= two;
    }

    public static bool operator >(SecureInt one, int two)
    {
        return one.isValid() && one.value > two;
    }

    public static bool operator <(SecureInt one, int two)
    {
        return one.isValid() && one.value < two;
    }
	#endregion
    #endregion
}

/// <summary>
/// Thrown when the decrypted copy's random suffix no longer matches randomValue.
/// </summary>
public class SecureIntException : Exception
{
    public SecureIntException()
    {
    }

    public SecureIntException(string message)
        : base(message)
    {
    }

    public SecureIntException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
