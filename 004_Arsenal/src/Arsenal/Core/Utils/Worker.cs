namespace Arsenal.Core.Utils
{
	/// <summary>
	/// Called when background work finishes. The string carries a result or status message.
	/// </summary>
	public delegate void OnWorkerMethodCompleteDelegate(string message);
}
