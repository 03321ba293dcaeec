using System;
using System.Data;

namespace Renridor.CardioGX.Engine.DAL.SelectCommands
{
    /// <summary>
    /// Optional flags which affects a data loading process.
    /// Select properties were added to allow reloading of only specific data which were modified.
    /// </summary>
    [Flags]
    public enum SelectPropertiesEnum
    {
        /// <summary>
        /// Default - no properties specified
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Load only entity and do not load references( list of a related objects )
        /// </summary>
        ShallowLoading = 0x01,

        /// <summary>
        /// Do not load Exercise data( only applicable for IStatistics ). Default = False
        /// </summary>
        DontLoadExerciseData = 0x02,

        /// <summary>
        /// Do not load Statistics( only applicable for IStatisticsBackround ). Default = False
        /// </summary>
        DontLoadExerciseStatistics = 0x04,

        /// <summary>
        /// Load only the entity, not its components( same as ShallowLoading )
        /// </summary>
        SkipSubcomponents = ShallowLoading
    }

    /// <summary>
    /// This interface represents select command object to load entity
    /// and entity related object from datastorage
    /// </summary>
    public interface ISelectCommand
    {
        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        /// <value>The properties.</value>
        SelectPropertiesEnum Properties { get; set; }

        /// <summary>
        /// Gets the SQL command.
        /// </summary>
        /// <value>The SQL command.</value>
        String SqlCommand { get; }

        /// <summary>
        /// Gets the SQL command type.
        /// </summary>
        /// <value>The SQL command type.</value>
        CommandType SqlCommandType { get; }

        /// <summary>
        /// Gets query parameters
        /// </summary>
        /// <value>The SQL parameters.</value>
        IDataParameter[] SqlParameters { get; }
    }
}
