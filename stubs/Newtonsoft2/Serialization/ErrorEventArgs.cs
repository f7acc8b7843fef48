// Stand-in for Json.NET's Serialization.ErrorEventArgs under the game's renamed namespace
// Newtonsoft2.Json.Serialization: what the game's error handler gets, over the real event arguments.
using System;

namespace Newtonsoft2.Json.Serialization
{
	public class ErrorEventArgs : EventArgs
	{
		internal ErrorEventArgs(Newtonsoft.Json.Serialization.ErrorEventArgs real)
		{
			ErrorContext = new ErrorContext(real.ErrorContext);
		}

		public ErrorContext ErrorContext { get; private set; }
	}
}
