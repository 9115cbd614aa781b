/*
 * Holds a titled list of text lines sharing one interval, which is stamped onto each line as it is
 * enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Selririx.Moefan.Models
{
	public class LineMessage
	{
		public LineMessage( string t )
		{
			Text = t;
		}
		
		public String Text { get; private set; }
		public TimeSpan Interval { get; set; }
	}

	public class Message : IEnumerable<LineMessage>
	{
		string title;
		List<LineMessage> texts;
		TimeSpan interval;

		public Message() : this( string.Empty )
		{

		}

		public Message( string title )
		{
			this.title = title;
			texts = new List<LineMessage>();
			// The default interval is five seconds.
			interval = TimeSpan.FromMilliseconds( 5000 );
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<LineMessage> GetEnumerator()
		{
			// Writes the current interval onto each line. A SetInterval call therefore affects
			// later enumerations, and any interval set directly on a line is overwritten.
			foreach( var t in texts ) {
				t.Interval = interval;
				yield return t;
			}
		}

		public string GetTitle()
		{
			return title;
		}

		public void Add( string message )
		{
			var e = new LineMessage( message );
			texts.Add( e );
		}

		public void SetInterval( TimeSpan interval )
		{
			this.interval = interval;
		}

	}
}
