/*
 * A contract for reading the current environment and pattern info and the share of turning blocks,
 * and for receiving notice of tutorial start and end and of entering a new environment.
 */
namespace Fenrivel.Enviroment
{
	public interface IEnvironmentManager
	{
		EnvironmentInfo GetCurrentEnvironmentInfo ();

		EnvironmentPatternInfo GetCurrentEnvironmentPatternInfo ();

		float m_percentOfTurningBlock{ get; }

		void OnTutorialStart ();

		void OnTutorialEnd ();

		void OnEnterNewEnvironment ();
	}
}
