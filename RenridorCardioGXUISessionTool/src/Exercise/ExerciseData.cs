/*
 * Pairs one session's settings with its exercisers' settings; both are required non-null and
 * exposed through getters only. The exercise controller reads them from the model's DataChanged
 * events to start online mode and refresh players. The array is stored by reference.
 */
using System;
namespace Renridor.CardioGX.UI.SessionTool.Exercise
{
	using Renridor.CardioGX.Communication.DataContracts;	
	class ExerciseData
	{
		#region Construction & Destruction

		public ExerciseData(SessionSettings sessionSettings, ExerciserSettings[] exercisers)
		{
			if (sessionSettings == null)
			{
				throw new ArgumentNullException("sessionSettings");
			}
			if (exercisers == null)
			{
				throw new ArgumentNullException("exercisers");
			}

			this.sessionSettings = sessionSettings;
			this.exercisers = exercisers;
		}

		#endregion

		#region Public properties

		public SessionSettings SessionSettings
		{
			get { return sessionSettings; }
		}

		public ExerciserSettings[] ExercisersSettings
		{
			get { return exercisers; }
		}

		#endregion

		#region Private fields

		SessionSettings sessionSettings;
		ExerciserSettings[] exercisers;

		#endregion
	}
}
