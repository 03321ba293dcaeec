/*
 * Keeps the engine's transmitters in a sorted stored-entity collection, loads them from database
 * key rows and serves lookups by index, friendly name and address under one collection lock. Two
 * views are exposed: the ITransmitterCollection members work on every item, and the explicit
 * ITransmitterReadOnlyCollection members first filter to registered items. New friendly names come
 * from a scan for the smallest positive number not in use. Items are ordered by friendly name, and
 * each loaded transmitter's Changed event is wired back to the collection.
 */
using System.Collections.Generic;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.DAL.SelectCommands;
using Renridor.CardioGX.Engine.Database;
using P = Renridor.CardioGX.Engine.DAL.SelectCommands.TransmitterCollection.DefaultTransmitterCollectionSelectCommand;
namespace Renridor.CardioGX.Engine.Hardware
{
	internal class TransmitterCollection : SortedStoredEntityCollection<ITransmitter>, ITransmitterCollection, ITransmitterReadOnlyCollection
	{
		private object _syncRoot = new object();



		#region Constructors

		internal TransmitterCollection()
			: base(null)
		{
		}
		#endregion


		#region ITransmitterCollection Members

		public ITransmitter FindByFriendlyName(int friendlyName)
		{
			lock (SyncRoot)
			{
				// Returns the first item with that friendly name, or null when none matches.
				return _items.Find(trans => (trans as ITransmitter).FriendlyName == friendlyName) as ITransmitter;
			}
		}

		public new ITransmitter this[int index]
		{
			get
			{
				lock (SyncRoot)
				{
					return base[index] as ITransmitter;
				}
			}
		}

		public ITransmitter this[ulong address]
		{
			get
			{
				lock (SyncRoot)
				{
					// Returns the first item with that address, or null; Add relies on this to
					// reject duplicate addresses.
					return _items.Find(trans => (trans as ITransmitter).Address == address) as ITransmitter;
				}
			}
		}

		public object SyncRoot
		{
			get
			{
				return _syncRoot;
			}

		}
		public List<ITransmitter> Unregistered
		{
			get
			{
				lock (SyncRoot)
				{
					return Common.GetUnregistered(_items).ConvertAll<ITransmitter>(Transmitter.ConvertFromStoredEntity);
				}
			}
		}

		/// <summary>
		/// Add calls the locked address indexer while already holding SyncRoot. This is allowed
		/// because C# lock is re-entrant on the same thread.
		/// </summary>
		public ITransmitter Add(ITransmitter transmitter)
		{
			lock (SyncRoot)
			{
				if (transmitter == null)
					throw new System.ArgumentNullException("transmitter");
				if (this[transmitter.Address] != null)
					throw new System.ArgumentException("Can't add transmitter to collection cause it's already registered.");
				base.Add(transmitter);
				return transmitter;
			}
		}

		public ITransmitter AddTransmitter(ulong address, int friendlyName)
		{
			lock (SyncRoot)
			{
				return Add(new Transmitter(address,friendlyName));
			}
		}

		/// <summary>
		/// Builds a transmitter without adding it, so duplicate checks are left to a later Add.
		/// </summary>
		public ITransmitter MakeTransmitter(ulong address, int friendlyName)
		{
			return new Transmitter(address, friendlyName);
		}

		public bool Remove(ITransmitter transmitter)
		{
			lock (SyncRoot)
			{
				return base.Remove(transmitter);
			}
		}

		/// <summary>
		/// The scan restarts after each hit. For example, with names {1,2,4}, 1 hits, 2 hits, then
		/// 3 finds no match and 3 is returned.
		/// </summary>
		public int GenerateFriendlyName()
		{
			lock (SyncRoot)
			{
				int i = 1;
				bool found = false;
				while (!found)
				{
					found = true;
					foreach (ITransmitter transmitter in _items)
					{
						if (transmitter.FriendlyName == i)
						{
							i++;
							found = false;
							break;
						}
					}
				}

				return i;
			}
		}
		
		/// <summary>
		/// The name held in the device settings is kept if it is between 1 and 10 and is unused or
		/// held by the same address. Otherwise the smallest free name is chosen, ignoring items
		/// with this address; for instance, a settings value of 12 falls through to the search.
		/// </summary>
		public void GenerateFriendlyName(ITransmitter transmitter_)
		{
			lock (SyncRoot)
			{
				int i = 1;
				bool found = false;
				ITransmitter setTX = FindByFriendlyName(transmitter_.Settings.friendlyname);
				if (transmitter_.Settings.friendlyname > 0 &&
					transmitter_.Settings.friendlyname <= 10 &&
					(setTX == null || setTX.Address == transmitter_.Address))
				{
					transmitter_.FriendlyName = transmitter_.Settings.friendlyname;
				}
				else
				{
					while (!found)
					{
						found = true;
						foreach (ITransmitter transmitter in _items)
						{
							if (transmitter.FriendlyName == i && transmitter.Address != transmitter_.Address)
							{
								i++;
								found = false;
								break;
							}
						}
					}
					transmitter_.FriendlyName = i;
					
				}
			}

		}

		/// <summary>
		/// Only registered transmitters contribute addresses to the base station team list.
		/// </summary>
		public ulong[][] GenerateTeamlistForBaseStation()
		{
			lock (SyncRoot)
			{
				Teamlist list = new Teamlist();
				foreach (ITransmitterReadOnly t in Common.GetRegistered(_items))
				{
					list.Add(new Teamlist.Item(t.Address));
				}
				return list.ToArray();
			}
		}

		#endregion

		#region ITransmitterReadOnlyCollection Members

		ITransmitterReadOnly ITransmitterReadOnlyCollection.FindByFriendlyName(int friendlyName)
		{
			lock (SyncRoot)
			{
				return Common.GetRegistered(_items).Find(transmitter => (transmitter as ITransmitter).FriendlyName == friendlyName) as ITransmitterReadOnly;
			}
		}

		ITransmitterReadOnly ITransmitterReadOnlyCollection.this[int index]
		{
			get
			{
				lock (SyncRoot)
				{
					// The index counts registered items only, so it can point to a different
					// transmitter than this[int] with the same index.
					return Common.GetRegistered(_items)[index] as ITransmitterReadOnly;
				}
			}
		}

		ITransmitterReadOnly ITransmitterReadOnlyCollection.this[ulong address]
		{
			get
			{
				lock (SyncRoot)
				{
					return Common.GetRegistered(_items).Find(trans => (trans as ITransmitter).Address == address) as ITransmitterReadOnly;
				}
			}
		}


		int ITransmitterReadOnlyCollection.Count
		{
			get
			{
				lock (SyncRoot)
				{
					// Unregistered items are left out, so this count can be smaller than the base
					// collection's count.
					return Common.GetRegistered(_items).Count;
				}
			}
		}
		#endregion

		#region IEnumerable<ITransmitter> Members
		protected override void Sort()
		{
			lock (SyncRoot)
			{
				// Items are ordered by FriendlyName ascending, so a reset transmitter with -1
				// sorts first.
				_items.Sort((lEntity, rEntity) =>
							Comparer<int?>.Default.Compare(
							((ITransmitter)lEntity).FriendlyName, ((ITransmitter)rEntity).FriendlyName)
						);
			}
		}
		IEnumerator<ITransmitter> System.Collections.Generic.IEnumerable<ITransmitter>.GetEnumerator()
		{
			lock (SyncRoot)
			{
				// ConvertAll builds a new list, so enumeration works on a snapshot and is
				// unaffected by changes made after the lock is released.
				return _items.ConvertAll<ITransmitter>(Transmitter.ConvertFromStoredEntity).GetEnumerator();
			}
		}

		#endregion

		#region IEnumerable<ITransmitterReadOnly> Members

		IEnumerator<ITransmitterReadOnly> System.Collections.Generic.IEnumerable<ITransmitterReadOnly>.GetEnumerator()
		{
			lock (SyncRoot)
			{
				return Common.GetRegistered(_items).ConvertAll<ITransmitterReadOnly>(Transmitter.ConvertFromStoredEntity).GetEnumerator();
			}
		}
		#endregion

		#region DAL
		protected override List<StoredEntity> DbLoad(Transaction transaction, System.Data.DataTable loadedKeys,
			ISelectCommand selectCommand)
		{
			if (loadedKeys == null)
				throw new System.ArgumentNullException("loadedKeys");
			var entities = new List<StoredEntity>();


			foreach (System.Data.DataRow keys in loadedKeys.Rows)
			{
				// The key column is boxed as long and must be unboxed as long before narrowing to
				// int.
				var transmitter = new Transmitter((int)(long)keys[PrimaryKeyName]);
				transmitter.Load(transaction, selectCommand);
				
				entities.Add(transmitter);
				
				// Subscribing after Load means changes made while loading do not reach the
				// collection's handler.
				transmitter.Changed += this.CollectionItemsChangedEventHandler;
			}
			return entities;
		}

		#region Load


		// Primary Key as in database for load 
		protected override string PrimaryKeyName
		{
			get { return "Transmitter_ID"; }
		}

		protected override ISelectCommand DefaultSelectCommand
		{
			get
			{
				ISelectCommand command = new P();
				FillSelectCommandParameters(command);
				return command;
			}
		}

		protected override void FillSelectCommandParameters(ISelectCommand command)
		{


		}
		#endregion
		#endregion
	}
}
