namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Exerciser gender enumeration
    /// </summary>
    public enum ExerciserGender
    {
        /// <summary>
        /// Gender is not chosen
        /// </summary>
        Choose = 0,
        /// <summary>
        /// Male
        /// </summary>
        Male = 1,
        /// <summary>
        /// Female
        /// </summary>
        Female = 2
    }

    /// <summary>
    /// This interface represents exerciser
    /// </summary>
    public interface IExerciser : IStoredEntity
    {
        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        string LastName { get; set; }

        /// <summary>
        /// Gets or sets the nickname.
        /// </summary>
        /// <value>The nickname.</value>
        string Nickname { get; set; }

        /// <summary>
        /// Gets or sets the gender.
        /// </summary>
        /// <value>The gender.</value>
        ExerciserGender Gender { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [PPT account enabled].
        /// </summary>
        /// <value><c>true</c> if [PPT account enabled]; otherwise, <c>false</c>.</value>
        bool PPTAccountEnabled { get; set; }

        /// <summary>
        /// Gets or sets the PPT account.
        /// </summary>
        /// <value>The PPT account.</value>
        string PPTAccount { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        string Email { get; set; }

        /// <summary>
        /// Gets or sets the max hr.
        /// </summary>
        /// <value>The max hr.</value>
        int HRMax { get; set; }

        /// <summary>
        /// Gets or sets the age.
        /// </summary>
        /// <value>The age.</value>
        int Age { get; set; }

        /// <summary>
        /// Gets or sets the weight.
        /// </summary>
        /// <value>The weight.</value>
        double Weight { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        double Height { get; set; }

        /// <summary>
        /// Gets or sets the anaerobic threshold.
        /// </summary>
        /// <value>The anaerobic threshold.</value>
        int AnaerobicThreshold { get; set; }

        /// <summary>
        /// Gets the participanted session collection.
        /// </summary>
        /// <value>The participanted session collection.</value>
        ISessionParticipantCollection ParticipantedSessions { get; }
    }
}
