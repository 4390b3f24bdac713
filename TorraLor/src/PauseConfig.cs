/// <summary>
/// Holds one static showPause flag, true unless other code changes it.
/// </summary>
public class PauseConfig
{
    public static bool showPause = true;
}
