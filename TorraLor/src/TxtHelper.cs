using System.Globalization;
using System.IO;

public static class TxtHelper
{
	// A package's Version.txt: the client version it needs, e.g. "1.2" (first line); 0 when it holds no number.
	public static float ReadVersionTxt(string path)
	{
		float v;
		string[] lines = File.ReadAllLines(path);
		if (lines.Length > 0 && float.TryParse(lines[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
			return v;
		return 0;
	}
}
