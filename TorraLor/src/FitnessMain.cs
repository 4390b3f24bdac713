// The fitness games' entry: startStateEvent names the event the game's flow starts with next
// time; QuitGame sets "LobbyMain" to go back to the lobby.
public class FitnessMain
{
	public static string startStateEvent = string.Empty;
}
