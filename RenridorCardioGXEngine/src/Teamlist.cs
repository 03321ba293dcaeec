using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine
{
	/// <summary>
	/// Container for teamlist format comparable with format used in PL3009 sport interface API.
	/// </summary>
	public class Teamlist : System.Collections.Generic.IEnumerable< Teamlist.Item >
	{
		/// <summary>
		/// Row 0 holds the parameters and row 1 the addresses, the layout the array constructor
		/// reads back.
		/// </summary>
		public ulong[][] ToArray()
		{
			ulong[][] teamListArray;
			teamListArray = Common.InitializeArrayUlong( 2, _items.Count );
			for( int index = 0; index < _items.Count; index++ )
			{
				teamListArray[0][index] = _items[index].Parameter;
				teamListArray[1][index] = _items[index].Address;
			}
			return teamListArray;
		}

		/// <summary>
		/// Test given list for equality with internal list.
		/// </summary>
		/// <param name="obj">Object to be tested for equality.</param>
		/// <returns>'true' if lists are identical, 'false' if lists are not identical.</returns>
		public override bool Equals( object obj )
		{
			// Lists are compared as sets of items. Order and repeats do not matter, so [A, A, B]
			// equals [B, A].
			if( obj is Teamlist )
			{
				foreach( Item item in obj as Teamlist )
				{
					if( !Contains( item ) )
					{
						return false;
					}
				}



				foreach( Item item in this )
				{
					if( !( obj as Teamlist ).Contains( item ) )
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Keeps this list's order and any repeats of matching items.
		/// </summary>
		public Teamlist Intersection( Teamlist teamList )
		{
			Teamlist newTeamList;
			newTeamList = new Teamlist();
			foreach( Teamlist.Item item in this )
			{
				if( teamList.Contains( item ) )
				{
					newTeamList.Add( item );
				}
			}
			return newTeamList;
		}
		public Teamlist Difference( Teamlist teamList )
		{
			Teamlist newTeamList;
			newTeamList = new Teamlist();
			foreach( Teamlist.Item item in this )
			{
				if( !teamList.Contains( item ) )
				{
					newTeamList.Add( item );
				}
			}
			return newTeamList;
		}
		/// <summary>
		/// Compares addresses only. The first item with an address is left out, and every later
		/// item with that address is returned, whatever its parameter.
		/// </summary>
		public Teamlist Duplicates()
		{
			Teamlist duplicates;
			List<ulong> addresses;
			duplicates = new Teamlist();
			addresses = new List<ulong>();
			foreach( Teamlist.Item item in this )
			{
				if( !addresses.Contains( item.Address ) )
				{
					addresses.Add( item.Address );
				}
				else
				{
					duplicates.Add( item );
				}
			}
			return duplicates;
		}

		/// <summary>
		/// Tests if given item already exists in teamlist.
		/// </summary>
		/// <param name="item">Item to be tested.</param>
		/// <returns>'true' if teamslit has a same object than given item, 'false' if it does not.</returns>
		public bool Contains( Item item )
		{
			// Items match on both address and parameter. A null item never matches.
			if( item == null )
			{
				return false;
			}
			return _items.Find( delegate( Item _item )
			{
				return _item.Equals( item );
			} ) != null;
		}

		/// <summary>
		/// Adds item into teamlist.
		/// </summary>
		/// <param name="item">Item to be added into the teamlist.</param>
		/// <returns>Item added into the teamlist.</returns>
		public Item Add( Item item )
		{
			// Repeats are kept. Duplicates() finds them by address.
			_items.Add( item );
			return item;
		}
		public void AddRange( List< Item > collection )
		{
			_items.AddRange( collection );
		}
		public void Clear()
		{
			_items.Clear();
		}
		public void Remove( Item item )
		{
			// Removes only the first item that is equal in both address and parameter.
			_items.Remove( item );
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Teamlist() : this(null) { }

		private List< Teamlist.Item > _items = new List< Item >();
		/// <summary>
		/// Contructor to create instance from PL3009 teamlist which has parameter and address.
		/// </summary>
		/// <param name="_team2TeamList">PL3009 teamlist; Two-dimensional array with parameter and address.</param>
		public Teamlist( ulong[][] _team2TeamList )
		{
			// A null or empty array gives an empty list. Row 0 gives the parameters and sets the
			// count, and row 1 must be at least as long because it gives the addresses.
			if( _team2TeamList != null )
			{
				if( _team2TeamList.Length > 0 )
				{
					if( _team2TeamList[0] != null )
					{
						if( _team2TeamList[0].Length > 0 )
						{
							for( int index = 0; index < _team2TeamList[0].Length; index++ )
							{
								// Item takes the address first, so row 1 is passed first here.
								_items.Add( new Item( _team2TeamList[1][index], _team2TeamList[0][index] ) );
							}
						}
					}
				}
			}
		}
		public override string ToString()
		{
			string items = "[";
			foreach( Teamlist.Item item in _items )
			{
				items += "[" + item.Parameter + ", " + item.Address + "], ";
			}
			// For example, two items give "[[1, 5], [1, 7]]" and an empty list gives "[]".
			return items.TrimEnd( ' ' ).TrimEnd( ',' ) + "]";
		}
		public int Count
		{
			get
			{
				return _items.Count;
			}
		}

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		#endregion

		#region IEnumerable<Item> Members

		System.Collections.Generic.IEnumerator<Item> System.Collections.Generic.IEnumerable<Item>.GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Container class for team2 equipment address and parameter.
		/// Teamlist of this type is maintained only in software in host.
		/// If user wants another address than the one in device the function inGameService(...) is called.
		/// </summary>
		public class Item
		{
			/// <summary>
			/// Default value for parameter.
			/// </summary>
			private const ulong DefParameter = 1;

			private ulong _address;
			/// <summary>
			/// Read-only address of this teamlist item.
			/// Provide address in constructor.
			/// </summary>
			public ulong Address
			{
				get
				{
					return _address;
				}
			}

			private ulong _parameter;
			public ulong Parameter
			{
				get
				{
					return _parameter;
				}
				set
				{
					_parameter = value;
				}
			}

			public override bool Equals( object obj )
			{
				// Two items are equal only when both address and parameter match.
				return obj is Item && ( obj as Item )._address == _address && ( obj as Item )._parameter == _parameter;
			}
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			/// <summary>
			/// Default constructor with default priority. Provide address for the object.
			/// </summary>
			/// <param name="address">Team2 equipment address.</param>
			public Item( ulong address ) : this( address, DefParameter ) { }

			/// <summary>
			/// Default constructor. Provide address and priority for the object.
			/// </summary>
			/// <param name="address">Team2 equipment address.</param>
			/// <param name="parameter">The name says it ALL ... really</param>
			public Item( ulong address, ulong parameter )
			{
				_address = address;
				_parameter = parameter;
			}
		}
	}
}
