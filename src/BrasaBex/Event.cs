/*
 * Holds one event. The serializer writes its field names unchanged as JSON keys, and its
 * parameterless constructor lets deserialization rebuild buffered lines.
 */
using System;
using System.Collections.Generic;

using BrasaBex;
using BrasaBex.Lib;

namespace BrasaBex
{
	public class Event
	{
		// created at
		public Int64 t;

		// user_unique_id
		public String u;
		
		// application_id
		public String a;
		
		// event_type
		public String e;
		
		// session_data
		public Dictionary<String, String> s;

		// event_data
		public Dictionary<String, String> d;
		
		// payload
		public Dictionary<String, String> p;

		public Event ()
		{
		}
	}
}
