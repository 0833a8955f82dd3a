using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Xml;
namespace DALRORO.Analytics.Monitor
{
	/// <summary>
	/// Postponed is the starting state until the user decides.
	/// </summary>
	public enum UserAcceptState
	{
		Accepted,
		Rejected,
		Postponed
	}

	/// <summary>
	/// Holds the user's consent choice, persisted as XML under a key taken from the calling
	/// assembly's name.
	/// </summary>
	public class UserAcceptanceInfo
	{
		private IStorage _storage;

		/// <summary>
		/// Gets or sets the accept state.
		/// </summary>
		/// <value>The state of the accept.</value>
		public UserAcceptState AcceptState { get; set; }

		/// <summary>
		/// Gets or sets the postpone counter.
		/// </summary>
		/// <value>The postpone counter.</value>
		public int PostponeCounter { get; set; }

		/// <summary>
		/// Gets a value indicating whether [user has accepted].
		/// </summary>
		/// <value><c>true</c> if [user has accepted]; otherwise, <c>false</c>.</value>
		public bool UserHasAccepted
		{
			get
			{
				return AcceptState == UserAcceptState.Accepted;
			}
		}

		private string _uniqueId;

		/// <summary>
		/// Initializes a new instance of the <see cref="UserAcceptanceInfo"/> class.
		/// </summary>
		public UserAcceptanceInfo()
		{
			// Assembly.GetCallingAssembly depends on the immediate caller, so constructing this
			// from another assembly changes the storage key of this instance only.
			_uniqueId = Assembly.GetCallingAssembly().GetName().Name;
			using (Stream stream = GetType().Assembly.GetManifestResourceStream("DALRORO.Analytics.Monitor.ApplicationImprovement.txt"))
			{
				if (stream != null)
				{
					StreamReader sr = new StreamReader(stream);
					// Stays null when the embedded resource is absent.
					DefaultInfoTxt = sr.ReadToEnd();
				}
			}
			// Defaults set before Load so that a missing or unreadable file yields Postponed with
			// a counter of zero.
			AcceptState = UserAcceptState.Postponed;
			PostponeCounter = 0;
			_storage = AnalyticsMonitorSettings.GetDefaultStorage();
			Load();
		}


		/// <summary>
		/// Gets the default text of the header1.
		/// </summary>
		/// <value>The default text of the header1.</value>
		public string DefaultHeader1
		{
			get
			{
				return "Help us improve the application";
			}
		}

		/// <summary>
		/// Gets the default text of the title.
		/// </summary>
		/// <value>The default text of the title.</value>
		public string DefaultTitleTxt
		{
			get
			{
				return "Application Improvement program";
			}
		}

		/// <summary>
		/// Gets the default text of the header2.
		/// </summary>
		/// <value>The default text of the header2.</value>
		public string DefaultHeader2
		{
			get
			{
				return "";
			}
		}

		/// <summary>
		/// Gets the default text of the informational.
		/// </summary>
		/// <value>The default text of the informational.</value>
		public string DefaultInfoTxt
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the default text of the OK button.
		/// </summary>
		/// <value>The default text of the OK button.</value>
		public string DefaultOkTxt
		{
			get
			{
				return "OK";
			}
		}

		/// <summary>
		/// Gets the default text of the no button.
		/// </summary>
		/// <value>The default text of the no button.</value>
		public string DefaultNoTxt
		{
			get
			{
				return "No, thank you";
			}
		}

		/// <summary>
		/// Gets the default text of the not right now button.
		/// </summary>
		/// <value>The default text of the not right now button.</value>
		public string DefaultNotRightNowTxt
		{
			get
			{
				return "Not right now";
			}
		}

		/// <summary>
		/// Persists the current user acceptance information.
		/// </summary>
		public void Save()
		{
			try
			{
				// The writer is disposed before ToArray so that all buffered XML is flushed into
				// the stream.
				MemoryStream stream = new MemoryStream();
				using (XmlWriter writer = XmlUtil.CreateXmlWriter(stream))
				{
					//Save stream
					writer.WriteStartDocument();
					XmlUtil.WriteStartElement( writer, "Analytics", "UserAcceptanceInfo" );
					XmlUtil.WriteFullElement( writer, "AcceptState", AcceptState.ToString() );
					XmlUtil.WriteFullElement( writer, "PostponeCounter", PostponeCounter.ToString() );
					writer.WriteEndDocument();
				}

				// Any failure is swallowed; the choice then survives only in memory.
				_storage.Save(_uniqueId, stream.ToArray());
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// Loads this instance.
		/// </summary>
		public void Load()
		{
			try
			{
				// A null result throws at Length and is silently caught, leaving the defaults.
				Byte[] savedArray = _storage.Load(_uniqueId);
				string savedText = Encoding.UTF8.GetString(savedArray, 0, savedArray.Length);
				if( string.IsNullOrEmpty( savedText ) == true )
				{
					return;
				}

				using( XmlReader reader = XmlReader.Create( new StringReader( savedText ) ) )
				{ 
					// Depth 1 must be the Analytics root; depth 2 holds the known fields, and
					// other names are ignored.
					int depth = 0;
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
							depth++;

						if (reader.NodeType == XmlNodeType.Element)
							switch (depth)
							{
								case 1:
									if ( reader.Name != "Analytics" )
									{
										return;
									}
									break;
								case 2:
									switch( reader.Name )
									{
										case "AcceptState":
											// Case-sensitive parse; an unknown name throws and
											// stops loading, keeping fields read so far.
											AcceptState = (UserAcceptState)Enum.Parse( typeof (UserAcceptState), XmlUtil.GetInnerText (reader), false);
											break;
										case "PostponeCounter":
											PostponeCounter = int.Parse( XmlUtil.GetInnerText( reader ) );
											break;
									}
									break;
							}

						// Empty elements never raise EndElement, so their depth is undone here.
						if (reader.NodeType == XmlNodeType.EndElement ||
							(reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement))
							depth--;
					}
				}
			}
			catch( Exception )
			{
			}
		}
	}
}
