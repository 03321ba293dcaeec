/*
 * Keeps exercisers in a collection that has no parent entity and is not attached, and loads them
 * from the database. Each added exerciser is checked for null and for a duplicate Id. Loading
 * builds one Exerciser per key row, loads it within the given transaction and subscribes to its
 * Changed event. The default load command is a new exerciser select command set to shallow
 * loading, and FillSelectCommandParameters adds nothing to it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.DAL.SelectCommands;
using Renridor.CardioGX.Engine.DAL.SelectCommands.StoredEntityCollection;

namespace Renridor.CardioGX.Engine.DAL
{
    internal class ExerciserCollection : StoredEntityCollection<IExerciser>, IExerciserCollection
    {
        #region Construction

        public ExerciserCollection()
            : base(null, false)
        { }

        #endregion Construction

        #region Interface ExerciserCollection implementation

        /// <summary>
        /// An exerciser with a null Id skips the duplicate check, so only exercisers that carry an
        /// Id are guarded against being added twice.
        /// </summary>
        public IExerciser Add(IExerciser exerciser)
        {
            if (exerciser == null)
                throw new ArgumentNullException("exerciser");

            if (exerciser.Id != null)
            {
                if (FindById(exerciser.Id.Value) != null)
                    throw new Team2EngineException("Can't add Exerciser. Dublicate exericser exists");
            }

            base.Add(exerciser);
            return exerciser;
        }

        public IExerciser AddExerciser()
        {
            return (Add(new Exerciser()));
        }

        /// <summary>
        /// Passes every argument straight to the Exerciser constructor and adds the result through
        /// Add, so the null and duplicate checks still apply.
        /// </summary>
        public IExerciser AddExerciser(string firstName, string lastName, string nickname, ExerciserGender gender, bool pptAccountEnabled
            , string pptAccount, string email, int anaerobicThreshold, int hrMax, int age, double weight, double height)
        {
            return Add(new Exerciser(firstName, lastName, nickname, gender, pptAccountEnabled, pptAccount, email, anaerobicThreshold, hrMax, age, weight, height));
        }
        #endregion Interface ExerciserCollection implementation

        #region Override Methods

        protected override List<StoredEntity> DbLoad(Transaction transaction, DataTable loadedKeys, ISelectCommand selectCommand)
        {
            if (loadedKeys == null)
            {
                throw new ArgumentNullException("loadedKeyes");
            }
            var items = new List<StoredEntity>();
            foreach (DataRow row in loadedKeys.Rows)
            {
                // The key column named by PrimaryKeyName must hold a boxed long, or the unboxing
                // cast throws.
                var exerciser = new Exerciser((long)row[PrimaryKeyName]);
                exerciser.Load(transaction, selectCommand);
                items.Add(exerciser);
                exerciser.Changed += CollectionItemsChangedEventHandler;
            }
            return items;
        }

        protected override string PrimaryKeyName
        {
            get { return "Exerciser_ID"; }
        }

        protected override ISelectCommand DefaultSelectCommand
        {
            get
            {
                // A new command is built on each access, so setting shallow loading here does not
                // affect commands held elsewhere.
                SelectCommand selectCommand = new SelectCommands.ExerciserCollection.DefaultExerciserCollectionSelectCommand();
                selectCommand.Properties = SelectPropertiesEnum.ShallowLoading;
                FillSelectCommandParameters(selectCommand);
                return selectCommand;
            }
        }

        /// <summary>
        /// This method does nothing.
        /// </summary>
        /// <param name="command">Select command to fill.</param>
        protected override void FillSelectCommandParameters(ISelectCommand command)
        { }
        #endregion Override Methods
    }
}
