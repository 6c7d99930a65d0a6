/// <summary>
/// The object whose progress a MessageHandler reports.
/// </summary>
public abstract class ProgressBase
{
}
