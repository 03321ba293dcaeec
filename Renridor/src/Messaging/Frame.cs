/*
 * Holds a frame's size, label and payload, and offers shallow copies plus a display label clipped
 * to a maximum length.
 */
namespace Messaging {
	class Frame {
			int size;
			object label;
			object payload;
			object tag;

			public void Flush ()
			{
			}

			public Frame ()
			{
			}

			public int Size {
				get { return size; }
				set { size = value; }
			}

			public string Label {
				get { return label as string; }
				set { label = value; }
			}

			internal Frame Copy ()
			{
				return (Frame) MemberwiseClone ();
			}

			internal Frame WithPayload (byte[] bytes)
			{
				// The copy is shallow, so the original frame keeps its own payload.
				var copy = Copy ();
				copy.payload = bytes;
				return copy;
			}

			override public string ToString ()
			{
				return FormatIndex (256);
			}

			internal string FormatIndex (int count) {
				var text = Label ?? string.Empty;
				// A negative count turns clipping off; with a count of 256, a 300-character label
				// yields its first 256 characters.
				if (count >= 0 && text.Length > count)
					return text.Substring (0, count);
				return text;
			}
		}
}
