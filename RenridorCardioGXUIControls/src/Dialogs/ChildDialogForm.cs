/*
 * Extends InfoForm with a plain dialog text property and a placement that pins the form's
 * top-right corner to a given point.
 */
using System.Drawing;

namespace Renridor.CardioGX.UI.Controls.Dialogs
{
	public class ChildDialogForm : InfoForm
	{
		#region Fields

		protected string dialogText;
		
		#endregion Fields
		
		#region Properties

		public virtual string DialogText
		{
			get
			{
				return dialogText;
			}
			set
			{
				dialogText = value;
			}
		}
		

		#region RightUpperCornerLocation

		private Point rightUpperCornerLocation = new Point();
		public Point RightUpperCornerLocation
		{
			get { return rightUpperCornerLocation ; }
			set 
			{
				rightUpperCornerLocation = value ; 
				// Uses the current Width, so a 536-wide form given the corner (1000, 50) moves to
				// (464, 50); a later width change does not move it again.
				this.Location = new Point( rightUpperCornerLocation.X - this.Width, rightUpperCornerLocation.Y );
			}
		}

		#endregion
		
		#endregion Properties
	}
}
