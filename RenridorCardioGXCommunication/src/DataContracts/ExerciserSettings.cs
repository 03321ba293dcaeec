/*
 * Describes one participant as returned by GetExerciserSettings(sessionId, exerciserId): id,
 * nickname, transmitter number, age, sex, body measurements and heart-rate limits. Weight and
 * Height are doubles with no unit fixed in the code. Only the properties marked DataMember are
 * serialized.
 */
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class ExerciserSettings
    {
        private int _exerciserId;
        private string _nickname;
        private ulong _trAddress;
        private int _trNumber;
        private int _age;
        private PlayerSex _sex;
        private double _weight;
        private double _height;
        private int _maxHR;
        private int _anaerobicThreshold;

        [DataMember]
        public int ExerciserId
        {
            get { return _exerciserId; }
            set { _exerciserId = value; }
        }

        [DataMember]
        public string Nickname
        {
            get { return _nickname; }
            set { _nickname = value; }
        }

        /// <summary>
        /// The wire name is TransmitterNumber, backed by _trNumber. It is an int, unlike the ulong
        /// Address in TransmitterSettings.
        /// </summary>
        [DataMember]
        public int TransmitterNumber
        {
            get { return _trNumber; }
            set { _trNumber = value; }
        }

        [DataMember]
        public int Age
        {
            get { return _age; }
            set { _age = value; }
        }

        /// <summary>
        /// Defaults to PlayerSex.NotDefined (0) until set.
        /// </summary>
        [DataMember]
        public PlayerSex Sex
        {
            get { return _sex; }
            set { _sex = value; }
        }

        [DataMember]
        public double Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }

        [DataMember]
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// No check keeps AnaerobicThreshold below MaxHR or either value positive.
        /// </summary>
        [DataMember]
        public int MaxHR
        {
            get { return _maxHR; }
            set { _maxHR = value; }
        }

        [DataMember]
        public int AnaerobicThreshold
        {
            get { return _anaerobicThreshold; }
            set { _anaerobicThreshold = value; }
        }



    }
}
