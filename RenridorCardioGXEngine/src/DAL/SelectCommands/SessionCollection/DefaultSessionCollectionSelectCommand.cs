/*
 * Builds parameterised SQLite queries that each return a list of Session_ID values. Every class
 * supplies its SQL text, command type and parameter array by overriding
 * StoredEntityCollection.SelectCommand. All of them sort by Order_Index and then Session_ID, so
 * sessions sharing an Order_Index come back in id order. The two period commands cut both bounds
 * to midnight and compare through SQLite date(), which makes each range inclusive of whole days at
 * both ends.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace Renridor.CardioGX.Engine.DAL.SelectCommands.SessionCollection
{
	public class DefaultSessionCollectionSelectCommand : StoredEntityCollection.SelectCommand, ISelectCommand
	{
		#region ISelectCommand Members
		public override string SqlCommand
		{
			// No WHERE clause, so every row of Session is returned.
			get { return "SELECT Session_ID FROM Session ORDER BY Order_Index, Session_ID"; }
		}
		
		public override CommandType SqlCommandType
		{
			get { return CommandType.Text; }
		}
		
		public override IDataParameter[] SqlParameters
		{
			// The query has no placeholders, so an empty array is returned rather than null.
			get { return new IDataParameter[] {}; }
		}				
		#endregion
	}
	
	
	public class SessionCollectionBySessionTypeIDCommand : StoredEntityCollection.SelectCommand, ISelectCommand
	{
		/// <summary>
		/// Only the constructor assigns this, always with a non-null int, so the .Value read in
		/// SqlParameters cannot throw.
		/// </summary>
		private int? _sessionTypeId;
		
		public int? SessionTypeId
		{
			get { return _sessionTypeId; }
		}
		
		public SessionCollectionBySessionTypeIDCommand(int sessionTypeId)
		{
			_sessionTypeId = sessionTypeId;
		}
		
		#region ISelectCommand Members
		public override string SqlCommand
		{
			// The parameter built in SqlParameters is named SessionType_ID so that it binds to the
			// @SessionType_ID placeholder here; renaming one side requires renaming the other.
			get { return "SELECT DISTINCT Session_ID FROM Session " +
						 "WHERE " +
						 		"SessionType_ID = @SessionType_ID " +
						 "ORDER BY Order_Index, Session_ID"; }
		}
		
		public override CommandType SqlCommandType
		{
			get { return CommandType.Text; }
		}
		
		public override IDataParameter[] SqlParameters
		{
			get
			{
				IDataParameter[] res = new IDataParameter[1];
				// The int id is bound with DbType.Int64, which is the same type Session uses for
				// its id columns.
				res[0] = new SQLiteParameter("SessionType_ID", DbType.Int64); res[0].Value = _sessionTypeId.Value;
				return res;
			}
		}
		#endregion
	}
	
	
	public class SessionCollectionByExerciserIDCommand : StoredEntityCollection.SelectCommand, ISelectCommand
	{
		private int? _exerciserId;
		
		public int? ExerciserId
		{
			get { return _exerciserId; }
		}
		
		public SessionCollectionByExerciserIDCommand(int exerciserId)
		{
			_exerciserId = exerciserId;
		}
		
		#region ISelectCommand Members
		public override string SqlCommand
		{
			// Joins each session to its participant rows and keeps the sessions where the given
			// exerciser appears; DISTINCT collapses repeated matches for the same session into one
			// id.
			get { return "SELECT DISTINCT Session.Session_ID " +
							 "FROM Session, SessionParticipants " +
						 	 "WHERE " +
						 		"Session.Session_ID = SessionParticipants.Session_ID " +
						 		" AND SessionParticipants.Exerciser_ID = @Exerciser_ID " +
						 	 "ORDER BY Order_Index, Session.Session_ID"; }
		}
		
		public override CommandType SqlCommandType
		{
			get { return CommandType.Text; }
		}
		
		public override IDataParameter[] SqlParameters
		{
			get
			{
				IDataParameter[] res = new IDataParameter[1];
				// Like the session type command, this binds one Int64 parameter whose name matches
				// the @Exerciser_ID placeholder.
				res[0] = new SQLiteParameter("Exerciser_ID", DbType.Int64); res[0].Value = _exerciserId.Value;
				return res;
			}
		}
		#endregion
	}
	
	
	public class SessionCollectionByPeriodSelectCommand : StoredEntityCollection.SelectCommand, ISelectCommand
	{
		#region Private members
		private DateTime beginDate;
		private DateTime endDate;
		#endregion
		
		#region Properties
		public DateTime BeginDate
		{
			get
			{
				return beginDate;
			}
		}
		
		public DateTime EndDate
		{
			get
			{
				return endDate;
			}
		}
		#endregion
		
		#region Construstors
		public SessionCollectionByPeriodSelectCommand(DateTime beginDate, DateTime endDate)
		{
			// .Date drops the time of day, so any time on the begin day becomes that day's
			// midnight.
			this.beginDate = beginDate.Date;
			this.endDate = endDate.Date;
		}
		#endregion				
		
		#region ISelectCommand Members
		public override string SqlCommand
		{
			get
			{
				// date() reduces both the stored text and the parameters to their day part, and
				// BETWEEN includes both ends, so sessions on the end day are included whatever
				// their time.
				return "SELECT Session_ID FROM Session WHERE date(Session_Date) BETWEEN date(@Begin_Date) AND date(@End_Date) ORDER BY Order_Index, Session_ID";
			}
		}
		
		public override CommandType SqlCommandType
		{
			get
			{
				return CommandType.Text;
			}
		}
		
		public override IDataParameter[] SqlParameters
		{
			get
			{
				IDataParameter[] res = new IDataParameter[2];
				// This text layout is the same one Session writes and parses for Session_Date, so
				// date() can read both sides alike.
				res[0] = new SQLiteParameter("Begin_Date", DbType.String); res[0].Value = beginDate.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
				res[1] = new SQLiteParameter("End_Date", DbType.String); res[1].Value = endDate.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
				return res;
			}
		}
		#endregion
	}	
	
	public class PlannedSessionCollectionByPeriodSelectCommand : StoredEntityCollection.SelectCommand, ISelectCommand
	{
		#region Private members
		private DateTime beginDate;
		private DateTime endDate;
		#endregion
		
		#region Properties
		public DateTime BeginDate
		{
			get { return beginDate; }
		}
		
		public DateTime EndDate
		{
			get { return endDate; }
		}
		#endregion
		
		#region Construstors
		public PlannedSessionCollectionByPeriodSelectCommand(DateTime beginDate, DateTime endDate)
		{
			// Both bounds are truncated to midnight, as in SessionCollectionByPeriodSelectCommand.
			this.beginDate = beginDate.Date;
			this.endDate = endDate.Date;
		}
		#endregion				
		
		#region ISelectCommand Members
		public override string SqlCommand
		{
			get
			{
				// Same day-range filter as SessionCollectionByPeriodSelectCommand, narrowed to
				// rows with a non-null id and Session_Finalized equal to 0.
				return "SELECT Session_ID FROM Session WHERE Session_ID IS NOT NULL AND Session_Finalized = 0 AND date(Session_Date) BETWEEN date(@Begin_Date) AND date(@End_Date) ORDER BY Order_Index, Session_ID";
			}
		}
		
		public override CommandType SqlCommandType
		{
			get
			{
				return CommandType.Text;
			}
		}
		
		public override IDataParameter[] SqlParameters
		{
			get
			{
				IDataParameter[] res = new IDataParameter[2];
				res[0] = new SQLiteParameter("Begin_Date", DbType.String); res[0].Value = beginDate.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
				res[1] = new SQLiteParameter("End_Date", DbType.String); res[1].Value = endDate.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
				return res;
			}
		}
		#endregion
	}	
}
