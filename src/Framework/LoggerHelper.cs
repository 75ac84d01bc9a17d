/// <summary>
/// The logging singleton that the launch starts first; it lives as long as the game.
/// </summary>
public class LoggerHelper : MonoSingleton<LoggerHelper>
{
}
