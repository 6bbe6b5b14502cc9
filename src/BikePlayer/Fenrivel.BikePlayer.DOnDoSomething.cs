/*
 * A parameterless callback type that returns void, for subscribers that need no payload.
 */
namespace Fenrivel.BikePlayer
{
	public delegate void DOnDoSomething();
}
