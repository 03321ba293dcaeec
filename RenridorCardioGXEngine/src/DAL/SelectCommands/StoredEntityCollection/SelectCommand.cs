/*
 * Stores Properties in a plain field, so concrete collection commands only need to supply the SQL
 * text, the command type and the parameters.
 */
namespace Renridor.CardioGX.Engine.DAL.SelectCommands.StoredEntityCollection
{
    public abstract class SelectCommand: StoredEntityCollectionCommand
    {
        public override SelectPropertiesEnum Properties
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
        private SelectPropertiesEnum _properties;
    }
}
