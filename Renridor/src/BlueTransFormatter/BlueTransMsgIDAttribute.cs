using System;

namespace BlueTransFormatter {
	/// <summary>
	/// Tags a base-station operation with its wire message number; the device-level operations
	/// also carry the prefix of their direction (0x4000 requests, 0x3000 replies).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class BlueTransMsgIDAttribute : Attribute {
		public BlueTransMsgIDAttribute (int id)
		{
			Id = id;
		}

		public BlueTransMsgIDAttribute (int prefix, int id)
		{
			Prefix = prefix;
			Id = id;
		}

		public int Prefix { get; private set; }

		public int Id { get; private set; }
	}
}
