/*
 * Pairs an event name with JSON parameters; the constructor turns null parameters into an empty
 * JObject, which Browser nests under jsEvent.
 */
using Newtonsoft.Json.Linq;

namespace ZalroZa.CloudService
{
	class JavaScriptEvent
	{
		protected string _EventName;
		public string EventName { get { return _EventName; } }

		protected JObject _Parameters;
		public JObject Parameters { get { return _Parameters; } }

		public JavaScriptEvent(string eventName, JObject parameters = null)
		{
			_EventName = eventName;
			if (parameters == null) parameters = new JObject();
			_Parameters = parameters;
		}
	}
}
