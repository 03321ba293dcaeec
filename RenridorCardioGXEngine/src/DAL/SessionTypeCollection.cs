/*
 * Keeps the session types sorted by name, ignoring case. It loads them from the database and adds
 * new ones. Loading runs the default key query, then DbLoad creates and loads one SessionType per
 * returned key and subscribes to its Changed event. Add refuses a session type whose id is already
 * present and otherwise hands it to the base collection. FindByName only returns saved entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.DAL.SelectCommands;
using Renridor.CardioGX.Engine.DAL.SelectCommands.SessionCollection;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Engine.DAL.SelectCommands.SessionTypeCollection;

namespace Renridor.CardioGX.Engine.DAL
{
    internal class SessionTypeCollection : SortedStoredEntityCollection<ISessionType>, ISessionTypeCollection
    {
        //
        // Constructor
        //
        public SessionTypeCollection() : base( null, false )
        {
        }

        //
        // Override StoredEntityCollection
        //
        protected override void Sort()
        {
            // Compares names ignoring case, so "run" and "Run" compare as equal. The casts assume
            // every item is a SessionType; any other entry would throw InvalidCastException.
            _items.Sort( delegate( StoredEntity lEntity, StoredEntity rEntity )
            {
                return string.Compare( ( (SessionType)lEntity ).Name, ( (SessionType)rEntity ).Name, true );
            } );
        }

        //
        // ISessionTypeCollection
        //
        public ISessionType FindByName( string name )
        {
            // Returns the first item, in sorted order, whose name matches exactly and
            // case-sensitively and which has an id. A new, unsaved session type with the same name
            // is not found.
            StoredEntity sessionType =
                _items.Find( delegate( StoredEntity ent )
                {
                    var session = ent as SessionType;

                    if( session != null &&
                        session.Name == name )
                    {
                        if( ent.Id != null )
                        {
                            return true;
                        }
                    }

                    return false;
                } );

            // Find returns null when nothing matches, and in that case null is returned.
            return ( sessionType != null ) ? sessionType as SessionType : null;
        }

        public ISessionType Add( ISessionType sessionType )
        {
            if( sessionType == null )
            {
                throw new ArgumentNullException( "sessionType", "Can't add SessionType" );
            }

            // The duplicate check only runs for items that already have an id. Unsaved session
            // types always pass it, even when their names repeat.
            if( sessionType.Id != null )
            {
                if( FindById( sessionType.Id.Value ) != null )
                {
                    throw new Team2EngineException( "Can't add Session. Dublicate SessionType exists" );
                }
            }

            // The base collection's Add performs the actual insertion.
            base.Add( sessionType );

            return sessionType;
        }
        public ISessionType AddSessionType( string sessionName )
        {
            // A null or empty name makes the SessionType constructor throw before anything is
            // added.
            return Add( new SessionType( sessionName ) );
        }

        protected override List<StoredEntity> DbLoad( Transaction transaction, DataTable loadedKeys, ISelectCommand selectCommand )
        {
            if( loadedKeys == null )
            {
                // The reported parameter name is "loadedKeyes", not the actual parameter name.
                throw new ArgumentNullException( "loadedKeyes" );
            }

            List<StoredEntity> collectionItems = new List<StoredEntity>();

            foreach( DataRow stored in loadedKeys.Rows )
            {
                // The key must unbox as long. Each entity is then loaded on its own, using the
                // same transaction and select command.
                SessionType sessionType = new SessionType( (long)stored[PrimaryKeyName] );
                sessionType.Load( transaction, selectCommand );
                collectionItems.Add( sessionType );

                //monitor changes of newly retrieved storedEntity
                sessionType.Changed += CollectionItemsChangedEventHandler;
            }

            return collectionItems;
        }

        protected override string PrimaryKeyName
        {
            get
            {
                return "SessionType_ID";
            }
        }

        protected override ISelectCommand DefaultSelectCommand
        {
            get
            {
                var selectCommand = new DefaultSessionTypeCollectionSelectCommand();
                // The default command is filled in the same way as any other command before it is
                // returned.
                FillSelectCommandParameters( selectCommand );

                return selectCommand;
            }
        }

        /// <summary>
        /// The default query has no parameters, so there is nothing to fill.
        /// </summary>
        protected override void FillSelectCommandParameters( ISelectCommand command )
        {
        }
    }
}
