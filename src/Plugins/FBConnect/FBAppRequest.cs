/*
 * Property-bag model of an app request: an id, data, a message and a creation time string, plus
 * nested application, recipient and sender records that each hold a name and an id. GetCreateTime
 * turns the stored time string into a DateTime.
 */
namespace Plugins.FBConnect
{
	public class FBAppRequest
	{
		private string _id;
		private Application _application;
		private To _to;
		private From _from;
		private string _data;
		private string _message;
		private string _created_time;

		public string id
		{
			get { return _id; }
			set { _id = value; }
		}
		public Application application
		{
			get { return _application; }
			set { _application = value; }
		}
		public To to
		{
			get { return _to; }
			set { _to = value; }
		}
		public From from
		{
			get { return _from; }
			set { _from = value; }
		}
		public string data
		{
			get { return _data; }
			set { _data = value; }
		}
		public string message
		{
			get { return _message; }
			set { _message = value; }
		}
		public string created_time
		{
			get { return _created_time; }
			set { _created_time = value; }
		}
		/// <summary>
		/// DateTime.Parse uses the current culture. It throws on a null or unparseable
		/// created_time.
		/// </summary>
		public System.DateTime GetCreateTime()
		{
			return System.DateTime.Parse(created_time);
		}

		public class Application
		{
			private string _name;
			private string _namespace;
			private string _id;
			public string name
			{
				get { return _name; }
				set { _name = value; }
			}
			/// <summary>
			/// The @ prefix lets the C# keyword namespace be used as the property name.
			/// </summary>
			public string @namespace
			{
				get { return _namespace; }
				set { _namespace = value; }
			}
			public string id
			{
				get { return _id; }
				set { _id = value; }
			}
		}
		public class To
		{
			private string _name;
			private string _id;
			public string name
			{
				get { return _name; }
				set { _name = value; }
			}
			public string id
			{
				get { return _id; }
				set { _id = value; }
			}

		}
		public class From
		{
			private string _name;
			private string _id;
			public string name
			{
				get { return _name; }
				set { _name = value; }
			}
			public string id
			{
				get { return _id; }
				set { _id = value; }
			}
		}
	}
}
