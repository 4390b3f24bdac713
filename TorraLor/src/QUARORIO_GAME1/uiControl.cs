// The fitness games' UI settings: a namespace of enums, so that `using QUARORIO_GAME1.uiControl;` works.
namespace QUARORIO_GAME1.uiControl
{
	// the session clock counts the time left, or the time played
	public enum TimingType { countdown, countup }

	// the game is rated by its score
	public enum ScoreType { score }

	// levels are not reached by score (the game raises them itself)
	public enum LevelType { unable }

	public enum LevelMode { normal }

	// the score counts up to its new value
	public enum AddMode { smooth }
}
