/*
 * A binding for the net.btp scheme whose only element is a fresh BlueTransportBindingElement; the
 * scheme constructor logs the scheme and then each element to the console.
 */
using System;
using System.ServiceModel.Channels;

namespace Renridor.Team2.Communication {
	public class BlueTransBinding : Binding, IBindingRuntimePreferences {
			Transport.BlueTransportBindingElement _wrappedElem;

		public BlueTransBinding(string scheme)
		{
			Console.WriteLine("BlueTransBinding construsts named with scheme " + scheme);
			PrepareName(scheme);
			
			using (var e = CreateBindingElements().GetEnumerator())
				while (e.MoveNext())
				{
					var el = e.Current;
					Console.WriteLine(el.ToString());
				}
		}
	
		public BlueTransBinding(string scheme, string name, string ns)
		{
		}

			public override BindingElementCollection CreateBindingElements ()
			{
				// A new element is built on each call and is given net.btp, not the constructor's
				// scheme argument.
				var r = new Transport.BlueTransportBindingElement("net.btp");
				return new BindingElementCollection(new BindingElement[] { r });
			}

			public override string Scheme {get
				{
					return "net.btp";
				}
			}

			void PrepareName(string s)
			{
			}

			/// <summary>
			/// This value is reported through IBindingRuntimePreferences.
			/// </summary>
			public bool ReceiveSynchronously {
				get {
					return true;
				}
			}

		}
}
