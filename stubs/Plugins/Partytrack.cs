// Stand-in for the Partytrack analytics plugin (Partytrack): events are logged.
public static class Partytrack
{
	public static void sendEvent(string eventName) { PluginPump.Log("Partytrack", "sendEvent " + eventName); }
}
