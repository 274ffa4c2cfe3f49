// Stand-in for the Apmetrix analytics plug-in (Apmetrix, ApmetrixStatic, eventTypes, and the global
// EventType enum it declares): it accepts every call and sends nothing. init succeeds (0), and each
// logged event or purchase is kept in memory (loggedEvents) so that tests can read it.
// The global EventType hides UnityEngine.EventType in files that say `using UnityEngine;`.
using System.Collections.Generic;

public enum eventTypes
{
	LEVEL = 1
}

public enum EventType
{
	CUSTOM = 2
}

// The app's keys for the service; none are needed here.
public static class ApmetrixStatic
{
	public static string appDataset = string.Empty;
	public static string appUnifier = string.Empty;
	public static string appPermissions = string.Empty;
}

public class Apmetrix
{
	// One call as it was made: a logEvent's data, or an inApPurchase's arguments as text.
	public class LoggedEvent
	{
		public string[] data;
	}

	private static Apmetrix m_instance;

	public static Apmetrix instance
	{
		get
		{
			if (m_instance == null)
				m_instance = new Apmetrix();
			return m_instance;
		}
	}

	public List<LoggedEvent> loggedEvents = new List<LoggedEvent>();
	public bool sessionOpen;

	// Returns 0: success (the game treats the listed error codes 102..204 as failures).
	public int init(string dataset, string version, string unifier, string permissions, string extra)
	{
		return 0;
	}

	public int restartSession()
	{
		sessionOpen = true;
		return 0;
	}

	public int endSession()
	{
		sessionOpen = false;
		return 0;
	}

	public int logEvent(int type, params string[] data)
	{
		LoggedEvent e = new LoggedEvent();
		e.data = data ?? new string[0];
		loggedEvents.Add(e);
		return 0;
	}

	public int logEvent(eventTypes type, params string[] data)
	{
		return logEvent((int)type, data);
	}

	public int logEvent(EventType type, params string[] data)
	{
		return logEvent((int)type, data);
	}

	public int inApPurchase(int quantity, string itemName, string levelName, float cost, string extra1, string extra2)
	{
		LoggedEvent e = new LoggedEvent();
		e.data = new string[] { quantity.ToString(), itemName, levelName, cost.ToString(System.Globalization.CultureInfo.InvariantCulture), extra1, extra2 };
		loggedEvents.Add(e);
		return 0;
	}
}
