using System;
using System.Reflection;

namespace UnityExtensions
{
	/// <summary>
	/// Thrown by the encryption extensions, naming what failed and in which method.
	/// </summary>
	public class EncryptionException : Exception
	{
		public enum Code
		{
			EncryptionFailure,
			InvalidInputValues,
		}

		public EncryptionException(Code code, Exception inner, MethodBase method)
			: base(code + " in " + method.Name, inner)
		{
		}

		public EncryptionException(Code code, MethodBase method)
			: base(code + " in " + method.Name)
		{
		}
	}
}
