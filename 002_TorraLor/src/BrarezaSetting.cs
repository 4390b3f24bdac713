// The project's settings (gaps/own.md 2.3); for now only the motion debug switch.
public class BrarezaSetting {
	public static bool _debugMotion = false;
}
