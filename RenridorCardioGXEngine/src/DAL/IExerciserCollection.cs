namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// This interface represents exerciser collection
    /// </summary>
    public interface IExerciserCollection : IStoredEntityCollection<IExerciser>
    {
        /// <summary>
        /// Creates new IExerciser and adds it to the exerciser collection. All
        /// properties belonging to a Exerciser entity will have default values.
        /// </summary>
        /// <returns>IExerciser</returns>
        IExerciser AddExerciser();

        /// <summary>
        /// Creates new IExerciser and adds it to the exerciser collection. 
        /// </summary>
        /// <param name="firstName">First name to set</param>
        /// <param name="lastName">Last name to set</param>
        /// <param name="nickname">Nickname to set</param>
        /// <param name="gender">Gender to set</param>
        /// <param name="pptAccountEnabled">PPT account enabled to set</param>
        /// <param name="pptAccount">PPT account to set</param>
        /// <param name="email">Email to set</param>
        /// <param name="anaerobicThreshold">Anaerobic threshold to set</param>
        /// <param name="hrMax">HR max to set</param>
        /// <param name="age">Age to set</param>
        /// <param name="weight">Weight to set</param>
        /// <param name="height">Height to set</param>
        /// <returns>IExerciser</returns>
        IExerciser AddExerciser(
            string firstName, 
            string lastName, 
            string nickname,
            ExerciserGender gender, 
            bool pptAccountEnabled, 
            string pptAccount, 
            string email, 
            int anaerobicThreshold, 
            int hrMax, 
            int age, 
            double weight, 
            double height);
    }
}
