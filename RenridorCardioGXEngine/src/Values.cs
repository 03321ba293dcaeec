using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine
{
	/// <summary>
	/// Purpose for class is to maintain a list of values in an object holding no data.
	/// The values added to this object can then be retrieved with an index that is using an ennumerated value as a parameter.
	/// This way the distinction on the type of parameter is better kept in compile time.
	/// </summary>
	/// <typeparam name="T">The type that the parameter values should be maintained.</typeparam>
	public class Values<T>
	{
		private T[] _values;
		/// <summary>
		/// The index must be within the count given at construction. Any other index throws
		/// IndexOutOfRangeException.
		/// </summary>
		public T this[ int index ]
		{
			get {
				return _values[index];
			}
			set {
				_values[index] = value;
			}
		}
		/// <summary>
		/// Constructor for easy creation of paramameters in one statement.
		/// </summary>
		/// <param name="values">The not-named parameters. The amount of parameters that can be given is not limited.</param>
		public Values( params T[] values )
		{
			_values = new T[values.Length];
			// Copies the arguments, so later changes to the caller's array do not reach this
			// object.
			values.CopyTo( _values, 0 );
		}
	}
	public class Values : Values<object>
	{
		/// <summary>
		/// Holds no values, so any index throws.
		/// </summary>
		public Values() : base( new object[] {} )
		{
		}
	}
}
