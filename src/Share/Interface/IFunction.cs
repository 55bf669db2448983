namespace VELLERO.CommunicationGrid.Share.Interface
{
	/// <summary>
	/// A function plug-in that a parameter value calls as @Name('arg', ...)
	/// </summary>
	public interface IFunction
	{
		string Run(string[] parameters);
	}
}
