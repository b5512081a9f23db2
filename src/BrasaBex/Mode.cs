/*
 * The SDK's run mode; the adapter is configured with it, and DEBUG adds a log line for each
 * tracked event.
 */
namespace BrasaBex
{
	public enum Mode
	{
		DEBUG,
		PROD
	}
}
