namespace OutStickies_DLL
{
	/// <summary>
	/// The library's error sink: each message is handed to the application through ErrorEvent.
	/// </summary>
	public class Error
	{
		public event AddErrorHandler ErrorEvent;

		public void Add(string hError)
		{
			AddErrorHandler handler = ErrorEvent;
			if (handler != null)
			{
				handler(this, hError);
			}
		}
	}
}
