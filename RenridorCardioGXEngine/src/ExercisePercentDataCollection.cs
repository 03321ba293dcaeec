/*
 * Adds a PercentValues kind, fixed at construction and read through PersentType, to
 * ExerciseDataCollection; the base Clone and serialization don't carry it.
 */
namespace Renridor.CardioGX.Engine
{
    public class ExercisePercentDataCollection : ExerciseDataCollection
    {
        public ExercisePercentDataCollection(ExerciseDataType dataType, PercentValues percentType) :
            base(dataType)
        {
            this._type = percentType;
        }

        private PercentValues _type = PercentValues.HR_percent;

        public PercentValues PersentType
        {
            get
            {
                return _type;
            }
        }
    }
}
