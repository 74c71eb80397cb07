// Stand-in for the third-party DebugConsole (an in-game console whose source is not here): each line
// goes to the log, as Debug.Log does.
public static class DebugConsole
{
    public static void Log(string message) { UnityEngine.Debug.Log(message); }
}
