/*
 * Holds the advertisements of one session type in memory and loads them from SQLite.
 * SortedStoredEntityCollection re-sorts after every add, every load and every relevant change
 * notification by calling the abstract Sort that subclasses supply. AdvertisementCollection checks
 * each added advertisement against its session. On load it builds each Advertisement from a key
 * row, loads it and subscribes to its Changed event so that later edits reach the collection
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.DAL.SelectCommands;

namespace Renridor.CardioGX.Engine.DAL
{
	abstract class SortedStoredEntityCollection<T> : StoredEntityCollection<T>
		where T : class
	{
		protected SortedStoredEntityCollection(StoredEntity parentEntity)
			:base(parentEntity)
		{ }

		protected SortedStoredEntityCollection(StoredEntity parentEntity, bool isAttached)
			: base(parentEntity, isAttached)
		{ }

		/// <summary>
		/// Acts only while no modification is in progress and only when the changed entity is one
		/// of the items or the collection itself; it sorts first, then forwards the event with this
		/// collection as sender, so listeners see the new order.
		/// </summary>
		internal override void CollectionItemsChangedEventHandler(object sender, EntityEventArgs args)
		{
			if (!_modifying)
			{
				if (_items.Contains(args.Entity as StoredEntity) || this == args.Entity)
				{
					Sort();
					base.CollectionItemsChangedEventHandler(this, args);
				}
			}
		}

		protected abstract void Sort();

		/// <summary>
		/// Sorting after the base add keeps the order correct on every add path, including the
		/// typed Add below, which ends up here.
		/// </summary>
		public override void Add(T storedEntity)
		{
			base.Add(storedEntity);
			Sort();
		}

		public override int Load(Transaction transaction)
		{
			int count = base.Load(transaction);
			Sort();
			return count;
		}

		public override int Load(Transaction transaction, ISelectCommand selectCommand)
		{
			int count = base.Load(transaction, selectCommand);
			Sort();
			return count;
		}
	}

	class AdvertisementCollection : SortedStoredEntityCollection<IAdvertisement>, IAdvertisementCollection
	{
		#region Construction

		internal AdvertisementCollection(SessionType session)
			: base(session)
		{
			if (session == null)
				throw new ArgumentNullException("session");

			_session = session;
		}

		#endregion

		#region Override

		protected override  void Sort()
		{
		}

		#endregion Override

		#region Inteface IAdvertisementCollection impementation

		/// <summary>
		/// Rejects a null advertisement and one from a different session; if the advertisement
		/// already has an Id, it also rejects an Id that is already present. An advertisement with
		/// a null Id is never checked for duplicates.
		/// </summary>
		public IAdvertisement Add(IAdvertisement advertisement)
		{
			if (advertisement == null)
			{
				throw new ArgumentNullException("advertisement", "Can't add advertisement");
			}
			if (!advertisement.Session.Id.Equals(_session.Id))
			{
				throw new Team2EngineException("Can't add advertisement which is associated with other Session"
					, new ArgumentException("advertisement"));
			}
			if (advertisement.Id != null)
			{
				if (FindById(advertisement.Id.Value) != null)
				{
					throw new Team2EngineException("Advertisement beeing added already exists"
						, new ArgumentException());
				}
			}

			base.Add(advertisement);
			return advertisement;
		}
		 
		/// <summary>
		/// The Create overloads return a new advertisement bound to this session without adding it;
		/// the AddAdvertisement overloads below pass it through Add and its checks.
		/// </summary>
		public IAdvertisement CreateAdvertisement()
		{
			return new Advertisement(_session);
		}

		public IAdvertisement CreateAdvertisement(int advertisementId)
		{
			return new Advertisement(_session, advertisementId);

		}

		public IAdvertisement CreateAdvertisement(string path)
		{
			return new Advertisement(_session, path);
		}

		public IAdvertisement AddAdvertisement(string path)
		{
			return Add(new Advertisement(_session, path));
		}

		public IAdvertisement AddAdvertisement()
		{
			return Add(new Advertisement(_session));
		}
		#endregion

		#region Override Methods

		protected override List<StoredEntity> DbLoad(Transaction transaction, DataTable loadedKeys
			, ISelectCommand selectCommand)
		{
			if (loadedKeys == null)
			{
				throw new ArgumentNullException("loadedKeyes");
			}
			var items = new List<StoredEntity>();
			foreach (DataRow row in loadedKeys.Rows)
			{
				// The key column must hold a boxed long, or the unboxing cast throws; each
				// advertisement is loaded in the same transaction and with the same select command
				// as the collection.
				var advertisement = new Advertisement(_session, (long)row[PrimaryKeyName]);
				advertisement.Load(transaction, selectCommand);
				items.Add(advertisement);
				advertisement.Changed += CollectionItemsChangedEventHandler;
			}
			return items;
		}

		protected override string PrimaryKeyName
		{
			get { return "Advertisement_ID"; }
		}

		protected override ISelectCommand DefaultSelectCommand
		{
			get
			{
				ISelectCommand selectCommand = new SelectCommands.AdvertisementCollection.DefaultAdvertisementCollectionSelectCommand();
				FillSelectCommandParameters(selectCommand);
				return selectCommand;
			}
		}

		protected override void FillSelectCommandParameters(ISelectCommand command)
		{
			if (command == null)
			{
				return;
			}
			var asAdvertisementCommand = command as IAdvertisementCollectionSelectCommand;
			if (asAdvertisementCommand != null)
			{
				asAdvertisementCommand.SessionType = _session;
			}
		}

		#endregion Override Methods

		#region Properties
	
		/// <summary>
		/// The session type whose advertisements this collection holds; it filters the default
		/// query, binds new advertisements and is what added ones are checked against.
		/// </summary>
		private readonly SessionType _session;
	
		#endregion Properties
	}
}
