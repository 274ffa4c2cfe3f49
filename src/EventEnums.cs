/// <summary>
/// Names of the analytics events. Each value is sent as its name (ToString) in the first field of
/// an Apmetrix logEvent; EVENT_TYPE is sent as a number, and every logEvent call passes 2.
/// </summary>
public class EventEnums
{
	public enum EVENT_TYPE
	{
		EVENT = 2,
	}

	public enum LEVEL_EVENT
	{
		LEVEL_START,
		LEVEL_REPLAY,
		LEVEL_COMPLETE,
		LEVEL_FAIL,
		LEVEL_QUIT,
	}

	public enum ITEM_EVENT
	{
		ITEM_BUY,
		ITEM_INAPP,
		ITEM_USE,
	}

	public enum ACCOMPLICE
	{
		ACCOMPLICE_BAIL,
		ACCOMPLICE_HIRE,
		ACCOMPLICE_FIRE,
	}

	public enum FATBUCKS_EVENT
	{
		FATBUCKS_ADD,
		FATBUCKS_REMOVE,
	}

	public enum CURRENCY_TYPE
	{
		CURRENCY_INGAME,
		CURRENCY_REALMONEY,
	}

	public enum STATUS_EVENT
	{
		STATUS_UPDATE,
	}
}
