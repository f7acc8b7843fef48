// Stand-in for Json.NET's Serialization.ErrorContext under the game's renamed namespace
// Newtonsoft2.Json.Serialization: the real error context, whose Handled the game sets.
using System;

namespace Newtonsoft2.Json.Serialization
{
	public class ErrorContext
	{
		private readonly Newtonsoft.Json.Serialization.ErrorContext _real;

		internal ErrorContext(Newtonsoft.Json.Serialization.ErrorContext real)
		{
			_real = real;
		}

		public Exception Error
		{
			get { return _real.Error; }
		}

		public bool Handled
		{
			get { return _real.Handled; }
			set { _real.Handled = value; }
		}
	}
}
