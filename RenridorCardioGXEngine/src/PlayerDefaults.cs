using System; 
  
namespace Renridor.CardioGX.Engine 
{ 
    /// <summary> 
    /// All default values. 
    /// </summary> 
    public class PlayerDefaults 
    { 
        /// <summary> 
        /// Player weight min value 
        /// </summary> 
        public const int PLAYER_WEIGHT_MIN_VALUE = 40; 
        /// <summary> 
        /// Player weight defalut value. 
        /// </summary> 
        public const int PLAYER_WEIGHT_DEFALUT_VALUE = 75; 
        /// <summary> 
        /// Player weight max value. 
        /// </summary> 
        public const int PLAYER_WEIGHT_MAX_VALUE = 399; 
        /// <summary> 
        /// Player height min value. 
        /// Value 50 cm corresponds to 1.6 feet (1 foot + 7 inches), i.e. value is small enough. 
        /// </summary> 
        public const int PLAYER_HEIGHT_MIN_VALUE = 50; 
        /// <summary> 
        /// Player height default value. 
        /// </summary> 
        public const int PLAYER_HEIGHT_DEFALUT_VALUE = 175; 
        /// <summary> 
        /// Player's height default value rounded to feet and inches. 
        /// </summary> 
        public const int PLAYER_HEIGHT_FT_AND_IN_DEFALUT_VALUE = 178; 
        /// <summary> 
        /// Player height max value. 
        /// </summary> 
        public const int PLAYER_HEIGHT_MAX_VALUE = 300; 
  
        /// <summary> 
        /// Player age min value. 
        /// </summary> 
        public const int PLAYER_AGE_MIN_VALUE = 10; 
        /// <summary> 
        /// Player age max value. 
        /// </summary> 
        public const int PLAYER_AGE_MAX_VALUE = 100; 
  
        /// <summary> 
        /// Player year of birth min value. 
        /// </summary> 
        public const int PLAYER_YEAR_OF_BIRTH_MIN = 1901; 
  
        /// <summary> 
        /// Player HRrest min value. 
        /// </summary> 
        public const int PLAYER_HRREST_MIN_VALUE = 30; 
        /// <summary> 
        /// Player HRrest default value. 
        /// </summary> 
        public const int PLAYER_HRREST_DEFAULT_VALUE = 60; 
        /// <summary> 
        /// Player HRrest max value. 
        /// </summary> 
        public const int PLAYER_HRREST_MAX_VALUE = 100; 
  
        /// <summary> 
        /// Player HRmax min value. 
        /// </summary> 
        public const int PLAYER_HRMAX_MIN_VALUE = 130; 
        /// <summary> 
        /// Player HRmax default value. 
        /// </summary> 
        public const int PLAYER_HRMAX_DEFAULT_VALUE = 190; 
        /// <summary> 
        /// Player HRmax default value for Late Arrival player. 
        /// </summary> 
        public const int PLAYER_HRMAX_LATE_ARRIVAL_DEFAULT_VALUE = 195; 
        /// <summary> 
        /// Player HRmax max value. 
        /// </summary> 
        public const int PLAYER_HRMAX_MAX_VALUE = 240; 
  
        /// <summary> 
        /// Player lower threshold min value. 
        /// </summary> 
        public const int PLAYER_LOWER_THRESHOLD_MIN_VALUE = 100; 
        /// <summary> 
        /// Player lower threshold default value. 
        /// </summary> 
        public const int PLAYER_LOWER_THRESHOLD_DEFAULT_VALUE = 143; 
        /// <summary> 
        /// Player lower threshold max value. 
        /// </summary> 
        public const int PLAYER_LOWER_THRESHOLD_MAX_VALUE = 200; 
  
        /// <summary> 
        /// Player upper threshold min value. 
        /// </summary> 
        public const int PLAYER_UPPER_THRESHOLD_MIN_VALUE = 120; 
        /// <summary> 
        /// Player upper threshold default value. 
        /// </summary> 
        public const int PLAYER_UPPER_THRESHOLD_DEFAULT_VALUE = 169; 
        /// <summary> 
        /// Player upper threshold max value. 
        /// </summary> 
        public const int PLAYER_UPPER_THRESHOLD_MAX_VALUE = 240; 
  
        /// <summary> 
        /// The percent that depends on and upper threshold pulse  
        /// </summary> 
        public const double PLAYER_UPPER_THRESHOLD_PERCENT = 0.89; 
        /// <summary> 
        /// The percent that depends on and lower threshold pulse  
        /// </summary> 
        public const double PLAYER_LOWER_THRESHOLD_PERCENT = 0.75; 
  
        /// <summary> 
        /// Player VO2 max min value. 
        /// </summary> 
        public const int PLAYER_VO2MAX_MIN_VALUE = 10; 
        /// <summary> 
        /// Player VO2 max default value. 
        /// </summary> 
        public const int PLAYER_VO2MAX_DEFAULT_VALUE = 55; 
        /// <summary> 
        /// Player VO2 max max value. 
        /// </summary> 
        public const int PLAYER_VO2MAX_MAX_VALUE = 90; 
  
        /// <summary> 
        /// Player number min value. 
        /// </summary> 
        public const int PLAYER_NUMBER_MIN_VALUE = 0; 
        /// <summary> 
        /// Player number max value. 
        /// </summary> 
        public const int PLAYER_NUMBER_MAX_VALUE = 99; 
  
        /// <summary> 
        /// Player name max length. 
        /// </summary> 
        public const int PLAYER_NAME_MAX_LENGTH = 50; 
        /// <summary> 
        /// Player nickname max length. 
        /// </summary> 
        public const int PLAYER_NICKNAME_MAX_LENGTH = 12; 
  
        /// <summary> 
        /// Player birthday min value. 
        /// </summary> 
        public static readonly DateTime PLAYER_BIRTHDAY_TX_MIN_VALUE = new DateTime(1921, 1, 1); 
  
        /// <summary> 
        /// Player birthday default value. 
        /// </summary> 
        public static readonly DateTime PLAYER_BIRTHDAY_DEFAULT_VALUE = new DateTime(1980, 1, 1); 
  
        /// <summary> 
        /// Player birthday max value. 
        /// </summary> 
        public static readonly DateTime PLAYER_BIRTHDAY_TX_MAX_VALUE = new DateTime(2020, 12, 31); 
    } 
} 
