/*
 * Implements ISelectCommand with no query of its own: the command text is empty, the command type
 * is Text and there are no parameters. Only the SelectPropertiesEnum given to the constructor, or
 * set later through Properties, varies between instances.
 */
using System;
using System.Linq;
using System.Data;


namespace Renridor.CardioGX.Engine.DAL.SelectCommands.StoredEntity
{
    /// <summary>
    /// The Select command to get the default record set from any source table.
    /// </summary>
    public class DefaultSelectCommand:ISelectCommand
    {
        private SelectPropertiesEnum _properties;
        public DefaultSelectCommand(SelectPropertiesEnum properties)
        {
            _properties = properties;
        }

        public string SqlCommand
        {
            get { return String.Empty; }
        }

        public CommandType SqlCommandType
        {
            get { return CommandType.Text; }
        }

        public IDataParameter[] SqlParameters
        {
            get 
            {
                // Returns null rather than an empty array, so code that enumerates these
                // parameters must check for null first.
                return null;
            }
        }



        public SelectPropertiesEnum Properties
        {
            get
            {
                return _properties;
            }
            set
            {
                _properties = value;
            }
        }
    }
}
