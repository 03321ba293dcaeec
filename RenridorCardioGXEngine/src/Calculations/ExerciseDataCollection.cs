using System.Xml.Serialization;
using Renridor.CardioGX.Engine.Diagnostics;

namespace Renridor.CardioGX.Engine.Calculations
{
}
